/*
 * Pair rules in which two cards collect when their ranks match; the wildcard check here always
 * answers false, so rank alone decides. Pairing on selection goes through the GameKeeper, and the
 * scans below compare every card against every other.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class PairsCheck : MoveCheck
{
	public PairsCheck(GameKeeper keeper) : base(keeper)
	{
		score = new PairsScore();
	}

	/// <summary>
	/// Distinct cards are told apart by hash code, and a same-rank pair counts only when at least
	/// one card is outside the deck.
	/// </summary>
	public override bool IsMoveAvailable(List<Card> cards)
	{
		foreach (Card card in cards)
		{
			foreach (Card crd in cards)
			{
				if (card.GetHashCode() != crd.GetHashCode())
				{
					if ((card.Rank == crd.Rank && (!card.IsInDeck || !crd.IsInDeck)) || CheckWithWildCard(card, crd))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public override bool IsCollectMove(Card first, Card next)
	{
		if (next != null)
		{
			if (first.Rank == next.Rank)
			{
				return true;

			}
			else if (CheckWithWildCard(first, next) || CheckWithWildCard(next, first))
			{
				return true;
			}
		}
		return false;
	}

	public override bool OnCardSelected()
	{
		Card selected = keeper.SelectedCard;
		Card previous = keeper.PreviouslySelectedCard;
		if (previous == null)
		{
			return false;
		}
		// Needs a previous selection; a match is handed to keeper.PairCards and reported as true.
		if (IsCollectMove(selected, previous))
		{
			keeper.PairCards(selected, previous);
			return true;
		}

		return false;
	}

	public override void CollectMove(List<Card> list)
	{
		
	}

	protected override bool CheckWithWildCard(Card card, Card nextCard)
	{
		return false;
	}

	/// <summary>
	/// Returns the ids of the first matching pair found, or an empty list.
	/// </summary>
	public override List<int> GetAvailableMoveIds(List<Card> cardsOnTop)
	{
		List<int> moveIds = new List<int>();
		foreach (Card first in cardsOnTop)
		{
			foreach (Card second in cardsOnTop)
			{
				if (first != second)
				{
					if (IsCollectMove(first, second))
					{
						moveIds.Add(first.Id);
						moveIds.Add(second.Id);
						return moveIds;
					}
				}
			}
		}
		return moveIds;
	}

	public override void ShowMissedCards(List<Card> cardsOnTop, Card fromDeck)
	{
		// Marks each face-up table card that could have paired with the card drawn from the deck.
		foreach (Card first in cardsOnTop)
		{
			if (first.IsBackFacing)
			{
				continue;
			}
			if (first.GetHashCode() != fromDeck.GetHashCode())
			{
				if (IsCollectMove(first, fromDeck))
				{
					first.Missed();
				}
			}
		}
	}

	public override void FirstMoveAction()
	{
	}

	public override bool IsFirstMoveAvailable(List<Card> cards)
	{
		return IsMoveAvailable(cards);
	}
}
