/*
 * Holds one level's layout, theme and deck settings, and writes it as pretty-printed JSON to a
 * fixed folder. Load reads it back from disk when in the editor and from Resources when in the
 * game. Loading picks a parser from the text's first character and, by default, rebuilds the theme
 * through a static EditorThemeLoader. GetThemeRevers and UnloadLevel reuse that loader, so they
 * need a level loaded with its theme first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using WyrmTale;

public class Level
{
	public String Uuid { get; set; }
	public Theme Theme { get; set; }
	public int DeckTurnCount { get; set; }
	public int HoldersCount { get; set; }
	public List<JSONCard> CardsList { get; set; }
	public List<String> FixedCardsInDeck { get; set; }
	public bool PowerupsAvailable { get; set; }			// Info for user, if no powerups should be visible on the board
	public bool FullDeck = true;
	public int CardsInDeck { get; set; }

	public Level(String Uuid, Theme theme, List<GameKeeper.GameMode> mode, int deckTurnCount, int holdersCount,
		List<JSONCard> cards, List<String> fixedCardsInDeck, bool powerups, bool fullDeck, int cardsInDeck)
	{
		this.Uuid = Uuid;
		this.Theme = theme;
		DeckTurnCount = deckTurnCount;
		HoldersCount = holdersCount;
		CardsList = cards;
		FixedCardsInDeck = fixedCardsInDeck;
		PowerupsAvailable = powerups;
		FullDeck = fullDeck;
		CardsInDeck = cardsInDeck;
	}

	/// <summary>
	/// Returns false only when SaveFile.Save throws; an error while building the JSON above is not
	/// caught.
	/// </summary>
	public bool SaveLevel(string fileName)
	{
		JSON jLevel = new JSON();
		jLevel["uuid"] = Uuid;
		jLevel["theme"] = Theme.ThemeName;
		jLevel["details"] = ThemeDetail.Array(Theme.Details.ToArray());
		jLevel["holders"] = HoldersCount;
		jLevel["deckTurn"] = DeckTurnCount;
		// Each JSONCard becomes JSON through its implicit operator.
		jLevel["cardArray"] = CardsList.ConvertAll<JSON>(i => { return i; }).ToArray();
		jLevel["fixedCardsInDeck"] = FixedCardsInDeck.ToArray();
		jLevel["powerupsAvailable"] = PowerupsAvailable;
		jLevel["fullDeck"] = FullDeck;
		jLevel["cardsInDeck"] = CardsInDeck;
		var final = jLevel.serialized;
		final = JsonFormatter.PrettyPrint(final);
		try
		{
			SaveFile.Save("C:/HWF2P/Levels/" + fileName + ".txt", final);
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shared by all Level instances and replaced on each themed load, so GetThemeRevers on an
	/// older level reads the latest theme.
	/// </summary>
	static EditorThemeLoader editorTheme;

	private TextAsset reload;

	public static Level Load(string fileName, bool loadTheme = true)
	{
		// Inside the Editor scene, or when returning to it, levels come from disk; a missing file
		// leaves the text null, so the result is null.
		if (Application.loadedLevelName == "Editor" || SessionData.Instance.backToEditor)
		{
			string levelJson = null;
			FileInfo levelFile = new FileInfo("C:/HWF2P/" + fileName + ".txt");
			if (levelFile.Exists)
			{
				using (StreamReader sr = new StreamReader("C:/HWF2P/" + fileName + ".txt"))
				{
					levelJson = sr.ReadToEnd();
				}
			}
			return LoadLevel(levelJson, loadTheme);
		}
		else
		{
			return LoadLevel(Resources.Load<TextAsset>(fileName), loadTheme);
		}
	}

	private static Level LoadLevel(TextAsset textAsset, bool loadTheme = true)
	{
		if (textAsset == null)
			return null;

		var text = textAsset.ToString();

		return LoadLevel(text, loadTheme);
	}

	
	/// <summary>
	/// Text starting with "{" goes to the JSON parser; anything else, including text with leading
	/// whitespace, goes to the HW parser.
	/// </summary>
	private static Level LoadLevel(string text, bool loadTheme = true)
	{
		if (text == null)
			return null;

		Level lvl;

		if (text.StartsWith("{"))
		{
			lvl = new JSONLevelParser().LoadLevel(text);
		}
		else
		{
			lvl = new HWLevelParser().LoadLevel(text);
		}

		if (loadTheme)
			_buildTheme(lvl);

		return lvl;
	}

	private static void _buildTheme(Level lvl)
	{
		editorTheme = new EditorThemeLoader();
		// The name is read back from the loader, so the level keeps whatever theme the loader
		// actually selected.
		editorTheme.ChangeTheme(lvl.Theme.ThemeName);
		lvl.Theme.ThemeName = editorTheme.CurrentTheme;
		foreach (ThemeDetail detail in lvl.Theme.Details)
		{
			GameObject go = editorTheme.GetDetail(detail.Id);
			// Details whose id the loader cannot resolve are skipped; resolved ones lose their
			// BoxCollider2D before being placed.
			if (go != null)
			{
				Component.Destroy(go.gameObject.GetComponent<BoxCollider2D>());
				go.transform.rotation = detail.Rotation;
				go.transform.position = detail.Position;
				editorTheme.AddDetailToTable(go, false);
			}
		}
	}

	public Sprite GetThemeRevers(string style)
	{
		return editorTheme.GetCardRevers(style);
	}

	public void UnloadLevel()
	{
		editorTheme.ClearAll();
		editorTheme.DestroyBackground();
	}

	public string GetThemeMusic()
	{
		// An unknown theme name yields an empty string.
		switch (Theme.ThemeName)
		{
			case "trunk":
				return Music.TRUNK;
			case "tarot":
				return Music.TAROT;
			case "table":
				return Music.TABLE;
			case "purple":
				return Music.PURPLE;
			case "malachite":
				return Music.MALACHITE;
			case "leather":
				return Music.LEATHER;
			case "ice":
				return Music.ICE;
			case "gold":
				return Music.GOLD;
			case "beach":
				return Music.BEACH;
		}
		return String.Empty;
	}
}
