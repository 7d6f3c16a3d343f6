/*
 * Runs the star reward sequence of the congratulation screen. Start marks stars already gained,
 * finds sibling objects by their clone names, then schedules star gain 1.5 seconds later. That
 * step shrinks the score bar's first child and flies one new star to each of this object's leading
 * child slots. It then sets the session's readyForNextLevel flag. A skip event that arrives while
 * the scheduled call is still pending runs it at once without the shrink animation.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class StarsPack2 : MonoBehaviour {

	LvlIndicator lvlIndicator;
	TotalScoreBar scoreBar;
	GameObject starPrefab;

	/// <summary>
	/// Paired with OnDisable so a disabled pack stops reacting to skip requests.
	/// </summary>
	void OnEnable() {
		SessionData.Instance.skipAnim += _OnEventFired;
	}

	void OnDisable() {
		SessionData.Instance.skipAnim -= _OnEventFired;
	}
//->>->>->>->>> Events cicle ->>->>->>->>->>->>->>->>->>

	void _OnEventFired (System.Object sender, System.EventArgs e) {
		// The pending Invoke is scheduled in Start only after scoreBar is assigned, so scoreBar is
		// set here; once stars have started flying, skipping does nothing.
		if (IsInvoking("_getStars")) {
			CancelInvoke ("_getStars");
			_getStars (true);
			LeanTween.cancel (scoreBar.gameObject);
			LeanTween.cancel (scoreBar.transform.GetChild(0).gameObject);
			// Sets the scale the cancelled shrink tween would have reached.
			scoreBar.transform.GetChild(0).gameObject.transform.localScale = new Vector3(0,0,1);
		}
	}






//===========================================================

	// Use this for initialization
	void Start() {
		StartNextLevel next = gameObject.transform.parent.gameObject.transform.FindChild ("TapText(Clone)").GetChild (0).GetComponent<StartNextLevel>();
		next.skipAnim = false;
		next.RestartBlink ();
		_checkActivatedStars ();
		lvlIndicator = transform.parent.gameObject.transform.FindChild("LevelsIndicator2(Clone)").gameObject.GetComponent<LvlIndicator> ();
		scoreBar = transform.parent.gameObject.transform.FindChild ("TotalScoreBar2(Clone)").gameObject.GetComponent<TotalScoreBar> ();
		Invoke ("_getStars", 1.5f);
		lvlIndicator.HideTableSummaryText();
	}

	private void _checkActivatedStars ()
	{
		// Child i is star slot i, so StarsLoaded must not exceed this object's child count.
		for (int i = 0; i < SessionData.Instance.CurrentLevelPack.StarsLoaded; i++) {
			gameObject.transform.GetChild (i).FindChild ("Gained").gameObject.SetActive (true);
		}
	}


//ANIM ->->->->->->->->->->->->->-->->-->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->->
//->-->->-->->-->->-->>->>->>->->>->->->>->->->>-->->->->-->->->->->->->

	void _getStars() {_getStars (false);}
	void _getStars(bool skipAnim = false) {
		// Each returned position is a start point for one new star, and star i flies to child slot
		// i.
		List<Vector3> starsPositions = SessionData.Instance.CurrentLevelPack.GetStarsForLevels (scoreBar.GetStarsPos ());
		scoreBar.gameObject.GetComponent<Animator> ().enabled = false;
		
		if (!skipAnim) {
			Vector3 scale = new Vector3 (1.0f, 1.0f, 1.0f);
			LeanTween.value (scoreBar.gameObject, scoreBar.transform.GetChild(0).localScale.x, 0, 1).setOnUpdate (
				(float val) => {	
					scale.x = val;
					scale.y = val;
					scoreBar.transform.GetChild(0).transform.localScale = scale;
				}).setEase(LeanTweenType.easeInOutCubic);
		}

		// The placement sound is still scheduled 1.75 seconds out when skipping.
		if (starsPositions.Count > 0) {
			SoundController.Instance.PlaySound (Sounds.STAR_START_FLY, 1.0f);
			Invoke ("_playStarOnPlaceSound", 1.75f);
			if (skipAnim) { _readyForNextLevel(); }
			else {Invoke ("_readyForNextLevel", 1.5f);} 
		} else {
            // With no new stars, the text changes and readiness is set at once.
            _changeText ();
            _readyForNextLevel ();}
		for (int i = 0; i < starsPositions.Count; i++) {
			_loadStar (starsPositions [i]).GetComponent<FlyingStar> ().StartFly(transform.GetChild(i).GetComponent<RectTransform>().position, i, skipAnim);
		}
	}

	void _changeText() {
		
		GameObject screenText = transform.parent.gameObject.transform.FindChild("Congratulations(Clone)").gameObject;
		screenText.GetComponent<CongratulationsText> ().ChangeText ();
		
	}	

	void _readyForNextLevel() {SessionData.Instance.readyForNextLevel = true;}
	void _playStarOnPlaceSound() {SoundController.Instance.PlaySound (Sounds.STAR_ON_PLACE, 1.0f);}

	private void _showSummaryText ()
	{
		lvlIndicator.ShowStarsSummaryText ();
	}

	private GameObject _loadStar (Vector3 pos)
	{
		// The star spawns at its start position and its first child begins at zero scale.
		GameObject go = Instantiate (Resources.Load<GameObject> ("CongratulationScreen/FullStar"), pos, new Quaternion ());
		go.GetComponent<Canvas>().worldCamera = Camera.main;
		go.transform.GetChild (0).transform.localScale = new Vector3 (0, 0, 1);
		go.transform.GetChild (0).gameObject.transform.position = pos;

		Vector3 scale = new Vector3 (0, 0, 1);
		// Grows the star from 0 to 0.312 over half a second with a bounce.
		LeanTween.value (go.transform.GetChild(0).gameObject, 0, 0.312f, 0.5f).setOnUpdate (
			(float val) => {	
				scale.x = val;
				scale.y = val;
				go.transform.GetChild(0).transform.localScale = scale;
			}).setEase(LeanTweenType.easeOutBounce);

		return go;
	}
}
