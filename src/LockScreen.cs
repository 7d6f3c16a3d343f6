using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LockScreen : MonoBehaviour
{
	public const string STARS_LOCK = "star";
	public const string TROPHY_LOCK = "trophy";
	public Image imageToShow;
	public Image bar;
	public Text textToShow;
	public Text counter;
	public Sprite star;
	public Sprite trophy;

	/// <summary>
	/// Lock types on screens, if one is not fullfilled player cant play next chapter. Dictionary
	/// Amount of wich element belongs to this chapter. Amounts are taken from server JSOn file. 
	/// </summary>
	static Dictionary<string, int> lockAmounts;

	public void SetType (string type, int neededAmount)
	{
		switch (type) {
		case STARS_LOCK:
			// Only the stars type sets any visuals; other types leave the prefab as it is.
			int collectedStars = SessionData.Instance.GetCollectedStars();
			counter.text = collectedStars + "/" + neededAmount;
			// Progress fraction. Example: 15 of 30 stars fills half the bar.
			bar.fillAmount = (float)collectedStars / neededAmount;
			textToShow.text = string.Format(Language.GetString("gui_lock_screen"), neededAmount, Language.GetString("gui_lock_screen_stars_text"));
			imageToShow.sprite = star;
			break;
			
		default:
			break;
		}
	}

	public void Hide(float delay)
	{
		Vector3 scale = new Vector3 (1f, 1f, 1f);
		// Shrinks to zero and then saves the game state after the blocker removal.
		LeanTween.value (gameObject, 1f, 0f, 1f).setOnUpdate ((float val) => {
			scale.x = val;
			scale.y = val;
			gameObject.transform.localScale = scale;
		}).setEase(LeanTweenType.easeInBack).setOnComplete(SessionData.Instance.SaveGameState).setDelay(delay);
	}
}
