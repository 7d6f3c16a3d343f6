using UnityEngine;

/// <summary>
/// Sits on a theme's CardsRev prefab and holds the card backs that the theme can use.
/// </summary>
public class CardsThemeRev : MonoBehaviour
{
    public Sprite[] Revers;
}
