/*
 * Drives a UI button's feedback: fades the highlight image in or out on pointer enter and exit,
 * and swaps the icon sprite between its on and off states.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAnim : MonoBehaviour {
	public Image highlight;
	public Image glow;
	public Image icon;
	public Sprite toggleOn;
	public Sprite toggleOff;
	
	public void PushButton()
	{	
		UIHelper.PushAnim(1f, this.gameObject);
	}

	public void OnMouseEnter()
	{
		// Starts from the current alpha, so an interrupted fade continues without a jump.
		LeanTween.value(this.gameObject, highlight.color.a, 1f, 0.1f).setOnUpdate( (float val) => 
		{
			Color c = highlight.color;
			c.a = val;
			highlight.color = c;
		} );
	}

	public void OnMouseExit()
	{
		LeanTween.value(this.gameObject, highlight.color.a, 0f, 0.1f).setOnUpdate( (float val) => 
		{
			Color c = highlight.color;
			c.a = val;
			highlight.color = c;
		} );
	}

	public void ToggleButton(bool active)
	{
		if(active)
			icon.sprite = toggleOn;
		else icon.sprite = toggleOff;
	}
}
