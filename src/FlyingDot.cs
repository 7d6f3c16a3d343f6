/*
 * Flies this object's first child along a spline to a target while it spins and pulses, then 0.7
 * seconds later asks the parent LvlIndicator to show the current table score. ShowDot separately
 * switches the dot's visible state after a delay: Win shows "On", Blue shows "Blue", and Wreath
 * shows "On" together with its first child. "Normal" is hidden first in every case.
 */
using UnityEngine;

public class FlyingDot : MonoBehaviour {

	/// <summary>
	/// Kept only so it can be passed on to LvlIndicator in _onTarget.
	/// </summary>
	private bool skipAnim;
	private TableIndicatorDot.TableState state;

	public void StartFly (Vector3 target, int index, bool skipAnim) {
		this.skipAnim = skipAnim;
		scaleUp (0.75f);
		_dotMove (target, index, 0.0f);
		_dotRotation (index, 0.0f);
	}

	public void ShowDot( TableIndicatorDot.TableState state, float delay = 0.0f) {
		this.state = state;
		Invoke ("_show", delay);
	}

	private void _show() {
		GameObject dotGO = gameObject.transform.GetChild (0).gameObject;
		dotGO.transform.FindChild ("Normal").gameObject.SetActive (false);
		if (state == TableIndicatorDot.TableState.Win) {
			dotGO.transform.FindChild ("On").gameObject.SetActive (true);
		} else if (state == TableIndicatorDot.TableState.Blue) {
			dotGO.transform.FindChild ("Blue").gameObject.SetActive (true);
		} else if (state == TableIndicatorDot.TableState.Wreath) {
			GameObject wreath = dotGO.transform.FindChild ("On").gameObject;
			wreath.SetActive (true);
			wreath.transform.GetChild (0).gameObject.SetActive (true);
		}
	}

	private void scaleUp (float delay) {
		GameObject dot = gameObject.transform.GetChild (0).gameObject;
		// The dot's scale goes from 1 to 1.5 and back in a single ping-pong, and the table sound
		// plays when it ends.
		LeanTween.value (gameObject, 1.0f, 1.5f, 0.4f).setOnUpdate ((float val) => {
			dot.transform.localScale = new Vector3 (val, val, 0.1f);
		}).setLoopPingPong (1).setDelay (delay).setOnComplete(_playSound);
	}

	private void _dotRotation ( int index, float delay ) {

		float angle = 360.0f;
		// Even indices turn -360 degrees (clockwise) and odd ones +360, so neighbouring dots spin
		// in opposite directions.
		if (index % 2 == 0) {
			angle = angle * (-1.0f);
		}
		GameObject dot = gameObject.transform.GetChild (0).gameObject;
		LeanTween.value (gameObject.transform.GetChild (0).gameObject, 0.0f, angle, 1.0f).setOnUpdate ((float val) => {
			dot.GetComponent<RectTransform>().rotation = Quaternion.Euler( 0.0f, 0.0f, val );
		}).setDelay (delay);
	}

	private void _dotMove( Vector3 target, int index, float delay ) {

		// Unit direction from the target to the dot on the XY plane only.
		Vector3 direction = gameObject.transform.GetChild (0).GetComponent<RectTransform>().position - target;
		direction.z = 0.0f;
		direction.Normalize ();

		// For moveSpline the first and last points are control points and the path runs from point
		// 1 to point 2. The controls are the direction turned by random integer angles and scaled
		// by 15 and 5.
		Vector3 startControlDir = Quaternion.Euler ( 0.0f, 0.0f, Random.Range( -35, 35 ) ) * direction;
		Vector3 endControlDir = Quaternion.Euler ( 0.0f, 0.0f, Random.Range( -90, -120 ) ) * direction;
		Vector3[] arrayPosition = new Vector3[4];
		arrayPosition [0] = startControlDir*15.0f;
		arrayPosition [1] = gameObject.transform.GetChild (0).GetComponent<RectTransform>().position;
		arrayPosition [2] = target;
		arrayPosition [3] = endControlDir*5.0f;

		LeanTween.moveSpline (gameObject.transform.GetChild (0).gameObject, arrayPosition, 1.0f).setDelay (delay);
		// This fires 0.7 seconds into the 1 second flight, so the score display starts before the
		// dot lands.
		Invoke("_onTarget", 0.7f);

	}

	private void _playSound() {
		SoundController.Instance.PlaySound (Sounds.TABLE_COMPLETED, 1.0f);
	}

	private void _onTarget() {
		// Flags readiness only when the pack has another level.
		if (SessionData.Instance.CurrentLevelPack.IsNextLevel())
			SessionData.Instance.readyForNextLevel = true;
		gameObject.transform.parent.gameObject.GetComponent<LvlIndicator> ().ShowCurrentTableScore (skipAnim);
	}

}
