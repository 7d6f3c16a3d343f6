/*
 * Runs the game in process and inspects live objects through Shell and Engine, not only dumped
 * text. The tests cover the table theme's GUI colours and its save key, the bitmap-font title's
 * mesh, the font that the style manager gives to TextMeshes, and the timing of the congratulation
 * screen's parts. The constructor starts the game and opens the first pack, and Dispose restores
 * the working folder, which one test changes, before disposing the host. xUnit builds a new
 * instance for every test, so each test starts on a freshly opened first table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>In-process through the host's Shell: GUI colour styles, bitmap-font text, TextMesh styles,
	/// the end screens' timed prefabs and their background.</summary>
	public class StyleTests : IDisposable
	{
		readonly GameHost game = new GameHost();
		/// <summary>
		/// Captured at construction because SetCurrentDirectory changes the folder for the whole
		/// process.
		/// </summary>
		readonly string oldDir = Directory.GetCurrentDirectory();

		public StyleTests()
		{
			game.StartInProcess();
			// The 4-second wait lets the table finish setting up before any test runs.
			Run("wait 1", "click Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)/GridLayout/Holder(Clone)/LevelPackPrefab(Clone)", "wait 4");
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(oldDir);
			game.Dispose();
		}

		static string Run(params string[] commands)
		{
			// Runs each command in order and joins their outputs into one string.
			return string.Concat(commands.Select(Shell.Run));
		}

		static Color Pixel(string path)
		{
			// The colour is sampled at texel (1, 1) of the object's sprite texture.
			return Shell.Find(path).GetComponent<SpriteRenderer>().sprite.texture.GetPixel(1, 1);
		}

		[Fact]
		public void TheTableThemesGuiStyleRecoloursTheHudAndTheSaveKeyWritesIt()
		{
			// Each HUD part is checked in one channel: 0.9 red, 0.9 green, 0.8 blue, and full red
			// on the bonus meter.
			Assert.Equal(0.9f, Pixel("HUD/main_hud").r, 3);
			Assert.Equal(0.9f, Pixel("HUD/cards_hud").g, 3);
			Assert.Equal(0.8f, Pixel("HUD/deck_holder").b, 3);
			Assert.Equal(1f, Pixel("HUD/bonus_meter").r, 3);

			// the save key writes under the working folder: the temp folder here, not the tracked file
			Directory.SetCurrentDirectory(game.DataPath);
			Run("key G");
			// The written file holds the values as text, such as 0.45 and 0.3, and writing leaves
			// the HUD colour unchanged.
			var saved = new WyrmTale.JSON { serialized = File.ReadAllText(Path.Combine(game.DataPath, "Assets/Resources/Themes/gui/table.txt")) };
			Assert.Equal("0.45", saved.ToJSON("main_hud").ToString("b"));
			Assert.Equal("0.3", saved.ToJSON("holder1").ToString("h"));
			Assert.Equal(0.9f, Pixel("HUD/main_hud").r, 3);
		}

		[Fact]
		public void TheBitmapTitleBuildsAQuadPerGlyphWithItsColourTagCentredAndWraps()
		{
			BitmapFont title = Shell.Find("HUD/title").GetComponent<BitmapFont>();
			Mesh mesh = title.GetComponent<MeshFilter>().sharedMesh;
			// 14 glyphs at 4 vertices each: 9 glyphs in the tag's colour (1, 0.8, 0) and 5 in
			// white.
			Assert.Equal(14 * 4, mesh.vertices.Length);
			Assert.Equal(9 * 4, mesh.colors.Count(c => c == new Color(1f, 0.8f, 0f, 1f)));
			Assert.Equal(5 * 4, mesh.colors.Count(c => c == Color.white));
			// Minimum plus maximum x of zero means the text is centred on the object's origin.
			Assert.Equal(0f, mesh.vertices.Min(v => v.x) + mesh.vertices.Max(v => v.x), 2);

			// a box too narrow for both words: "Pairs" above "Solitaire", each line centred
			title.BoxSize = new Vector2(3.2f, 3f);
			title.Text = "Pairs Solitaire";
			Engine.Frame();
			// Unity's overloaded == reports a destroyed object as null, so the earlier mesh must
			// be gone after one Engine.Frame.
			Assert.True(mesh == null); // the mesh of the last text is destroyed
			Vector3[] v = title.GetComponent<MeshFilter>().sharedMesh.vertices;
			// The first 20 vertices are the 5 letters of the first word, and the rest are the 9
			// letters of the second.
			Vector3[] pairs = v.Take(5 * 4).ToArray(), solitaire = v.Skip(5 * 4).ToArray();
			Assert.Equal(14 * 4, v.Length);
			Assert.True(pairs.Min(p => p.y) >= solitaire.Max(p => p.y) - 0.01f);
			Assert.Equal(0f, pairs.Min(p => p.x) + pairs.Max(p => p.x), 2);
			Assert.Equal(0f, solitaire.Min(p => p.x) + solitaire.Max(p => p.x), 2);
			// The second line must be more than one unit wider than the first, so the two words
			// cannot share a line.
			Assert.True(solitaire.Max(p => p.x) - solitaire.Min(p => p.x) > pairs.Max(p => p.x) - pairs.Min(p => p.x) + 1f);

			// a colour name is no hex colour: the tag is dropped and the word shows in the label's colour
			title.Text = "<color=red>Pairs</color>";
			// Read without Engine.Frame, so the new mesh is already built when Text is set.
			Assert.Equal(5 * 4, title.GetComponent<MeshFilter>().sharedMesh.colors.Count(c => c == Color.white));
		}

		[Fact]
		public void ScoreTextsGetTheGuiStylesFont()
		{
			Run("tap -0.75 -1.3", "tap 0.75 -1.3", "wait 0.5");
			// GetComponentsInChildren(true) also collects inactive labels, so every TextMesh must
			// use the bold font.
			TextMesh[] texts = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<TextMesh>(true)).ToArray();
			Assert.NotEmpty(texts);
			Assert.All(texts, t => Assert.Equal("bold", t.font.name));
			Assert.Contains(texts, t => t.gameObject.activeInHierarchy && t.text == "+50");

			// a new start, in the selector (no manager yet): a label whose Awake runs before its manager's still gets the font
			Shell.Start();
			Run("wait 1");
			var labels = new GameObject("Labels");
			// Building under an inactive parent defers both Awakes until SetActive(true), with the
			// label placed first in the hierarchy.
			labels.SetActive(false);
			var label = new GameObject("Label");
			label.transform.SetParent(labels.transform);
			label.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("GUI/Text Shader"));
			label.AddComponent<TextMesh>();
			label.AddComponent<TextMeshManager>().fontStyle = TextMeshStyleManager.TextMeshStyle.GUI;
			var manager = new GameObject("TextMeshStyleManager");
			manager.transform.SetParent(labels.transform);
			manager.AddComponent<TextMeshStyleManager>().PathGUI = "Fonts/bold";
			labels.SetActive(true);
			Assert.Equal("bold", label.GetComponent<TextMesh>().font.name);
		}

		[Fact]
		public void TheEndScreensComeInAtTheirTimesAndTheBackgroundClearsTheTable()
		{
			// These taps and the wildcard purchase play the table to its end, so the
			// congratulation screen appears.
			Run("tap -0.75 -1.3", "tap 0.75 -1.3", "wait 2", "tap -0.98 -4.49", "wait 1", "tap 0 -0.35", "tap 2.267 -4.49", "wait 2",
				"tap -0.98 -4.49", "wait 1", "tap -0.98 -4.49", "wait 1", "tap 2.267 -4.49", "tap 3.748 -4.49", "wait 2",
				"tap -0.98 -4.49", "wait 1", "tap 0 0.6", "tap 2.267 -4.49", "wait 2");
			Run("tap -0.75 1.55", "tap 0.75 1.55", "wait 2", "tap -3.3 -0.6", "tap 3.3 -0.6", "wait 2", "tap -3.3 0", "tap 3.3 0", "wait 2",
				"tap -3.3 0.6", "tap 3.3 0.6", "wait 3", "tap 7.2 -4", "wait 2", "click HUD/canvas/wildcard_box/matrix_WildcardK/add_button", "wait 1",
				"click HUD/canvas/wildcard_box/interface/buy_missing_button", "wait 1", "click HUD/canvas/wildcard_box/cards_row_1/card_WildcardK", "wait 1",
				"tap 0 2.5");
			var seen = new Dictionary<string, float>();
			float start = -1f;
			// Samples 360 frames, timing each child's first appearance from the first frame that
			// has CongratulationScreen, and noting when HUD is gone as cleared.
			for (int i = 0; i < 30 * 12; i++)
			{
				Engine.Frame();
				GameObject end = Shell.Find("CongratulationScreen");
				if (end == null) continue;
				if (start < 0f) start = Time.time;
				foreach (Transform child in end.transform)
					if (!seen.ContainsKey(child.name)) seen[child.name] = Time.time - start;
				if (!seen.ContainsKey("cleared") && Shell.Find("HUD") == null) seen["cleared"] = Time.time - start;
			}
			var expected = new Dictionary<string, float> { ["Background(Clone)"] = 0f, ["Congratulations(Clone)"] = 0.5f, ["BonusPanelAlt(Clone)"] = 1f,
				["LevelsIndicator2(Clone)"] = 2f, ["TotalScoreBar2(Clone)"] = 2.5f, ["TapText(Clone)"] = 3f, ["ButtonsPanel(Clone)"] = 3f, ["cleared"] = 3f };
			// Comparing counts also fails on any child that is not listed, and the message prints
			// what was seen.
			Assert.True(expected.Count == seen.Count, string.Join(", ", seen));
			foreach (var e in expected)
				Assert.InRange(seen[e.Key] - seen["Background(Clone)"], e.Value - 0.01f, e.Value + Engine.FrameTime + 0.01f);
			Assert.Null(Shell.Find("CardPrefab(Clone)"));

			// Init before Start: the whirl has its own material, the gradient has faded in, the bonus lines show
			BackgroundController background = Shell.Find("CongratulationScreen/Background(Clone)").GetComponent<BackgroundController>();
			Image whirl = background.transform.Find("Whirl").GetComponent<Image>();
			Assert.Equal("whirl", whirl.material.name);
			// The whirl's material is named whirl but is a different object from the controller's
			// whirlMaterial.
			Assert.NotSame(background.whirlMaterial, whirl.material);
			// A gradient alpha of 1 shows the fade-in has already finished.
			Assert.Equal(1f, background.transform.Find("Gradient").GetComponent<Image>().color.a, 2);
			Assert.Contains("Dot(Clone)", Run("tree CongratulationScreen/BonusPanelAlt(Clone)"));
		}
	}
}
