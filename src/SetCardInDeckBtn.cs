using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button of the editor's fixed-cards-in-deck list: index is its deck position; a click opens
/// the card select panel, and the card picked there is shown on the label.
/// </summary>
public class SetCardInDeckBtn : MonoBehaviour
{
    public int index;
    public Text nameLabel;
    public bool ToDestroy;

    private GameObject cardSelect;
    private EditorController controller;
    private Card.ESuit? suit = null;
    private Card.ERank? rank = null;

    public void SetButton(GameObject cardSelect, EditorController controller, int index)
    {
        this.cardSelect = cardSelect;
        this.controller = controller;
        this.index = index;
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        cardSelect.GetComponent<FixedCardInDeckPanel>().SetMenu(suit, rank, controller, this);
    }

    public void Set(Card.ESuit suit, Card.ERank rank)
    {
        this.suit = suit;
        this.rank = rank;
        nameLabel.text = suit + " " + rank;
    }

    /// <summary>
    /// Drops this button's entry from the controller before the button is destroyed.
    /// </summary>
    public void Clear()
    {
        controller.RemoveFixedCardFromDeck(suit + "," + rank + "," + index);
        suit = null;
        rank = null;
        nameLabel.text = "Set Fixed Card";
        ToDestroy = true;
    }

    /// <summary>
    /// Takes the new position and records the button's card under it again, since the controller
    /// rebuilds its fixed-card list from the buttons (SaveTable clears it before PopulateList).
    /// </summary>
    public void FixIndex(int newIndex)
    {
        index = newIndex;
        if (suit != null && rank != null)
        {
            controller.AddFixedCardToDeck(suit + "," + rank + "," + index);
        }
    }
}
