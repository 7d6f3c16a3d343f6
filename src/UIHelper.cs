/*
 * Plays a press animation: sets the object to a uniform scale, tweens it to 90% width and height
 * and back with ping-pong repeats, then restores the set scale.
 */
using UnityEngine;

/// <summary>
/// Helper class for UI.
/// </summary>
public static class UIHelper
{
	/// <summary>
	/// z stays at 1, so depth is not scaled.
	/// </summary>
	static Vector3 pushedScale = new Vector3(0.9f, 0.9f, 1f);

	public static void PushAnim(float scale, GameObject buttonBase)
	{
		Vector3 buttonScale = new Vector3(scale, scale, scale);
	
		Transform buttonTransform = buttonBase.transform;

		buttonTransform.localScale = buttonScale;

		Vector3 pushed = Vector3.Scale(buttonScale, pushedScale);

		LeanTween.scale(buttonBase, pushed, 0.2f)
			.setLoopPingPong().setRepeat(2).setEase(LeanTweenType.easeInOutBack).setOnComplete(() => 
			{ buttonTransform.localScale = buttonScale; }
			);
	}
}
