/*
 * Builds a Level from a JSON layout string with WyrmTale's JSON class, reading theme details, the
 * card array, fixed deck cards, deck turn and holder counts, and the powerup flag.
 */
using UnityEngine;
using System.Collections.Generic;
using WyrmTale;

public class JSONLevelParser : LayoutParser
{
	public Level LoadLevel(string text)
	{
		JSON json = new JSON();
		json.serialized = text;

		List<ThemeDetail> details = new List<ThemeDetail> ();

		ThemeDetail[] array = ThemeDetail.Array (json.ToArray<JSON> ("details"));

		for (int i = 0; i < array.Length; i++)
		{
			details.Add (array[i]);
		}

		bool bonusPowerupsAvailable = json.ToBoolean("powerupsAvailable");

		JSONCard[] cards = JSONCard.Array(json.ToArray<JSON>("cardArray"));

        bool fullDeck = true;
        int cardsInDeck = 0;

        // Files without fullDeck load as a full deck with cardsInDeck 0; when fullDeck is present,
        // cardsInDeck is read along with it.
        if (json.fields.ContainsKey("fullDeck"))
        {
            fullDeck = json.ToBoolean("fullDeck");
            cardsInDeck = json.ToInt("cardsInDeck");
        }

		string uuid = json.ToString ("uuid");
        Theme theme = new Theme (json.ToString ("theme"), details);

		// Every level parsed here gets the single game mode Pairs.
		List<GameKeeper.GameMode> gameModes = new List<GameKeeper.GameMode> ();
		gameModes.Add (GameKeeper.GameMode.Pairs);

        return new Level(uuid, theme, gameModes, json.ToInt("deckTurn"), json.ToInt("holders"), new List<JSONCard>(cards), new List<string>(json.ToArray<string>("fixedCardsInDeck")), bonusPowerupsAvailable, fullDeck, cardsInDeck);
	}
}
