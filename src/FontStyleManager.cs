using UnityEngine;

/// <summary>
/// Holds the bitmap fonts BitmapFont draws with, one FontStyleInfo per style number (BitmapFont's
/// FontStyle indexes Fonts). The first instance survives scene loads; later copies remove
/// themselves. Fields: Fonts.
/// </summary>
public class FontStyleManager : MonoBehaviour
{
	[System.Serializable]
	public class FontStyleInfo
	{
		/// <summary>The atlas materials, by the glyphs' atlas number "t".</summary>
		public Material[] material;
		/// <summary>The glyph XML.</summary>
		public TextAsset glyphs;
		public float charSpace;
		public int lineSpace;
	}

	public FontStyleInfo[] Fonts;

	private static FontStyleManager instance;

	public static FontStyleManager Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (this != instance)
		{
			Destroy(this);
		}
	}

	public FontStyleInfo GetFont(int style)
	{
		return Fonts[style];
	}
}
