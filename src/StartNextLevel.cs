using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The blinking "tap to continue" text of the end-of-table screen: child 0 of the "TapText"
/// prefab, with a Text. A tap anywhere while the screen still animates skips the animations
/// (once per phase); a tap once the next table is ready starts it.
/// </summary>
public class StartNextLevel : MonoBehaviour
{
	/// <summary>
	/// Set once this phase's animations have been skipped; StarsPack2 clears it when the stars
	/// phase begins.
	/// </summary>
	public bool skipAnim;

	private Text label;
	private bool blinking;
	private bool started;

	void Awake()
	{
		label = GetComponent<Text>();
	}

	void OnEnable()
	{
		// Also keeps a handler on skipAnim, which FireSkipAnimEvent needs.
		SessionData.Instance.skipAnim += _OnEventFired;
		RestartBlink();
	}

	void OnDisable()
	{
		SessionData.Instance.skipAnim -= _OnEventFired;
	}

	void _OnEventFired(object sender, System.EventArgs e)
	{
		skipAnim = true;
		// The text waits, hidden, until the next table is ready.
		_stopBlink(0f);
	}

	/// <summary>
	/// Blinks the text again, as a new phase of the screen begins.
	/// </summary>
	public void RestartBlink()
	{
		_stopBlink(1f);
		blinking = true;
		LeanTween.value(gameObject, 1f, 0.2f, 0.6f).setLoopPingPong().setEase(LeanTweenType.easeInOutSine).setOnUpdate((float val) =>
		{
			_setAlpha(val);
		});
	}

	void Update()
	{
		if (!blinking && !started && SessionData.Instance.readyForNextLevel)
		{
			RestartBlink();
		}

		if (SessionData.Instance.readyForNextLevel)
		{
			// The screen's buttons take clicks once the next table is ready.
			ButtonsPanel buttons = FindObjectOfType<ButtonsPanel>();
			if (buttons != null)
			{
				buttons.EnableButtons();
			}
		}

		if (!_tapped() || started)
		{
			return;
		}

		if (SessionData.Instance.readyForNextLevel)
		{
			started = true;
			_stopBlink(0f);
			GameKeeper.Instance.StartNextLevel();
		}
		else if (!skipAnim)
		{
			SessionData.Instance.FireSkipAnimEvent();
		}
	}

	private bool _tapped()
	{
		return Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
	}

	private void _stopBlink(float alpha)
	{
		blinking = false;
		LeanTween.cancel(gameObject);
		_setAlpha(alpha);
	}

	private void _setAlpha(float alpha)
	{
		Color c = label.color;
		c.a = alpha;
		label.color = c;
	}
}
