/*
 * Tracks one level pack: metadata read by Load, per-level and per-table scores, stars, and the
 * current 1-based level number. Load must run first because it sizes the score arrays and creates
 * TableBestScore, which RestoreProgress and the score setters use. SaveProgress writes progress
 * under the pack's name and RestoreProgress reads it back. GetNextLevel and GetLevelPath build
 * Resources paths from the pack folder. GetReqStarScore, GetTableResult and GetStarsForLevels turn
 * scores into dot results and star positions.
 */
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

public class LevelPack
{
	public string PackName { get; set; }
	public int Stars { get; set; }
	public int StarsLoaded { get; set; }
	public int LevelsCount { get; set; }
	public int FirstStarOverride { get; set; }
	public int SecondStarOverride { get; set; }
	public int ThirdStarOverride { get; set; }

	public List<int> LvlsCleared = new List<int>();

	public int TotalScore { get; set; }
	public int BestScore { get; set; }
	public bool IsLocked { get; set; }
	public int ChapterId { get; set; }
	public string Image { get; set; }
	private string path;
	public int CurrentLevel { get; set; }
	public int[] ScoreOnTable;
	public int[] CardsOnTable;
	public int PositionInChapter { get; set; }
	public Dictionary<string, int> TableBestScore;
	private Challenge challenge;

	public int[] Score { get; set; }

	public LevelPack()
	{
		
	}

	/// <summary>
	/// Resets stars and the current level, locks the pack, and allocates one score slot per level.
	/// </summary>
	public void Load(JSON levelPack)
	{
		Stars = 0;
		StarsLoaded = 0;
		CurrentLevel = 0;
		IsLocked = true;
		PackName = levelPack.ToString("uuid");
		LevelsCount = levelPack.ToInt("levels");
		FirstStarOverride = levelPack.ToInt("star_1");
		SecondStarOverride = levelPack.ToInt("star_2");
		ThirdStarOverride = levelPack.ToInt("star_3");
		path = levelPack.ToString("path");
		ChapterId = levelPack.ToInt("chapter");

		ScoreOnTable = new int[LevelsCount];
		CardsOnTable = new int[LevelsCount];
		Score = new int[LevelsCount];
		TableBestScore = new Dictionary<string, int>();
	}

	public void SaveProgress(JSON saveData)
	{
		JSON pack = new JSON();
		// Whichever is higher, the stars earned this session or those loaded from the save, is
		// written.
		if (Stars > StarsLoaded)
		{
			pack["stars"] = Stars;
		}
		else
		{
			pack["stars"] = StarsLoaded;
		}
		pack["score"] = TotalScore;
		pack["isLocked"] = IsLocked;
		pack["currentLvl"] = CurrentLevel;
		pack["lvlsCleared"] = LvlsCleared.ToArray();
		pack["best_score"] = BestScore;
		pack["scoreGained"] = Score;
		JSON tableScore = new JSON();
		foreach (var s in TableBestScore)
		{
			tableScore[s.Key] = s.Value;
		}
		pack["tableScore"] = tableScore;
		saveData[PackName] = pack;
	}

	public void RestoreProgress(JSON saveData)
	{
		StarsLoaded = saveData.ToInt("stars");
		TotalScore = saveData.ToInt("score");
		BestScore = saveData.ToInt("best_score");
		IsLocked = saveData.ToBoolean("isLocked");
		CurrentLevel = saveData.ToInt("currentLvl");
		// Score takes the saved array's length rather than LevelsCount.
		Score = saveData.ToArray<int>("scoreGained");
		LvlsCleared = new List<int>(saveData.ToArray<int>("lvlsCleared"));
		// Without a tableScore key the existing best scores are kept; with one they are replaced
		// wholesale.
		if (saveData.fields.ContainsKey("tableScore"))
		{
			TableBestScore.Clear();
			var tableScore = saveData.ToJSON("tableScore");
			if (tableScore.fields.Count > 0)
			{
				foreach (var t in tableScore.fields)
				{
					TableBestScore.Add(t.Key.ToString(), System.Convert.ToInt32(t.Value));
				}
			}
		}
	}

	public void Continue()
	{
		
	}

	public void Restart()
	{
		Stars = 0;
		CurrentLevel = 0;
		TotalScore = 0;
		IsLocked = false;
		Score = new int[LevelsCount];
	}

	public bool IsNextLevel()
	{
		// True while CurrentLevel is below LevelsCount; with 5 levels, a CurrentLevel of 5 gives
		// false.
		if (CurrentLevel + 1 <= LevelsCount)
		{
			return true;
		}
		return false;
	}

