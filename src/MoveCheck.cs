/*
 * Base for move rules: subclasses decide which cards pair and must assign the protected score
 * object. Every scoring, undo and timing call here delegates to that object. FirstMove runs the
 * subclass's FirstMoveAction at most once, as recorded by isFirstMoveAction.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public abstract class MoveCheck
{
	protected GameKeeper keeper;
	/// <summary>
	/// Null until a subclass constructor sets it; every scoring member dereferences it.
	/// </summary>
	protected _Score score;	
	protected bool isFirstMoveAction;

	public MoveCheck(GameKeeper keeper)
	{
		this.keeper = keeper;
	}

	public ScoreResult CheckScore(Card first, Card next)
	{
		return score.Check(first, next);
	}

	public abstract bool IsCollectMove(Card first, Card next);
	public abstract bool IsMoveAvailable(List<Card> cards);
	public abstract bool IsFirstMoveAvailable(List<Card> cards);
	public abstract bool OnCardSelected();
	public abstract void CollectMove(List<Card> cards);
	protected abstract bool CheckWithWildCard(Card card, Card nextCard);
	public abstract List<int> GetAvailableMoveIds(List<Card> cardsOnTop);
	public abstract void FirstMoveAction();
	public abstract void ShowMissedCards(List<Card> cardsOnTop, Card fromDeck);

	/// <summary>
	/// The flag is set after the action, so if FirstMoveAction throws, the next call runs it again.
	/// </summary>
	protected void FirstMove()
	{
		if (!isFirstMoveAction)
		{
			FirstMoveAction();
			isFirstMoveAction = true;
		}
	}

	public bool IsFirstMoveCompleted
	{
		get { return isFirstMoveAction; }
	}

	public int TotalPoints
	{
		get { return score.GetPoints(); }
	}

	public int TotalBonusPoints
	{
		get { return score.GetBonusPoints(); }
	}
	public void EndScoreSequence()
	{
		score.EndScoreSequence();
	}

	public void LastScoreTime(float time)
	{
		score.SetLastScoreTime(time);
	}

	public void RemoveBonusPoints(int points)
	{
		score.RemoveBonusPoints(points);
	}

	public void RemovePoints(int points)
	{
		score.RemovePoints(points);
	}

	public void SequenceUndo()
	{
		score.SequenceUndo();
	}

	public void SetLastRankFromUndo(int rank)
	{
		score.SetLastRank(rank);
	}  
}
