/*
 * Grants a daily coin bonus two seconds after the scene starts, but only when the player has been
 * restored. It compares the last-session date stored in DataStore with today, extends or restarts
 * the consecutive-day count and shows an animated popup with the amount. Coins reach the inventory
 * only when the reward button is clicked, which then hides the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WyrmTale;
using System;

public class DailyBonusScript : MonoBehaviour
{
	public Text RewardLabel;
	public GameObject PopupDialog;
	public GameObject PopupCatcher;
	public CanvasGroup BackgroundCanvas;
	public Image Darken;

	private int awardedCoins;
	private int consecutiveDay;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(2f);
		if (!Player.IsPlayerRestored) yield break;
		int days = 0;
		var savedDays = DataStore.Get.Int("consecutive_days");
		if (savedDays != null) days = (int)savedDays;
		// With no saved date, the last session counts as a year ago, so a first run restarts the
		// streak at 1.
		DateTime lastSession = DateTime.Now - new TimeSpan(365,0,0,0,0);
		var savedLastSession = DataStore.Get.Date("last_session");
		if (savedLastSession != null) lastSession = (DateTime)savedLastSession;
		awardedCoins = 200;
		
		// Nothing happens on a second visit the same day. If yesterday was the last session with 6
		// saved days, days becomes 7, which pays 800 and resets the streak to 1. A gap of several
		// days gives days = 1 and 200 coins.
		if (DateTime.Today.Date != lastSession.Date)
		{
			if (lastSession.Date == DateTime.Today.Date.AddDays(-1)) ++days;
			else days = 1;
			
			if (days == 7)
			{
				awardedCoins = 800;
				days = 1;
			}
			else awardedCoins = 200;
			
			// The date and streak are stored before the reward is claimed.
			DataStore.Get.SetDate("last_session", DateTime.Now);
			DataStore.Get.SetInt("consecutive_days", days);
			consecutiveDay = days;
			
			ShowDailyBonusPopup();
		}
	}
	
	void Update()
	{
		
	}
	
	public void ShowDailyBonusPopup()
	{
		SoundController.Instance.PlaySound(Sounds.TAROT_CARD_ZOOM, 1);
		RewardLabel.text = "+"+ awardedCoins;

		PopupCatcher.SetActive(true);
		PopupDialog.SetActive(true);
		// Clicks stop reaching the background canvas until the hide tween completes.
		BackgroundCanvas.blocksRaycasts = false;
		var position = PopupDialog.transform.localPosition;
		position.y = -5;
		PopupDialog.transform.localPosition = position;
		LeanTween.moveLocalY(PopupDialog, 0, 0.9f).setEase(LeanTweenType.easeOutQuint);
		LeanTween.scale(PopupDialog, new Vector3(1.0f, 1.0f, 1.0f), 0.8f).setEase(LeanTweenType.easeOutSine);
		Darken.gameObject.SetActive(true);
		LeanTween.alpha(Darken.rectTransform, 0.8f, 0.5f);
	}
	
	public void HideDailyBonusPopup()
	{
		LeanTween.moveLocalY(PopupDialog, -10, 0.9f).setEase(LeanTweenType.easeOutQuint).setOnComplete(() => {
			PopupCatcher.SetActive(false);
			PopupDialog.SetActive(false);
			BackgroundCanvas.blocksRaycasts = true;
		});
		LeanTween.scale(PopupDialog, new Vector3(0.8f, 0.8f, 1.0f), 0.8f).setEase(LeanTweenType.easeOutSine);
		LeanTween.alpha(Darken.rectTransform, 0f, 0.5f).setOnComplete(() => {
			Darken.gameObject.SetActive(false);
		});
	}
	
	public void OnGetRewardButtonClicked()
	{
		Inventory.Instance.SuppressCallbacks = true;
		Inventory.Instance.AddItem(Item.COINS, awardedCoins);
		Inventory.Instance.SuppressCallbacks = false;
		EffectsController.TryShowCoins(awardedCoins, transform.position);
		Ixrarex.Instance.OnStoreTransaction("daily_bonus_"+consecutiveDay, string.Empty);
		// Cleared after the transaction is reported with the day number.
		consecutiveDay = 0;
		
		HideDailyBonusPopup();
	}
}
