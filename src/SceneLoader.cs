/*
 * Switches to the scene named in SceneToLoad as soon as this object wakes.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    public string SceneToLoad;
    void Awake()
    {
        Application.LoadLevel(SceneToLoad);
    }
}
