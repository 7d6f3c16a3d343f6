using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		/*
		 * Styles: the font managers and the labels that use them (the GUI colour style and the end-screen background
		 * with its PrefabLoader are in Game.cs).
		 *   AddFontManagers()                  root objects FontStyleManager (style 0: the glyphs Fonts/bitmap_font on a
		 *                                      256 x 256 atlas) and TextMeshStyleManager (a font path a style); kept over
		 *                                      scene loads, later copies remove themselves. Build them before any label.
		 *   BitmapLabel(name, parent, text)    a BitmapFont label (MeshRenderer, MeshFilter, BitmapFont)
		 *   TextMeshLabel(name, parent, style) a TextMesh whose TextMeshManager gives it the style's font
		 *   AddStyleLabels(hud)                the bitmap-font title at the top of the Game HUD
		 */
		static void AddFontManagers()
		{
			Texture2D atlas = Resources.Load<Texture2D>("Fonts/bitmap_font");
			atlas.width = 256;
			atlas.height = 256;
			Material material = new Material(Shader.Find("Unlit/Transparent")) { name = "bitmap_font", mainTexture = atlas };
			Build.Go("FontStyleManager").Add<FontStyleManager>(f => f.Fonts = new[]
			{
				new FontStyleManager.FontStyleInfo
				{
					material = new[] { material },
					glyphs = Resources.Load<TextAsset>("Fonts/bitmap_font"),
					charSpace = 12f,
					lineSpace = 20
				}
			});

			Build.Go("TextMeshStyleManager").Add<TextMeshStyleManager>(m =>
			{
				m.PathDefault = "Fonts/regular";
				m.PathListElement = "Fonts/regular";
				m.PathDefaultBold = "Fonts/bold";
				m.PathButton = "Fonts/bold";
				m.PathGUI = "Fonts/bold";
				m.PathWindowTitle = "Fonts/bold";
			});
		}

		static GameObject BitmapLabel(string name, GameObject parent, string text)
		{
			return Build.Go(name, parent).With<MeshRenderer>().With<MeshFilter>().With<BitmapFont>(b => b.text = text);
		}

		static GameObject TextMeshLabel(string name, GameObject parent, TextMeshStyleManager.TextMeshStyle style)
		{
			return Build.Go(name, parent)
				.With<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("GUI/Text Shader")))
				.With<TextMesh>()
				.With<TextMeshManager>(m => m.fontStyle = style);
		}

		static void AddStyleLabels(GameObject hud)
		{
			BitmapLabel("title", hud, "Pairs <color=ffcc00>Solitaire</color>").At(0f, 4.55f, 1f)
				.GetComponent<BitmapFont>().BoxSize = new Vector2(6f, 0.6f);
		}
	}
}
