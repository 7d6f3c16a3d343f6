/*
 * Builds an animated bonus summary from the nonzero event scores in GameKeeper, revealing one
 * localized line per second. Init turns the scores into lines and fills fireTime with (real time,
 * method name) entries, and Update runs the front entry by name once its time has passed. Each
 * revealed line is a copy of the Dot template placed one elementDistance below the previous one,
 * and DecorDown slides down to follow it. A skip event runs every pending entry at once and
 * replaces the per-line DecorDown slides with one combined move. On the last level of the pack a
 * final entry shrinks the panel and opens the pack stars screen; Init must run before any of this.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BonusPanelAlt : MonoBehaviour, ILoadedPrefab {


	public GameObject bonusPanel;
	private GameObject decorUp;
	private GameObject decorDown;
	private GameObject dot;

	/// <summary>
	/// Lines not yet shown; _createTextObject always takes the front one and removes it.
	/// </summary>
	private List<string> textToShow = new List<string> ();
	/// <summary>
	/// Y of the next line, starting at 0 and dropping by elementDistance for each line created.
	/// </summary>
	private float posY;
	/// <summary>
	/// 1 normally and 0 after a skip; _showScore only adds the glow and the per-line DecorDown
	/// slide while it is above zero.
	/// </summary>
	private float speedUpValue =1.0f;

	private float elementDistance = 55.0f;
	/// <summary>
	/// Y that the latest DecorDown slide ends at, so a skip can add any distance a cancelled slide
	/// had left to cover.
	/// </summary>
	private float targetDecorDown;

	/// <summary>
	/// Entries are added in ascending time order, so Update only ever needs to check the front
	/// entry.
	/// </summary>
	List<KeyValuePair<float, string>> fireTime = new List<KeyValuePair<float, string> >();

	void OnEnable() {
		SessionData.Instance.skipAnim += _OnEventFired;
	}

	void OnDisable() {
		SessionData.Instance.skipAnim -= _OnEventFired;
	}

	void _OnEventFired(object sender, System.EventArgs e){
		_speedUpAnim ();
	}

	/// <summary>
	/// Any key not listed here gets Language.MISSING_STRING.
	/// </summary>
	private string _getBonusString( string eventScore ) {
		switch (eventScore) {
		case "Pair":
			return Language.GetString ("bonus_pair");
		case "PerfectMatch":
			return Language.GetString ("bonus_perfect_match");
		case "PowerupCard":
			return Language.GetString ("bonus_powerup_card");
		case "SpeedBonus":
			return Language.GetString( "bonus_speed");
		case "SequenceBonus":
			return Language.GetString( "bonus_summary_sequence");
		case "FullSequence":
			return Language.GetString( "bonus_full_sequence");
		case "DeckClear":
			return Language.GetString( "bonus_deck_clear");
		case "TableClear":
			return Language.GetString( "bonus_table_clear");
		}
		return Language.MISSING_STRING;
	}

	public void Init() {
		decorUp = bonusPanel.transform.FindChild ( "DecorUp" ).gameObject;
		decorDown = bonusPanel.transform.FindChild ( "DecorDown" ).gameObject;
		dot = bonusPanel.transform.FindChild ( "Dot" ).gameObject;
		_showDecors ();

		// Pair goes to the end and every other bonus is inserted at the front, so the other
		// bonuses appear in reverse enumeration order before Pair; enumeration A, Pair, B gives B,
		// A, Pair.
		foreach( KeyValuePair<string, int> score in GameKeeper.Instance.Score.EventScores ){
			if (score.Value != 0) {
				if (score.Key == "Pair") {
					textToShow.Add (_getBonusString (score.Key) + " : " + score.Value);
				} else {
					textToShow.Insert (0, _getBonusString (score.Key) + " : " + score.Value); 
				}
			}
		}
		
		// Ensures at least one line, so the panel never shows an empty list.
		if (textToShow.Count == 0) {
			textToShow.Add( Language.GetString( "no_bonus" ));
		}

		// Line i is due i seconds from now, so three lines fire at 0, 1 and 2 seconds.
		for (int i = 0; i < textToShow.Count; i++) {
			fireTime.Add(new KeyValuePair<float, string>( Time.realtimeSinceStartup + i*1.0f, "_createTextObject" ) );
		}
		// Only when the current level equals the level count, the panel hides at count+4 seconds;
		// three lines give 7 seconds.
		if( SessionData.Instance.CurrentLevelPack.CurrentLevel == SessionData.Instance.CurrentLevelPack.LevelsCount ) {
			fireTime.Add(new KeyValuePair<float, string>( Time.realtimeSinceStartup + (textToShow.Count + 4)*1.0f, "_hidePanel" ) );
		}
		
		// The template stays hidden; each copy is activated in _createTextObject.
		dot.SetActive (false);
	}
	
	void Update() {
		// At most one entry fires per frame.
		if (fireTime.Count > 0 && Time.realtimeSinceStartup >= fireTime [0].Key) {
			Invoke( fireTime[0].Value, 0 );
			fireTime.RemoveAt(0);
		}
	}

	private void _speedUpAnim() {
		List<string> callList = new List<string> ();

		float realTime = Time.realtimeSinceStartup;

		// Set before the invoked _createTextObject calls run, so the lines they create skip their
		// own DecorDown slides.
		speedUpValue = 0.0f;
		int objAdd = 0;
		for (int i = 0; i < fireTime.Count; i++) {
			callList.Add( fireTime[i].Value );
		}
		// Cleared before re-invoking so Update cannot fire the same entries again.
		fireTime.Clear ();
		for (int i = 0; i < callList.Count; i++) {
			// The hide keeps a 3 second delay so the flushed lines stay visible first; every other
			// entry counts toward the combined slide.
			if( callList[i] == "_hidePanel" )
				Invoke( callList[i], 3.0f );
			else {
				Invoke( callList[i], 0.0f );
				objAdd++;
			}
		}

		RectTransform t = decorDown.GetComponent<RectTransform>();
		Vector3 decorDownPos = t.anchoredPosition3D;
		// leftover is how far DecorDown still is above the target of a step tween that may have been
		// cancelled, so that distance is added to the final move.
		float leftover = decorDownPos.y-targetDecorDown;
		// The end of this move is the new target, so a later skip finishes it rather than undoing it.
		targetDecorDown = decorDownPos.y - elementDistance*objAdd-leftover;
		// Stops both the slide and any alpha tween still running on DecorDown.
		LeanTween.cancel (decorDown);
		// Moves DecorDown down one element distance for each flushed line plus the leftover,
		// e.g. two lines and leftover 10 give 55*2+10 = 120.
		LeanTween.value (decorDown, decorDownPos.y, decorDownPos.y - elementDistance*objAdd-leftover, 0.5f).setOnUpdate( (float val)=>{
				decorDownPos.y = val;
				t.anchoredPosition3D = decorDownPos;
		}).setEase(LeanTweenType.easeInExpo);
		
		// The alpha returns to 1 because the cancel above may have cut off the fade-in started by
		// _showDecors.
		Image decorDownImage = decorDown.GetComponent<Image> ();
		LeanTween.value (decorDown, decorDownImage.color.a, 1.0f, 0.15f).setOnUpdate( (float val)=>{
				Color c = decorDownImage.color;
				c.a = val;
				decorDownImage.color = c;
		}).setEase(LeanTweenType.easeInExpo);

	}

	private void _readyForNextLevel() {
	}

	private Text _createTextObject() {
		GameObject dotTemp = Instantiate (dot);
		dotTemp.SetActive (true);
		dotTemp.transform.SetParent (bonusPanel.transform);
		dotTemp.transform.FindChild ("Text").GetComponent<Text> ().text = textToShow [0];
		textToShow.RemoveAt (0);
		_textEffect (dotTemp);
		return dotTemp.GetComponent<Text> ();
	}

	private void _textEffect(GameObject temp) {
		// X is fixed at -280, and the lines sit at y = 0, -55, -110 and so on.
		temp.GetComponent<RectTransform>().anchoredPosition3D = new Vector3( -280.0f, posY, 0);
		temp.transform.localScale = new Vector3 ( 1.0f, 1.0f, 1.0f);
		posY -= elementDistance;
		_showScore (temp);
	}

	private void _changeTextPanelSize( GameObject text ) {
		// Width is the text's preferred width plus 100 padding, and height is fixed at 70.
		text.GetComponent<RectTransform>().sizeDelta = new Vector2(text.GetComponent<Text>().preferredWidth + 100.0f, 70.0f);
	}

	/// <summary>
	/// Fades both decor images from transparent to opaque over 0.75 seconds.
	/// </summary>
	private void _showDecors() {
		Image decorUpImage = decorUp.GetComponent<Image> ();
		Image decorDownImage = decorDown.GetComponent<Image> ();
		LeanTween.value (decorUp, 0.0f, 1.0f, 0.75f).setOnUpdate( (float val)=>{
			Color c = decorUpImage.color;
			c.a = val;
			decorUpImage.color = c;
		}).setEase(LeanTweenType.easeInExpo);
		LeanTween.value (decorDown, 0.0f, 1.0f, 0.75f).setOnUpdate( (float val)=>{
				Color c = decorDownImage.color;
				c.a = val;
				decorDownImage.color = c;
		}).setEase(LeanTweenType.easeInExpo);
	}

	private void _showScore( GameObject obj) {
		float showTime = 1.0f * speedUpValue;
		Vector3 scale = new Vector3( 2.0f, 2.0f, 0.5f);
		// Scale bounces from 2 down to 1 on x and y, while z stays at 0.5.
		LeanTween.value (obj, 2.0f, 1.0f, 1.0f).setOnUpdate( (float val)=>{				
				scale.x = val;
				scale.y = val;
				obj.transform.localScale = scale;
		}).setEase(LeanTweenType.easeOutBounce);
		Image dotImage = obj.GetComponent<Image> ();
		GameObject glow = obj.transform.GetChild(0).gameObject;
		Image glowImage = glow.GetComponent<Image> ();
		Text textObj = obj.transform.FindChild ("Text").GetComponent<Text> ();
		
		LeanTween.value (obj, 0.0f, 1.0f, 0.25f).setOnUpdate( (float val)=>{				
				Color c = textObj.color;
				c.a = val;
				textObj.color = c;
		}).setEase(LeanTweenType.easeInExpo);
		
		// This tween is registered on the template dot but changes the copy's image; the line
		// sound plays when it completes.
		LeanTween.value (dot, 0.0f, 1.0f, 0.25f).setOnUpdate( (float val)=>{				
				Color c = dotImage.color;
				c.a = val;
				dotImage.color = c;
		}).setEase(LeanTweenType.easeInExpo).setOnComplete(_playSound);
		
		if (speedUpValue > 0.0f) {
				LeanTween.value (glow, 0.0f, 1.0f, 0.75f).setOnUpdate ((float val) => {
						
						Color c = glowImage.color;
						c.a = val;
						glowImage.color = c;
				}).setEase (LeanTweenType.easeInExpo).setLoopPingPong (1).setDelay (0.0f);
						
				RectTransform t = decorDown.GetComponent<RectTransform> ();
				Vector3 decorDownPos = t.anchoredPosition3D;
				// Records the end of this slide so a later skip can add what is left of it.
				targetDecorDown = decorDownPos.y-elementDistance;
				LeanTween.value (decorDown, decorDownPos.y, decorDownPos.y - elementDistance, 0.35f).setOnUpdate ((float val) => {
						decorDownPos.y = val;
						t.anchoredPosition3D = decorDownPos;
				}).setEase( LeanTweenType.easeOutExpo );
				
		} 
				
	}

	private void _playSound() {
		SoundController.Instance.PlaySound (Sounds.CONGRATULATIONS_LINE, 1.0f);
	}

	/// <summary>
	/// Scales the panel from 1 to 0 over 0.25 seconds, then spawns the star screen.
	/// </summary>
	private void _hidePanel() {
		Vector3 scale = new Vector3( 1.0f, 1.0f, 1.0f);
		LeanTween.value (gameObject, 1.0f, 0.0f, 0.25f).setOnUpdate( (float val)=>{				
			scale.x = val;
			scale.y = val;
			bonusPanel.transform.localScale = scale;								
		}).setEase(LeanTweenType.easeInExpo).setOnComplete( _showStarPack );
	}

	private void _showStarPack() {
		GameObject cPanel = Instantiate( Resources.Load<GameObject>("CongratulationScreen2/PackStars2") );
		// The star screen is placed under this object's parent, next to the panel.
		cPanel.transform.SetParent( gameObject.transform.parent.transform );
	}
}
