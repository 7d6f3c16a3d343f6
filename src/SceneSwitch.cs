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
        // Restored here rather than when LoadScene is set, so a save asked for in that frame is on disk first.
        SessionData.Instance.RestoreGameState();
        Application.LoadLevel(SessionData.Instance.LoadScene);
    }

}
