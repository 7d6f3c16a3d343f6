using System;
using UnityEngine;

public class SceneSwitch : MonoBehaviour
{
	/// <summary>
	/// Loader scene: restores normal time, frees unused assets, then opens the stored scene after
	/// half a second.
	/// </summary>
	void Start ()
	{
        Time.timeScale = 1f;
        Resources.UnloadUnusedAssets();
        GC.Collect();

        Invoke("_changeScene", 0.5f);

	}

    private void _changeScene()
    {
        Application.LoadLevel(SessionData.Instance.LoadScene);
    }

}
