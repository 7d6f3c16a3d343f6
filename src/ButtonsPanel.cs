/*
 * Slides the menu and continue buttons in from opposite sides and fades them in, then makes them
 * clickable once when enabled. On a button press it fades a background overlay over 0.9 seconds
 * and, one second later, either starts the next level or switches the scene to the level pack.
 * _action makes the first press win and ignores any later ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonsPanel : MonoBehaviour, ILoadedPrefab {

	public GameObject MenuBtn;
	public GameObject ContinueBtn;
	public Image Background;
	private bool _enabled;
	private bool _action;

	public void Init() {
		RectTransform t = gameObject.transform as RectTransform;
		// Width is fixed at 1920 and height follows the camera aspect, so 16:9 gives 1080.
		t.sizeDelta = new Vector2 (1920.0f, 1920.0f / Camera.main.aspect);

		RectTransform tMenuBtn = MenuBtn.transform as RectTransform;
		Vector3 menuPos = tMenuBtn.anchoredPosition3D;
		// The menu button moves from -300 to 300 and the continue button from 2220 to 1620, which
		// mirrors the two buttons 300 units inside each edge of the 1920 width.
		LeanTween.value (MenuBtn, -300.0f, 300.0f, 2.0f).setOnUpdate((float val)=>{
			menuPos.x = val;
			tMenuBtn.anchoredPosition3D = menuPos;
		}).setEase(LeanTweenType.easeInOutCubic);

		RectTransform tContinueBtn = ContinueBtn.transform as RectTransform;
		Vector3 continuePos = tContinueBtn.anchoredPosition3D;
		LeanTween.value (ContinueBtn, 2220.0f, 1620.0f, 2.0f).setOnUpdate((float val)=>{
			continuePos.x = val;
			tContinueBtn.anchoredPosition3D = continuePos;
		}).setEase(LeanTweenType.easeInOutCubic);
		
		_addAlpha (MenuBtn);
		_addAlpha (ContinueBtn);
	}

	private void _addAlpha( GameObject go ) {
		Image goImage= go.GetComponent<Image> ();
		// The color is captured once, so only its alpha changes during the tween.
		Color c = goImage.color;
		LeanTween.value (go, 0.0f, 1.0f, 1.5f).setOnUpdate( (float val)=>{
			c.a = val;
			goImage.color = c;
		}).setEase(LeanTweenType.easeInOutCubic).setDelay(0.5f);
	}

	public void EnableButtons() {
		if (_enabled)
			return;
		_enabled = true;
		MenuBtn.GetComponent<Button> ().interactable = true;
		ContinueBtn.GetComponent<Button> ().interactable = true;
		gameObject.GetComponent<RectTransform>().localPosition = new Vector3( 0.0f, 0.0f, 5.0f);
	}

	public void StartNextLevel() {
		if (_action) {
			return;
		}
		_action = true;
		_fadeScreen ();
		// The one second delay lets the 0.9 second fade finish first.
		Invoke ( "_nextLevel", 1.0f );
	}

	public void ExitToLevelSelector() {
		if (_action) {
			return;
		}
		_action = true;
		_fadeScreen ();
		Invoke ( "_lvlSelector", 1.0f );
	}

	void _fadeScreen() {
		Background.gameObject.SetActive (true);


		LeanTween.value (gameObject , 0.0f, 1.0f, 0.9f).setOnUpdate ( (float val)=>{
			Color c = Background.color;
			c.a = val;
			Background.color = c;
		});
		
	}

	private void _nextLevel(){
		GameKeeper.Instance.StartNextLevel ();
	}
	
	private void _lvlSelector() {
		SessionData.Instance.LoadScene = "LevelPack";
	}
}
