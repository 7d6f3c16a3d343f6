using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The level selector's pager, on the parent of LevelPackController's HorizontalLayoutPanel. Each
/// child of the panel is one screen (a chapter's packs or a blocker), laid side by side
/// ScreenWidth apart; the panel slides to show one screen and snaps to it after a drag.
/// Fields: Panel (the HorizontalLayoutPanel), Controller, PreviousArrow and NextArrow (their
/// Buttons call PreviousScreen and NextScreen), PageBar (the scroll bar that marks the page),
/// ScreenWidth (in the panel's units).
/// </summary>
public class DragSnapper : MonoBehaviour
{
	public RectTransform Panel;
	public LevelPackController Controller;
	public LevelSelectorArrow PreviousArrow;
	public LevelSelectorArrow NextArrow;
	public Scrollbar PageBar;
	public float ScreenWidth = 1920f;

	/// <summary>
	/// A drag longer than this share of the screen's width turns the page.
	/// </summary>
	private const float dragToTurn = 0.1f;
	private const float slideTime = 0.5f;

	private int screensCount;
	private int currentScreen;
	private bool dragging;
	private float dragStartX;
	private float panelStartX;

	/// <summary>
	/// Called once the screens are built: lays them out and shows the screen of the last unlocked
	/// pack at once.
	/// </summary>
	public void StartSnapper()
	{
		_layOutScreens();
		_showScreen(Controller.GetPackPosition(Controller.LastUnlocked), false);
		Controller.ChangeChapterNameInstant(currentScreen);
	}

	public void SetScreen(int screen)
	{
		_showScreen(screen, true);
	}

	public void NextScreen()
	{
		SetScreen(currentScreen + 1);
	}

	public void PreviousScreen()
	{
		SetScreen(currentScreen - 1);
	}

	/// <summary>
	/// After screens were removed: counts them again in the next frame, when destroyed screens are
	/// gone. lastScreen keeps the view on the screen shown last; otherwise it goes to the screen of
	/// the last unlocked pack.
	/// </summary>
	public void RefreshView(bool lastScreen)
	{
		Transform shown = currentScreen < Panel.childCount ? Panel.GetChild(currentScreen) : null;
		StartCoroutine(_refreshView(lastScreen, shown));
	}

	private IEnumerator _refreshView(bool lastScreen, Transform shown)
	{
		yield return null;
		_layOutScreens();
		int screen = Controller.GetPackPosition(Controller.LastUnlocked);
		if (lastScreen && shown != null)
		{
			screen = shown.GetSiblingIndex();
		}
		_showScreen(screen, false);
		Controller.ChangeChapterNameInstant(currentScreen);
	}

	void Update()
	{
		// The catcher covers the selector while it animates on its own.
		if (screensCount == 0 || (Controller.catcher != null && Controller.catcher.activeSelf))
		{
			dragging = false;
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			dragging = true;
			dragStartX = Input.mousePosition.x;
			panelStartX = Panel.anchoredPosition.x;
			LeanTween.cancel(Panel.gameObject);
		}
		else if (dragging && Input.GetMouseButton(0))
		{
			Vector2 pos = Panel.anchoredPosition;
			pos.x = panelStartX + _toPanelUnits(Input.mousePosition.x - dragStartX);
			Panel.anchoredPosition = pos;
		}
		else if (dragging)
		{
			dragging = false;
			float drag = Input.mousePosition.x - dragStartX;
			if (drag < -Screen.width * dragToTurn && currentScreen < screensCount - 1)
			{
				NextScreen();
			}
			else if (drag > Screen.width * dragToTurn && currentScreen > 0)
			{
				PreviousScreen();
			}
			else
			{
				_slideTo(currentScreen);
			}
		}
	}

	private float _toPanelUnits(float screenPixels)
	{
		return screenPixels * ScreenWidth / Screen.width;
	}

	private void _layOutScreens()
	{
		screensCount = Panel.childCount;
		for (int i = 0; i < screensCount; i++)
		{
			RectTransform screen = Panel.GetChild(i) as RectTransform;
			Vector3 pos = screen.anchoredPosition3D;
			pos.x = i * ScreenWidth;
			screen.anchoredPosition3D = pos;
		}
	}

	private void _showScreen(int screen, bool animate)
	{
		if (screensCount == 0)
		{
			return;
		}
		screen = Mathf.Clamp(screen, 0, screensCount - 1);
		if (animate && screen != currentScreen)
		{
			SoundController.Instance.PlaySound(Sounds.LVL_SELECTOR_PAGE_CHANGE);
			Controller.ChangeChapterName(screen);
		}
		currentScreen = screen;

		if (animate)
		{
			_slideTo(screen);
		}
		else
		{
			LeanTween.cancel(Panel.gameObject);
			Vector2 pos = Panel.anchoredPosition;
			pos.x = -screen * ScreenWidth;
			Panel.anchoredPosition = pos;
		}

		if (screen > 0)
		{
			PreviousArrow.Show();
		}
		else
		{
			PreviousArrow.Hide();
		}
		if (screen < screensCount - 1)
		{
			NextArrow.Show();
		}
		else
		{
			NextArrow.Hide();
		}
		PageBar.value = screensCount > 1 ? (float)screen / (screensCount - 1) : 0f;
	}

	private void _slideTo(int screen)
	{
		LeanTween.cancel(Panel.gameObject);
		Vector2 pos = Panel.anchoredPosition;
		LeanTween.value(Panel.gameObject, pos.x, -screen * ScreenWidth, slideTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) =>
		{
			pos.x = val;
			Panel.anchoredPosition = pos;
		});
	}
}
