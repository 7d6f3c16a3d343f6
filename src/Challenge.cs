/*
 * Level challenge contract: set up from named integers, told of pairings, checked for completion.
 */
using System.Collections.Generic;

public abstract class Challenge
{
	public abstract void Setup(Dictionary<string, int> arguments);
	public abstract void OnLevelEntered();
	public abstract void OnPairCards(Card first, Card second);
	public abstract bool IsCompleted { get; }
	public abstract void CollectPrizes();
}
