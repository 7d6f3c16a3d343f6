using UnityEngine;

/// <summary>
/// Developer tools, on the GameController object and off until the developer's name is entered
/// (GameController.EnterPlayerName enables it). Turning it on shows the profile list; while on, the
/// L key switches the UI language.
/// </summary>
public class DevMode : MonoBehaviour
{
	void OnEnable()
	{
		Debug.Log("Dev mode on");
		// ProfileSwitch, beside it on the GameController, lists the profiles on disk.
		SendMessage("_showProfiles");
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.L))
		{
			Language.NextLanguage(1);
		}
	}
}
