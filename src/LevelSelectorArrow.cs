using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Arrow that responsible for presenting arrow for unlocking new pack if star count was reached (reopen scene after getting more stars, arrow will appear).
/// </summary>
public class LevelSelectorArrow : MonoBehaviour
{
	private Vector3 startPos;
	private RectTransform rect;
	private Image image;

	void Awake ()
	{
		rect = gameObject.transform as RectTransform;
		startPos = rect.anchoredPosition3D;
		image = gameObject.GetComponent<Image> ();
	}

	/// <summary>
	/// Show this instance.
	/// </summary>
	public void Show ()
	{
		gameObject.SetActive (true);
		// Only fades in when not fully visible, so repeated Show calls do not start another bob
		// tween.
		if (image.color.a < 1f) {
			gameObject.GetComponent<Button>().enabled = true;
			// Stops a running hide fade and the last bob, so neither fights the new ones.
			LeanTween.cancel (gameObject);
			_setAlpha(0f, 1f, 0.25f);
			_indicate ();
		}
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		if (gameObject.activeSelf) {
			if (image.color.a > 0f) {
				gameObject.GetComponent<Button> ().enabled = false;
				// The object is deactivated only after the fade, so the fade is visible.
				_setAlpha (1f, 0f, 0.25f, () => _disable());
			}
		}
	}
	
	void _setAlpha(float from, float to, float time, System.Action onComplete = null)
	{
		Color c = image.color;
		LeanTween.value (gameObject, from, to, time).setOnUpdate((float val) => {
			c.a = val;
			image.color = c;
		}).setOnComplete(onComplete);
	}

	private void _disable ()
	{
		gameObject.SetActive (false);
	}

	private void _indicate ()
	{
		Vector3 pos = startPos;
		// Bobs 20 units right and back forever, starting from the position read in Awake.
		LeanTween.value (gameObject, startPos.x, startPos.x + 20f, 0.5f).setOnUpdate ((float val) => {
			pos.x = val;
			rect.anchoredPosition3D = pos;
		}).setLoopPingPong ();
	}
}
