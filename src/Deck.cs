/*
 * Models a draw pile of Card objects built from a prefab, one per suit and rank pair. Cards are
 * drawn in order through a private index that GetNextCard advances and RecreateDeck resets,
 * skipping any card listed in FixedCards. GetCard hands out those fixed cards separately, each
 * only once. GenerateNextDeck extends the pile with another full set, and removed cards are kept
 * in a CardHolder so they can be restored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class Deck
{
    public List<Card> FixedCards = new List<Card>();
    public List<Card> returnedFixedCards = new List<Card>();
    public List<Card> Cards;
    private int id = 0;
    private CardHolder removedCards;
    

    public Deck(GameObject cardPref)
    {
        // The given prefab is shared by every deck; GenerateDeck loads it from Resources only
        // when none is given.
        CardPrefab = cardPref;
        Cards = GenerateDeck();
        Shuffle();
        Holder = new CardHolder(-1);
        removedCards = new CardHolder(0);
        // WorldPosition keeps its default when no GameKeeper exists; otherwise it is shifted by
        // that instance's aspect correction.
        if (GameKeeper.Instance != null)
        {
            WorldPosition = new Vector3(-0.98f, -4.49f + GameKeeper.Instance.AspectCorrectionOffset, 0);
        }
    }

    /// <summary>
    /// GameKeeper.Instance must exist here, because its prefab is read before the main constructor
    /// runs.
    /// </summary>
    public Deck() : this(GameKeeper.Instance.cardPrefab)
    {
    }

    public CardHolder Holder
    {
        get;
        private set;
    }

    public static GameObject CardPrefab
    {
        get;
        set;
    }

    public Vector3 WorldPosition
    {
        get;
        set;
    }


    /// <summary>
    /// Rebuilds every card as a fresh prefab instance with the same suit, rank, id and power-up, in
    /// the same order, and destroys the old card's root object. The holder is cleared and drawing
    /// restarts from the first card.
    /// </summary>
    public List<Card> RecreateDeck()
    {
        _reset();
        List<Card> recreatedDeck = new List<Card>();
        foreach (Card card in Cards)
        {
            GameObject cardObject = GameObject.Instantiate(CardPrefab);
            Card cardComponent = cardObject.transform.GetChild(0).GetComponent<Card>();
            cardComponent.SetCard(card.Suit, card.Rank, card.Id);
            cardComponent.Deck = this;
            cardComponent.Powerup = card.Powerup;
            recreatedDeck.Add(cardComponent);
            UnityEngine.Object.Destroy(card.transform.parent.gameObject);
        }
        Cards = recreatedDeck;
        return recreatedDeck;
    }

    private List<Card> GenerateDeck()
    {
        if(CardPrefab == null) // if not loaded from editor
        {
            CardPrefab = Resources.Load<GameObject>("Card/CardPrefab");
        }
        var deck = new List<Card>();
        var suits = (Card.ESuit[]) Enum.GetValues(typeof (Card.ESuit));
        var ranks = (Card.ERank[]) Enum.GetValues(typeof (Card.ERank));

        foreach (Card.ESuit suit in suits)
        {
            foreach (Card.ERank rank in ranks)
            {
                GameObject cardObject = GameObject.Instantiate(CardPrefab);
                Card card = cardObject.transform.GetChild(0).GetComponent<Card>();
                // id belongs to the deck and is never reset, so cards added by later
                // GenerateNextDeck calls get ids after the earlier ones.
                card.SetCard(suit, rank, id++);
                card.Deck = this;
                card.Powerup = EPowerup.None;
                deck.Add(card);
            }
        }
        return deck;
    }
    /// <summary>
    /// Appends another full deck and reshuffles the cards not drawn yet with it; drawn cards keep
    /// their places before the draw index.
    /// </summary>
    public void GenerateNextDeck()
    {
        Cards.AddRange(GenerateDeck());
        // With 52 cards and the draw index at 10, adding 52 gives 104; the 94 cards from index 10
        // on are removed and appended in shuffled order.
        List<Card> undrawn = Cards.GetRange(m_indexInDeck, Cards.Count - m_indexInDeck);
        Cards.RemoveRange(m_indexInDeck, undrawn.Count);
        Cards.AddRange(ShuffleList(undrawn));
    }

    public void Shuffle()
    {
        Cards = ShuffleList(Cards);
    }

    public Card GetNextCard()
    {
        // Each skipped fixed card still uses up an index. Reading past the last card throws
        // ArgumentOutOfRangeException.
        Card card = Cards[m_indexInDeck++];
        while (FixedCards.Contains(card))
        {
            card = Cards[m_indexInDeck++];
        }

        return card;
    }

    private void _reset()
    {
        Holder.Clear();
        m_indexInDeck = 0;
    }

    public void AddCard(Card card)
    {
        Cards.Add(card);
    }

    public void RemoveCard(Card card)
    {
        removedCards.Add(card);
        Cards.Remove(card);
    }

    public void RestoreCard(Card card)
    {
        removedCards.TryRemove(card);
        Cards.Add(card);
    }

    private int m_indexInDeck;

    /// <summary>
    /// Takes random positions from what remains, so it empties inputList; callers must use the
    /// returned list.
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> inputList)
    {
        var randomList = new List<T>();
        var r = new Random();
        int randomIndex = 0;
        while (inputList.Count > 0)
        {
            randomIndex = r.Next(0, inputList.Count);
            randomList.Add(inputList[randomIndex]);
            inputList.RemoveAt(randomIndex);
        }
        return randomList;
    }

    public Card GetCard(Card.ESuit suit, Card.ERank rank)
    {
        // Only fixed cards whose IsCardFixed flag is false qualify, and returnedFixedCards ensures
        // each is returned at most once. Returns null when none is left.
        List<Card> cardsForReturn = FixedCards.FindAll(c => c.Suit == suit && c.Rank == rank && !c.IsCardFixed);

        for (int i = 0; i < cardsForReturn.Count; i++)
        {
            if (!returnedFixedCards.Contains(cardsForReturn[i]))
            {
                returnedFixedCards.Add(cardsForReturn[i]);
                return cardsForReturn[i];
            }
        }
        return null;
    }
}
