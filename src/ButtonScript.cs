using System;
using UnityEngine;

/// <summary>
/// Sprite button of the game HUD (pause, shuffle, undo, deck restore, bank, no more moves).
/// Needs a Collider2D on its own object, which takes the taps, and a SpriteRenderer on its own
/// object, which shows the look. AddIcon is a child ("+") the HUD shows when the stock is empty.
/// </summary>
public class ButtonScript : MonoBehaviour
{
	public GameObject AddIcon;

	/// <summary>
	/// Fired on a tap that ends on the button, unless the button is disabled.
	/// </summary>
	public event Action OnClick;

	private static readonly Color inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private const float disabledAlpha = 0.5f;

	private Collider2D area;
	private bool isButtonDisabled;
	private bool isButtonActive = true;
	private bool isIndicating;
	private Vector3 indicateBaseScale;

	/// <summary>
	/// A disabled button ignores taps and shows at half alpha.
	/// </summary>
	public bool IsButtonDisabled
	{
		get { return isButtonDisabled; }
		set
		{
			isButtonDisabled = value;
			_updateLook();
		}
	}

	/// <summary>
	/// The stock look: an inactive button (none in stock) is greyed but still takes taps, so the
	/// HUD can open the buy panel.
	/// </summary>
	public bool IsButtonActive
	{
		get { return isButtonActive; }
		set
		{
			isButtonActive = value;
			_updateLook();
		}
	}

	void Awake()
	{
		area = GetComponent<Collider2D>();
	}

	void Update()
	{
		if (!isButtonDisabled && InputHelper.IsTouchAction(area))
		{
			if (OnClick != null)
			{
				OnClick();
			}
		}
	}

	/// <summary>
	/// Pulses the button until CancelIndicate, to point the player at it.
	/// </summary>
	public void Indicate()
	{
		if (isIndicating)
		{
			return;
		}
		isIndicating = true;
		indicateBaseScale = transform.localScale;
		LeanTween.scale(gameObject, indicateBaseScale * 1.2f, 0.4f).setLoopPingPong().setEase(LeanTweenType.easeInOutSine);
	}

	public void CancelIndicate()
	{
		if (!isIndicating)
		{
			return;
		}
		isIndicating = false;
		LeanTween.cancel(gameObject);
		transform.localScale = indicateBaseScale;
	}

	private void _updateLook()
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite == null)
		{
			return;
		}
		Color color = isButtonActive ? Color.white : inactiveColor;
		color.a = isButtonDisabled ? disabledAlpha : 1f;
		sprite.color = color;
	}
}
