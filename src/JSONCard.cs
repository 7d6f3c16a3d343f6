/*
 * Converts a card placement to and from WyrmTale JSON. A placement holds position, rotation,
 * powerup, an optional fixed suit and rank, an on-top flag and key-lock data, and every field is
 * nested under a "transform" object. Writing goes through the implicit operator. Reading goes
 * through the explicit one, which passes the parsed strings back into the constructor. Array
 * applies the explicit conversion to a whole JSON array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

public class JSONCard
{
	public Card AssignedCard;

	public EPowerup Powerup { get; set; }
	public Card.ESuit? Suit { get; set; }
	public Card.ERank? Rank { get; set; }
	public Vector3 position;
	public Quaternion rotation;
	public bool cardOnTop;
	public string KeyLock { get; set; }
	public string LockType { get; set; }
	public string LockKind { get; set; }
	public bool cardInDeck;

	/// <summary>
	/// A non-empty keyLock must hold at least three comma-separated parts: "a,b,c" gives KeyLock a,
	/// LockType b and LockKind c, and fewer parts throw on the index.
	/// </summary>
	public JSONCard(Vector3 position, Quaternion rotation, EPowerup powerup, Card.ESuit? suit, Card.ERank? rank,
		bool onTop, string keyLock, bool cardInDeck)
	{
		this.position = position;
		this.rotation = rotation;
		Powerup = powerup;
		Suit = suit;
		Rank = rank;
		cardOnTop = onTop;
		this.cardInDeck = cardInDeck;
		if (keyLock != string.Empty)
		{
			string[] lock_ = keyLock.Split(',');
			KeyLock = lock_[0];
			LockType = lock_[1];
			LockKind = lock_[2];
		}
		else
		{
			KeyLock = string.Empty;
			LockType = string.Empty;
			LockKind = string.Empty;
		}
	}

	/// <summary>
	/// Converts each element with ToString; an empty input yields the single entry "None".
	/// </summary>
	private static string[] GetStringArray(object[] l)
	{
		String[] tempArr;
		if (l.Length > 0)
		{
			tempArr = new String[l.Length];
			for (int i = 0; i < l.Length; i++)
			{
				tempArr[i] = l[i].ToString();
			}
		}
		else
		{
			tempArr = new string[] { "None" };
		}

		return tempArr;
	}

	public static JSONCard[] Array(JSON[] array)
	{
		List<JSONCard> temp = new List<JSONCard>();
		for (int i = 0; i < array.Length; ++i)
			temp.Add((JSONCard) array[i]);
		return temp.ToArray();
	}

	public static implicit operator JSON(JSONCard value)
	{
		JSON jsonValue = new JSON();
		JSON t = new JSON();
		jsonValue["transform"] = t;
		t["position"] = (JSON) value.position;
		t["rotation"] = (JSON) value.rotation;
		t["wildcard"] = value.Powerup.ToString();

		t["cardInDeck"] = "None";

		// The fixed card is stored as the two enum names joined by a comma only when both suit and
		// rank are set; otherwise it is "None".
		if (value.Suit.HasValue && value.Rank.HasValue)
		{
			t["fixedCard"] = value.Suit + "," + value.Rank;
		}
		else
		{
			t["fixedCard"] = "None";
		}

		t["onTopCard"] = value.cardOnTop.ToString();
		// Key-lock data is rejoined into the same comma form that the constructor splits.
		if (value.KeyLock !=  string.Empty)
		{
			t["keyLock"] = value.KeyLock + "," + value.LockType + "," + value.LockKind;			
		}
		else
		{
			t["keyLock"] = string.Empty;
		}
		return jsonValue;
	}

	public static explicit operator JSONCard(JSON value)
	{
		JSON t = value.ToJSON("transform");
		Card.ESuit? suit = null;
		Card.ERank? rank = null;
		bool cardInDeck = false;

		string fixedCard = t.ToString("fixedCard");
		// Both "None" and an empty string mean no fixed card; Enum.Parse throws on a name the enum
		// lacks.
		if (fixedCard != "None" && fixedCard != string.Empty)
		{
			string[] split = fixedCard.Split(new char[] {','});
			suit = (Card.ESuit) Enum.Parse(typeof (Card.ESuit), split[0]);
			rank = (Card.ERank) Enum.Parse(typeof (Card.ERank), split[1]);
		}
		return new JSONCard(
			(Vector3) t.ToJSON("position"),
			(Quaternion) t.ToJSON("rotation"),
			(EPowerup) Enum.Parse(typeof (EPowerup), t.ToString("wildcard")),
			suit,
			rank,
			t.ToBoolean("onTopCard"),
			t.ToString("keyLock"),
			cardInDeck
			);
	}
}
