/*
 * Lets the user choose a suit and rank for one fixed deck slot. The panel opens preset to the
 * slot's current card, or cleared if it has none. On confirm it sends "suit,rank,index" to the
 * controller, refreshes the list, updates the slot button and hides itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FixedCardInDeckPanel : MonoBehaviour
{
    public ToggleGroup SuitG, RankG;

    private EditorController controller;
    private SetCardInDeckBtn btn;

    public void SetMenu(Card.ESuit? suit, Card.ERank? rank, EditorController controller, SetCardInDeckBtn btn)
    {
        this.controller = controller;
        this.btn = btn;

        gameObject.SetActive(true);

        if (suit != null && rank != null)
        {
            // Toggles are looked up by child name, so each child must be named exactly after its
            // enum value.
            SuitG.transform.FindChild(suit.ToString()).GetComponent<Toggle>().isOn = true;
            RankG.transform.FindChild(rank.ToString()).GetComponent<Toggle>().isOn = true;
        }
        else
        {
            SuitG.SetAllTogglesOff();
            RankG.SetAllTogglesOff();
        }
    }

    void OnDisable()
    {
        gameObject.SetActive(false);
    }

    public void SetCard()
    {
        string suit = string.Empty;
        // The last active toggle's name wins, and none leaves it empty.
        foreach (var t in SuitG.ActiveToggles())
            suit = t.gameObject.name;

        string rank = string.Empty;
        foreach (var t in RankG.ActiveToggles())
            rank = t.gameObject.name;

        // The panel stays open until both a suit and a rank are chosen.
        if(suit == string.Empty || rank == string.Empty) return;

        // Enum.Parse throws if a toggle's name is not an enum member.
        Card.ESuit s = (Card.ESuit)Enum.Parse(typeof(Card.ESuit), suit);
        Card.ERank r = (Card.ERank)Enum.Parse(typeof(Card.ERank), rank);

        controller.AddFixedCardToDeck(s + "," + r + "," + btn.index);

        controller.PopulateList();

        btn.Set(s, r);
        gameObject.SetActive(false);
    }
}
