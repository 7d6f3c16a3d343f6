using UnityEngine;

public static class InputHelper
{
	//Store the last Collider2D touched in this frame.
	static private Collider2D 	lastTouchElement;
	/// <summary>
	/// Separate from lastTouchElement, because touches seen through a given camera are tracked
	/// independently of the main camera.
	/// </summary>
	static private Collider2D 	lastTouchElementCam;
	
	#region TRUE/FALSE CHECKERS

	/// <summary>
	/// Uses Input.mousePosition, which Unity maps to the first touch on devices; true only while
	/// some touch is active.
	/// </summary>
	static public bool IsTouchOver(Collider2D collider)
	{
        Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
		
		if(collider == Physics2D.OverlapPoint(touchPos) && Input.touchCount > 0)
        {
            return true;
        }
		
		return false;
	}

	//Makes sure the current plane touched is in the array and that is the first plane detected
	static public bool IsTouched(Vector3 pos, Collider2D collider2D)
	{
		// A tap counts only if the collider pressed at touch start is the same one under the
		// finger now, so a slide from one element to another does not trigger either.
		if (lastTouchElement != null && collider2D == ColliderTouched(pos) && lastTouchElement == collider2D)
		{
			return true;
		}
		return false;
	}

	//Makes sure the current plane touched is in the array and that is the first plane detected for the second camera
	static public bool IsTouched(Vector3 pos, Collider2D collider2D, Camera camera)
	{
		Vector3 wp = camera.ScreenToWorldPoint(pos);
		Vector3 vp = camera.WorldToViewportPoint(wp);

		// Points outside this camera's viewport are rejected, so a collider reachable through
		// another camera is not hit by mistake.
		if (vp.x > 0 && vp.x < 1 && vp.y > 0 && vp.y < 1)
		{
			Vector2 touchPos = new Vector2 (wp.x, wp.y);
			if (lastTouchElementCam != null && collider2D == Physics2D.OverlapPoint (touchPos) && lastTouchElementCam == collider2D)
			{
				return true;
			}
		}

		return false;
	}

	static public bool IsTouchedDeep(Vector3 pos, Collider2D collider2D)
	{
		Collider2D[] colliders = WhatITouched(pos);

		foreach (Collider2D col in colliders) 
		{
			if (col == collider2D)
				return true;
		}

		//If not found, return false
		return false;
	}
	
	static public bool IsTagTouched(string tag)
	{
		if(InputAction())
		{
			Collider2D col = ColliderTouched(Input.mousePosition);
			if(col == null)
				return false;
			
			if(col.gameObject.tag == tag)
			{
				return true;
			}
		}
		
		return false;
	}
	
	static public bool IsAboveTag(string tag)
	{
		Collider2D[] colliders = WhatITouched(Input.mousePosition);
		
		foreach (Collider2D col in colliders)
		{
			if(col.gameObject.tag == tag)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// index selects which overlapping collider must match: 0 is the first in the OverlapPointAll
	/// result.
	/// </summary>
	static public bool IsTouchActionDeep(Collider2D collider2D, int index)
	{
		if (InputAction() && IsTouchedDeep(Input.mousePosition, collider2D, index))
		{
			return true;
		}

		return false;
	}

	//This function aims for the plane accordint to its z-position (first plane found, deeper planes are ignored)
	static public bool IsTouchedDeep(Vector3 pos, Collider2D collider2D, int index)
	{
		Collider2D[] colliders = WhatITouched(pos);

		for (int i = 0; i < colliders.Length; i++)
		{
			// Only the first match is checked; finding the collider at any other position returns
			// false.
			if (colliders[i] == collider2D)
			{
				//first layer index has an index of 0, begining from index 0 and going deeeper
				if (index == i)
				{
					return true;
				}
				else //found the collider but its not the right one based on the index
					return false;
			}
		}

		//If not found, return false
		return false;
	}
	
	#endregion
	
	#region METHODS FOR CHECKING INPUT
		
	static public Collider2D ColliderTouched(Vector3 pos, Camera cam)
	{
		Vector3 wp = cam.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		
		return Physics2D.OverlapPoint(touchPos);
	}
	
	static public Collider2D ColliderTouched(Vector3 pos)
	{
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
		
		return Physics2D.OverlapPoint(touchPos);
	}
	
	//Returns all colliders the point was found
	static public Collider2D[] WhatITouched(Vector3 pos)
	{
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
		
		return Physics2D.OverlapPointAll(touchPos);
	}
		
	/// <summary>
	/// Gives true only on the frame the first touch ends over the same collider it began on.
	/// </summary>
	static public bool IsTouchAction(Collider2D collider2D)
	{
		if (collider2D == null)
			return false;

		if (InputAction() && IsTouched(Input.mousePosition, collider2D))
		{
			return true;
		}
		
		return false;
	}
	
	static public bool IsTouchActionDeep(Collider2D collider2D)
	{
		if (InputAction() && IsTouchedDeep(Input.mousePosition, collider2D))
		{
			return true;
		}
		
		return false;
	}
	
	static public bool IsTouchAction(Collider2D collider2D, Camera camera)
	{
		if (InputAction(camera) && IsTouched(Input.mousePosition, collider2D, camera))
		{
			return true;
		}
		
		return false;
	}

	static public bool	IsSomethingTouched()
	{
		if(InputAction() && WhatITouched(Input.mousePosition).Length > 0)
		{	
			return true;
		}
		
		return false;
	}

	static public void	SetLastTouchedElement(Collider2D collider)
	{
		lastTouchElement = collider;
	}
	
	static public Collider2D	LastTouchedElement()
	{
		return lastTouchElement;
	}
	#endregion
	
	#region COMMON PRIVATE METHODS AND VARIABLES
	
	/// <summary>
	/// Returns true only on the touch-end frame; on the begin frame it records the collider
	/// pressed, which IsTouched later compares against.
	/// </summary>
	static private bool InputAction(Camera cam = null)
	{
		// Only the first touch is looked at; more fingers are ignored.
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
				return true;
			
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				if(cam == null)
				{
					lastTouchElement = ColliderTouched(Input.mousePosition);
				}
				else
				{
					lastTouchElementCam = ColliderTouched(Input.mousePosition, cam);
				}
			}
		}
		return false;
	}

	#endregion
}
