/*
 * Reads the suit, rank and powerup toggles and passes the choices to the EditorController on
 * MainController. Each toggle's GameObject name must match an enum value name, because the choice
 * is parsed from it with Enum.Parse, which throws on a mismatch.
 */
using UnityEngine;
using UnityEngine.UI;

public class FixedCardButton : MonoBehaviour
{
    public GameObject MainController;
    public ToggleGroup SuitG, RankG, PowerupG;

    Card.ESuit? suit = null;
    Card.ERank? rank = null;

    public void SetCardSuitAndRank()
    {
        // Nothing is sent unless both a suit toggle and a rank toggle are on, and in that case the
        // groups stay as they are.
        if (!SuitG.AnyTogglesOn() || !RankG.AnyTogglesOn())
        {
            return;
        }

        foreach (var item in SuitG.ActiveToggles())
        {
            suit = (Card.ESuit)System.Enum.Parse(typeof(Card.ESuit), item.name);
        }

        foreach (var item in RankG.ActiveToggles())
        {
            rank = (Card.ERank)System.Enum.Parse(typeof(Card.ERank), item.name);
        }

        MainController.GetComponent<EditorController>().SetFixedCard(suit, rank);

        SuitG.SetAllTogglesOff();
        RankG.SetAllTogglesOff();
    }

    public void SetCardPowerup()
    {
        // With no powerup toggle on, EPowerup.None is sent.
        EPowerup powerup = EPowerup.None;

        foreach (var item in PowerupG.ActiveToggles())
        {
            powerup = (EPowerup)System.Enum.Parse(typeof(EPowerup), item.name);
        }

        MainController.GetComponent<EditorController>().SetPowerup(powerup);
    }

    void OnEnable()
    {
        // On enable, the toggles show the fixed card the controller reports, found as children
        // named after its suit and rank; without one, all toggles go off.
        var fixedCard = MainController.GetComponent<EditorController>().GetFixedCard();

        if (fixedCard != null)
        {
            SuitG.transform.FindChild(fixedCard.Suit.ToString()).gameObject.GetComponent<Toggle>().isOn = true;
            RankG.transform.FindChild(fixedCard.Rank.ToString()).gameObject.GetComponent<Toggle>().isOn = true;
        }
        else
        {
            SuitG.SetAllTogglesOff();
            RankG.SetAllTogglesOff();
        }

    }

    public void Disable()
    {
        SuitG.SetAllTogglesOff();
        RankG.SetAllTogglesOff();
    }
}
