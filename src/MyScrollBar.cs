using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Class used to increase the amount of scroll bar bullets (each screen must have one bullet to sign which screen we are on).
/// </summary>
public class MyScrollBar : MonoBehaviour
{
	public GameObject SlidingArea;
	public GameObject[] Decors;
	private string linkPath = "LevelPacks/Link";
	private List<GameObject> links = new List<GameObject>();
	private float linkSpace = 60f;

	/// <summary>
	/// Sets the scroll bar.
	/// </summary>
	/// <param name="steps">Steps.</param>
	public void SetScrollBar (int steps)
	{
		// Rebuilt from scratch on each call, so repeated refreshes do not pile up dots.
		for (int i = 1; i < links.Count - 1; i++) { // the dots between the two decors
			Destroy (links[i].gameObject);
		}
		links.Clear ();
		// Example: 6 steps at 60 units gives a bar 360 wide.
		gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (steps * linkSpace, 50f);
		for (int i = 0; i < steps; i++) {
			GameObject link = Instantiate(Resources.Load(linkPath)) as GameObject;
			link.transform.SetParent (gameObject.transform);
			links.Add (link);
			link.transform.localScale = new Vector3 (1f, 1f, 1f);
			link.transform.SetAsFirstSibling ();
		}

		// The decor pieces sit at both ends, so the list has steps + 2 items.
		links.Insert (0,Decors[0]);
		links.Insert (links.Count,Decors[1]);

		_sortLinks (SlidingArea, links);
		// always nominate sinking last child to the front
		SlidingArea.transform.SetAsLastSibling();
	}

	
	
	private void _sortLinks (GameObject parent, List<GameObject> list)
	{
		// Centres the items around the parent x at 60-unit spacing. Example: 4 items sit at -90,
		// -30, 30 and 90; 5 items sit at -120 through 120.
		float totalScreens = list.Count;
		float x = parent.GetComponent<RectTransform> ().anchoredPosition3D.x;
		if (totalScreens % 2 == 0) {
			x += linkSpace / 2f;
			x -= linkSpace * (totalScreens / 2f);
		} else {
			if (totalScreens != 1)  {
				x += linkSpace / 2f;
				x -= linkSpace * (totalScreens / 2f);
			} else if (totalScreens == 1) {
				x = parent.GetComponent<RectTransform> ().anchoredPosition3D.x;
			}
		}

		for (int i = 0; i < list.Count; i++) {
			list [i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (x, -10F, 0f);
			x += linkSpace;
		}
	}
}
