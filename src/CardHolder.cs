/*
 * A card slot stack with the newest card first, positioned from its index.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHolder
{
    private LinkedList<Card> cards = new LinkedList<Card>();
    private bool isTimeLimited = false;

    public CardHolder( int holderIndex )
    {
        // Index 1 sits at x 2.267, each next index 1.481 further right; index 3 gives 5.229.
        WorldPosition = new Vector3( 2.267f + 1.481f * ( holderIndex - 1 ), -4.49f, 0.0f );
    }

    public Vector3 WorldPosition { get; set; }

    /// <summary>
    /// Returns the previous top card, null if empty.
    /// </summary>
    public Card Add( Card newCard )
    {
		Card prevCard = this.TopCard;

        cards.AddFirst( newCard );
        return prevCard;
    }

    /// <summary>
    /// Needs a card present.
    /// </summary>
    public Card Remove()
    {
        Card card = cards.First.Value;
        cards.RemoveFirst();
        return card;
    }

    public int Count
    {
        get { return cards.Count; }
    }

    public Card TopCard
    {
        get
        {
            if ( cards.Count > 0 )
            {
                return cards.First.Value;
            }

            return null;
        }
    }

    public bool TryRemove( Card card )
    {
        return cards.Remove( card );
    }

    public void Clear()
    {
        cards.Clear();
    }

	public LinkedList<Card> CardsStack
	{
		get{ return cards; }
	}
}
