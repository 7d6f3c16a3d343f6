/*
 * Challenge that is completed once enough pairings match on both suit and rank; Setup reads the
 * required count from the "perfect_matches_to_score" argument, which must be present.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerfectMatchChallenge : Challenge
{

	private int nPerfectMatchesToScore;

	public override void Setup(Dictionary<string, int> arguments)
	{
		nPerfectMatchesToScore = arguments["perfect_matches_to_score"];
	}

	public override void CollectPrizes()
	{
		
	}

	public override void OnPairCards(Card first, Card second)
	{
		if (first.Suit == second.Suit && first.Rank == second.Rank)
		{
			nPerfectMatchesToScore--;
		}
	}

	public override void OnLevelEntered() { }

	public override bool IsCompleted
	{
		// A count of zero or below counts as done.
		get { return nPerfectMatchesToScore <= 0; }
	}
}