	public void SetTableBestScore(string lvlUuid, int score)
	{
		// Keeps the maximum: an existing 120 stays when 90 arrives, and becomes 150 when 150
		// arrives.
		if (TableBestScore.ContainsKey(lvlUuid))
		{
			if (TableBestScore[lvlUuid] < score)
			{
				TableBestScore[lvlUuid] = score;
			}
		}
		else
		{
			TableBestScore.Add(lvlUuid, score);
		}
	}

	/// <summary>
	/// Advances the 1-based CurrentLevel but stops at LevelsCount, so the last level's path repeats
	/// once the end is reached; arriving at level 1 clears the pack's running totals.
	/// </summary>
	public string GetNextLevel()
	{
		if (CurrentLevel + 1 <= LevelsCount)
		{
			++CurrentLevel;
		}
		if (CurrentLevel == 1)
		{
			TotalScore = 0;
			Stars = 0;
			LvlsCleared.Clear();
		}
		return LevelPackConfig.PACKS_PATH + path + "/" + CurrentLevel;
	}

	public string GetLevelPath(int index)
	{
		// The index is 0-based while level files are numbered from 1, so index 0 maps to file 1.
		index++;
		return LevelPackConfig.PACKS_PATH + path + "/" + index;
	}

	public string GetLevelUuid(int i)
	{
		var lvl = Resources.Load<TextAsset>(GetLevelPath(i));
		JSON j = new JSON();
		j.serialized = lvl.ToString();
		return j.ToString("uuid");
	}
	
	public int GetTableScore(int table)
	{
		return ScoreOnTable[table];
	}

	public void SetTableScore(int score)
	{
		// CurrentLevel is 1-based, so level 1 writes slot 0; this needs GetNextLevel to have run
		// at least once.
		ScoreOnTable[CurrentLevel - 1] = score;
	}

	/// <summary>
	/// Star -1 is gold, 2 is blue, 3 is green, and 1 is the first star, which always yields 0 here.
	/// The card count comes from the session unless cards is nonzero.
	/// </summary>
	public int GetReqStarScore(int star, string uuid, int cards = 0)
	{
		int totalCardsOnTable = SessionData.Instance.CardsOnTableOnCurrentLevel;
		if (cards != 0)
		{
			totalCardsOnTable = cards;
		}
		// A session score override matching the uuid supplies the gold, blue and green thresholds
		// directly.
		var userLvlScoreOverride = SessionData.Instance.scoresOverride.Find(u => u.uuid == uuid);

		// Usefull only for user generated levels and ediotr verification
		// Else, star rewards are predefined below
		if (userLvlScoreOverride != null)
		{
			switch (star) 
			{
				case -1:
					return userLvlScoreOverride.gold_dot;
				case 2:
					return userLvlScoreOverride.blue_dot;
				case 3:
					return userLvlScoreOverride.green_dot;
			}
			
		}

		// Table-size bands are: under 52 cards small, exactly 52 challenge, 53 to 103 big, exactly
		// 104 challenge big. Above 104, blue and green fall through to the pack star thresholds
		// and gold returns -1.
		switch (star)
		{
			case -1:
				if (totalCardsOnTable < 52)
				{
					return LevelPackConfig.SMALL_TABLE_GOLD_DOT;
				}
				else if (totalCardsOnTable == 52)
				{
					return LevelPackConfig.CHALLENGE_TABLE_GOLD_DOT;
				}
				else if (totalCardsOnTable > 52 && totalCardsOnTable < 104)
				{
					return LevelPackConfig.BIG_TABLE_GOLD_DOT;
				}
				else if (totalCardsOnTable == 104)
				{
					return LevelPackConfig.CHALLENGE_BIG_TABLE_GOLD_DOT;
				}
				break;
			case 1:
				return 0;
			case 2:
				if (totalCardsOnTable < 52)
				{
					return LevelPackConfig.SMALL_TABLE_BLUE_DOT;
				}
				else if (totalCardsOnTable == 52)
				{
					return LevelPackConfig.CHALLENGE_TABLE_BLUE_DOT;
				}
				else if (totalCardsOnTable > 52 && totalCardsOnTable < 104)
				{
					return LevelPackConfig.BIG_TABLE_BLUE_DOT;
				}
				else if (totalCardsOnTable == 104)
				{
					return LevelPackConfig.CHALLENGE_BIG_TABLE_BLUE_DOT;
				}
				break;
			case 3:
				if (totalCardsOnTable < 52)
				{
					return LevelPackConfig.SMALL_TABLE_GREEN_DOT;
				}
				else if (totalCardsOnTable == 52)
				{
					return LevelPackConfig.CHALLENGE_TABLE_GREEN_DOT;
				}
				else if (totalCardsOnTable > 52 && totalCardsOnTable < 104)
				{
					return LevelPackConfig.BIG_TABLE_GREEN_DOT;
				}
				else if (totalCardsOnTable == 104)
				{
					return LevelPackConfig.CHALLENGE_BIG_TABLE_GREEN_DOT;
				}
				break;
		}

		switch (star)
		{
			case 1:
				// A nonzero override from the pack data wins; otherwise packs with more than three
				// levels use the big-pack value.
				if (FirstStarOverride != 0)
				{
					return FirstStarOverride;
				}
				else if (LevelsCount > 3)
				{
					return LevelPackConfig.BIG_PACK_FIRST_STAR;
				}
				else
				{
					return LevelPackConfig.SMALL_PACK_FIRST_STAR;
				}
			case 2:
				if (SecondStarOverride != 0)
				{
					return SecondStarOverride;
				}
				else if (LevelsCount > 3)
				{
					return LevelPackConfig.BIG_PACK_SECOND_STAR;
				}
				else
				{
					return LevelPackConfig.SMALL_PACK_SECOND_STAR;
				}
			case 3:
				if (ThirdStarOverride != 0)
				{
					return ThirdStarOverride;
				}
				else if (LevelsCount > 3)
				{
					return LevelPackConfig.BIG_PACK_THIRD_STAR;
				}
				else
				{
					return LevelPackConfig.SMALL_PACK_THIRD_STAR;
				}
		}
		return -1;
	}

