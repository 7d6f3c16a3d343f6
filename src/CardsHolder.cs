/*
 * Holds the sprites used to draw cards and maps a card's suit and rank, or a wildcard power-up, to
 * an index in the per-suit or wildcard arrays. All sprites are released with Resources.UnloadAsset
 * when the component is destroyed.
 */
using UnityEngine;

public class CardsHolder : MonoBehaviour
{
    public Sprite shadow, revers, selection, SingleKey, SingleLock, MultiKey, MultiLock, UndoBonus, ShuffleBonus, FillBonus, DeckRestoreBonus, HolderBonus, BonusRevers;
    public Sprite[] clubs;
    public Sprite[] spades;
    public Sprite[] hearts;
    public Sprite[] diamonds;
    public Sprite[] wildcards;

    /// <summary>
    /// Unloads each single sprite and every element of the five arrays; an array that is null here
    /// makes its loop throw.
    /// </summary>
    void OnDestroy()
    {
        Resources.UnloadAsset(shadow);
        Resources.UnloadAsset(revers);
        Resources.UnloadAsset(selection);
        Resources.UnloadAsset(SingleKey);
        Resources.UnloadAsset(SingleLock);
        Resources.UnloadAsset(MultiKey);
        Resources.UnloadAsset(MultiLock);
        Resources.UnloadAsset(UndoBonus);
        Resources.UnloadAsset(ShuffleBonus);
        Resources.UnloadAsset(FillBonus);
        Resources.UnloadAsset(DeckRestoreBonus);
        Resources.UnloadAsset(HolderBonus);
        Resources.UnloadAsset(BonusRevers);

        for (int i = 0; i < clubs.Length; i++) Resources.UnloadAsset(clubs[i]);

        for (int i = 0; i < spades.Length; i++) Resources.UnloadAsset(spades[i]);

        for (int i = 0; i < hearts.Length; i++) Resources.UnloadAsset(hearts[i]);

        for (int i = 0; i < diamonds.Length; i++) Resources.UnloadAsset(diamonds[i]);

        for (int i = 0; i < wildcards.Length; i++) Resources.UnloadAsset(wildcards[i]);

        // Afterwards GetCardRevers, GetCardShadow and GetCardSelection return null, and
        // GetCardAvers throws on the cleared suit arrays.
        clubs = null;
        spades = null;
        hearts = null;
        diamonds = null;
        shadow = null;
        revers = null;
        selection = null;
        SingleKey = null;
        SingleLock = null;
        MultiKey = null;
        MultiLock = null;
        UndoBonus = null;
        ShuffleBonus = null;
    }

    /// <summary>
    /// Picks the suit array, then indexes it by rank from Ace at 0 to King at 12, so the Queen of
    /// Hearts returns hearts[11]. Each suit array therefore needs 13 sprites.
    /// </summary>
    public Sprite GetCardAvers(Card.ESuit currentSuit, Card.ERank currentRank)
    {
        Sprite[] arrayToSearch = null;

        switch (currentSuit)
        {
            case Card.ESuit.Clubs:
                arrayToSearch = clubs;
                break;
            case Card.ESuit.Spades:
                arrayToSearch = spades;
                break;
            case Card.ESuit.Hearts:
                arrayToSearch = hearts;
                break;
            case Card.ESuit.Diamonds:
                arrayToSearch = diamonds;
                break;
        }

        // A suit with no case leaves arrayToSearch null, so any listed rank then throws. A rank
        // with no case returns null instead.
        switch (currentRank)
        {
            case Card.ERank.Ace:
                return arrayToSearch[0];
            case Card.ERank.Two:
                return arrayToSearch[1];
            case Card.ERank.Three:
                return arrayToSearch[2];
            case Card.ERank.Four:
                return arrayToSearch[3];
            case Card.ERank.Five:
                return arrayToSearch[4];
            case Card.ERank.Six:
                return arrayToSearch[5];
            case Card.ERank.Seven:
                return arrayToSearch[6];
            case Card.ERank.Eight:
                return arrayToSearch[7];
            case Card.ERank.Nine:
                return arrayToSearch[8];
            case Card.ERank.Ten:
                return arrayToSearch[9];
            case Card.ERank.Jack:
                return arrayToSearch[10];
            case Card.ERank.Queen:
                return arrayToSearch[11];
            case Card.ERank.King:
                return arrayToSearch[12];
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the single card-back sprite; every caller gets the same reference.
    /// </summary>
    public Sprite GetCardRevers()
    {
        return revers;
    }

    public Sprite GetCardShadow()
    {
        return shadow;
    }

    public Sprite GetCardSelection()
    {
        return selection;
    }

    /// <summary>
    /// Maps Wildcard2 through WildcardA to indices 0 to 12. Every other EPowerup, None included,
    /// falls to index 13, so the array needs 14 entries before the default case can be used.
    /// </summary>
    public Sprite GetWildcard(EPowerup wildcard)
    {
        switch (wildcard)
        {
            case EPowerup.Wildcard2:
                return wildcards[0];
            case EPowerup.Wildcard3:
                return wildcards[1];
            case EPowerup.Wildcard4:
                return wildcards[2];
            case EPowerup.Wildcard5:
                return wildcards[3];
            case EPowerup.Wildcard6:
                return wildcards[4];
            case EPowerup.Wildcard7:
                return wildcards[5];
            case EPowerup.Wildcard8:
                return wildcards[6];
            case EPowerup.Wildcard9:
                return wildcards[7];
            case EPowerup.Wildcard10:
                return wildcards[8];
            case EPowerup.WildcardJ:
                return wildcards[9];
            case EPowerup.WildcardQ:
                return wildcards[10];
            case EPowerup.WildcardK:
                return wildcards[11];
            case EPowerup.WildcardA:
                return wildcards[12];
            default:
                return wildcards[13];
        }
    }
}
