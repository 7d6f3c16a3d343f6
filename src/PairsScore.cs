/*
 * Scores a pair of cards as a base result plus a list of bonus results for matching suits, quick
 * play and rank sequences, adding the bonus amounts to bonusScore. The abstract _Score holds the
 * shared rules and counters, and PairsScore supplies the rank-sequence step that BaseScoreRule
 * calls. SetLastScoreTime must be fed each move time for the speed counter to advance. Each Check
 * also advances the sequence state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class _Score
{
	protected int sequenceLevel;

	protected struct Events
	{
		public const int Pair = 50;
		public const int PerfectMatch = 200;
		public const int PowerupCard = 150;
		public const int SpeedBonus = 250;
		public const int SequenceBonus = 100;
		public const int FullSequence = 1000;
		public const int TableClear = 1000;
		public const int DeckClear = 500;
		public const int BonusSingleCard = 500;
		public const int BonusSeriesCard = 250;
		public const int BonusExtra = 1000;
		public const float SpeedBonusTime = 4.0f;
	}


	private float lastMove;
	/// <summary>
	/// Counts moves in a row that each come within SpeedBonusTime of the one before; SpeedBonus
	/// pays out and resets it once it reaches three.
	/// </summary>
	private int cardsInTimeSequence;
	private int suitBonus;
	private int totalScore;
	protected int bonusScore;

	public abstract ScoreResult Check(Card first, Card next);
	public abstract int SequenceBonus(Card first, Card next);
	public abstract void EndScoreSequence();
	public abstract bool IncreaseSuitBonus();
	public abstract bool CheckSequenceWithWildCard(Card first, Card next);
	public abstract int GetLastRank();
	public abstract void SetLastRank(int rank);

	public ScoreResult TableClear()
	{
		return new ScoreResult(Events.TableClear, "ClearTableKey", null, GetLastRank());
	}

	/// <summary>
	/// Only equal suits qualify, because CheckSuitWithWildCard here always returns false.
	/// </summary>
	protected bool IsSuitBonus(Card first, Card next)
	{
		if (first == null || next == null)
		{
			suitBonus = 0;
			return false;
		}

		if (first.Suit == next.Suit)
		{
			return true;
		}

		if (CheckSuitWithWildCard(first, next) || CheckSuitWithWildCard(next, first))
		{
			return true;
		}

		suitBonus = 0;

		return false;
	}

	protected ScoreResult BaseScoreRule(Card first, Card next)
	{
		List<ScoreResult> bonuses = new List<ScoreResult>();

		int result = 0;

		//filling suit
		if (IsSuitBonus(first,next))
		{
			int scored = 0;
			// With a growing bonus, consecutive suited pairs pay 200, 400, 600 and so on, until a
			// non-suited or null pair resets suitBonus; otherwise each suited pair pays a flat
			// 200.
			if (IncreaseSuitBonus())
			{
				suitBonus += 200;
				bonusScore += suitBonus;
				scored = suitBonus;
			}
			else
			{
				bonusScore += 200;
				scored = 200;
			}

			// GetLastRank is read here before SequenceBonus updates it, so suit and speed entries
			// carry the previous call's rank while the sequence entry and the returned result
			// carry the new one.
			bonuses.Add(new ScoreResult(scored, "SuitBonusKey", null, GetLastRank()));
		}

		//super speed bonus
		if (SpeedBonus())
		{
			bonuses.Add(new ScoreResult(Events.SpeedBonus, "SpeedBonusKey", null, GetLastRank()));
		}

		//sequence bonus
		int bonus = SequenceBonus(first, next);
		if (bonus != 0)
		{
			// The label ends with the sequence level after this step, e.g. " :2" on the second
			// link in a row.
			bonuses.Add(new ScoreResult(bonus, "SequenceBonusKey" + " :" + sequenceLevel, null, GetLastRank()));
		}

		totalScore += result;

		return new ScoreResult(result, "ScoreKey", bonuses, GetLastRank());
	}

	protected bool SpeedBonus()
	{
		// Example: with move times of 10, 12, 13 and 15 seconds, the counter reaches 3 and this
		// call pays 250.
		if (cardsInTimeSequence >= 3)
		{
			bonusScore += Events.SpeedBonus;
			cardsInTimeSequence = 0;
			return true;
		}

		return false;
	}

	public void SetLastScoreTime(float time)
	{
		if (time - lastMove < Events.SpeedBonusTime)
		{
			cardsInTimeSequence++;
		}
		else
		{
			cardsInTimeSequence = 0;
		}

		lastMove = time;
	}

	public int GetPoints()
	{
		return totalScore;
	}

	public int GetBonusPoints()
	{
		return bonusScore;
	}

	public void RemovePoints(int points)
	{
		totalScore -= points;
	}

	public void RemoveBonusPoints(int points)
	{
		bonusScore -= points;
	}

	public bool CheckSuitWithWildCard(Card first, Card next)
	{
		return false;
	}

	public void SequenceUndo()
	{
		if (sequenceLevel > 0)
		{
			sequenceLevel--;
		}
	}
}

public class ScoreResult
{
	public int pointsGained;
	public string pointsNameKey = string.Empty;
	public List<ScoreResult> bonusPoints;
	public int lastRank = -1;


	public ScoreResult(int points, string name, List<ScoreResult> bonusPoints, int lastRank)
	{
		pointsGained = points;
		pointsNameKey = name;
		this.bonusPoints = bonusPoints;
		this.lastRank = lastRank;
	}
}

public class PairsScore : _Score
{
	int lastBonus;
	int lastRank = -1;

	/// <summary>
	/// Rank held before the latest SequenceBonus call; GetLastRank returns it so a caller can pass
	/// it back to SetLastRank to undo that step.
	/// </summary>
	int lastRankToUndo = -1;

	public override ScoreResult Check(Card first, Card next)
	{
		return BaseScoreRule(first, next);
	}

	public override int SequenceBonus(Card first, Card next)
	{
		lastRankToUndo = lastRank;

		//3 4 - 
		if (lastRank + 1 == (int)first.Rank)
		{
			lastBonus += 100;
			SetLastRank(first, next);
			sequenceLevel++;
			bonusScore += lastBonus;
			return lastBonus;
		}

		// Wrap around the ends of the rank order.
		if (lastRank + (int)first.Rank == 14)
		{
			// Counts only when the two rank values sum to 14 and the earlier one is 1 or the new
			// card is an Ace, e.g. rank 1 then rank 13.
			if (lastRank == 1 || first.Rank == Card.ERank.Ace)
			{
				lastBonus += 100;
				SetLastRank(first, next);
				sequenceLevel++;
				bonusScore += lastBonus;
				return lastBonus;
			}
		}

		// A break still records the new rank, so the next pair can start a fresh run from it.
		SetLastRank(first, next);

		lastBonus = 0;

		sequenceLevel = 0;

		return lastBonus;
	}

	public override void EndScoreSequence()
	{
		lastRank = -1;
		lastBonus = 0;
		sequenceLevel = 0;
	}

	public override bool IncreaseSuitBonus()
	{
		return false;
	}

	public override bool CheckSequenceWithWildCard(Card first, Card next)
	{
		throw new NotSupportedException();
	}

	private void SetLastRank(Card first, Card next)
	{

		lastRank = (int)first.Rank;
	}

	public override void SetLastRank(int rank)
	{
		// A value of -1 leaves the current rank in place.
		if (rank != -1)
		{
			lastRank = rank;
		}
	}

	public override int GetLastRank()
	{
		return lastRankToUndo;
	}
}