	public int GetTableResult(int cardsOnTable, int score, string uuid)
	{ 
		// Maps a score to 0 (below blue), 1 (blue up to green), 2 (green up to gold) or 3 (gold
		// and above); with thresholds of 100, 200 and 300, a score of 250 gives 2.
		if (score < GetReqStarScore(2, uuid, cardsOnTable))
		{
			return 0;
		}
		else if (score >= GetReqStarScore(2, uuid, cardsOnTable) && score < GetReqStarScore(3, uuid, cardsOnTable))
		{
			return 1;
		}
		else if (score >= GetReqStarScore(3, uuid, cardsOnTable) && score < GetReqStarScore(-1, uuid, cardsOnTable))
		{
			return 2;
		}
		return 3;	
	}

	public List<Vector3> GetStarsForLevels(List<Vector3> pos = null)
	{
		List<Vector3> p = new List<Vector3>();
		p.Add(new Vector3(10, 10, 0));
		p.Add(new Vector3(-10, 10, 0));
		p.Add(new Vector3(0, 10, 0));
		if (pos != null)
		{
			p = pos;
		}
		List<Vector3> starsPos = new List<Vector3>();
		int starsGot = 0;
		for (int i = 0; i < LevelsCount; ++i)
		{
			// Score holds each level's result from 0 to 3; any other value adds no points.
			int lvlResult = Score[i];
			int starsFromLvl = 0;
			if (lvlResult == 0)
			{
				starsFromLvl = LevelPackConfig.RED_DOT_POINTS;
			}
			if (lvlResult == 1)
			{
				starsFromLvl = LevelPackConfig.BLUE_DOT_POINTS;
			}
			if (lvlResult == 2)
			{
				starsFromLvl = LevelPackConfig.GREEN_DOT_POINTS;
			}
			if (lvlResult == 3)
			{
				starsFromLvl = LevelPackConfig.GOLD_DOT_POINTS;
			}
			starsGot += starsFromLvl;
		}
		// Packs under six levels need 2 and 3 points for the second and third star, while larger
		// packs need 3 and 6; a negative total returns no positions.
		if (LevelsCount < 6)
		{
			if (starsGot < 2 && starsGot >= 0)
			{
				starsPos.Add(p[0]);
			}
			else if (starsGot == 2)
			{
				starsPos.Add(p[0]);
				starsPos.Add(p[1]);
			}
			else if (starsGot >= 3)
			{
				starsPos.Add(p[0]);
				starsPos.Add(p[1]);
				starsPos.Add(p[2]);
			}
		}
		else
		{
			if (starsGot >= 0 && starsGot < 3)
			{
				starsPos.Add(p[0]);
			}
			else if (starsGot >= 3 && starsGot < 6)
			{
				starsPos.Add(p[0]);
				starsPos.Add(p[1]);
			}
			else if (starsGot >= 6)
			{
				starsPos.Add(p[0]);
				starsPos.Add(p[1]);
				starsPos.Add(p[2]);
			}
		}
		return starsPos;
	}
}
