/*
 * Lists the power-up kinds and a button that opens the HUD wildcards box when its circular area is
 * touched.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public enum EPowerup
{
	BonusFill,
	Undo,
	Shuffle,
	DeckRestore,
	BonusHolder,
	Wildcard2,
	Wildcard3,
	Wildcard4,
	Wildcard5,
	Wildcard6,
	Wildcard7,
	Wildcard8,
	Wildcard9,
	Wildcard10,
	WildcardJ,
	WildcardQ,
	WildcardK,
	WildcardA,
	Joker,
	/// <summary>
	/// Count equals the number of values before it (19); None lies outside that range.
	/// </summary>
	Count,
    None
}

public class WildcardsButtonScript : MonoBehaviour {
    public HudScript hud;
    private CircleCollider2D area;
    public bool IsBtnActive = true;

	void Start ()
	{
	    // The cast throws if the attached Collider2D is not a CircleCollider2D.
	    area = (CircleCollider2D) GetComponent<Collider2D>();
	}
	
	void Update () {
	    // Touches are ignored while IsBtnActive is false.
	    if (InputHelper.IsTouchAction(area) && IsBtnActive)
	    {
	        OnClick();
	    }
	}

    public void OnClick()
    {
        hud.ShowWildcardsBox();
    }
}
