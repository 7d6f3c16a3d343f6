/*
 * Switches the main camera between a fixed orthographic size with the aspect overlay shown and a
 * size fitted to the current screen width; each F1 press flips between the two states.
 */
using UnityEngine;

public class EditorCamera : MonoBehaviour {
    const float PIXEL_TO_UNITS = 100.0f;
    public GameObject aspectRect;

    float aspect4_3 = 7.2f;
    float aspect16_9 = 5.4f;

    float NATIVE_WIDTH = 1920;
    float NATIVE_HEIGHT = 1440;

	private void Awake () {
        Camera.main.orthographicSize = aspect4_3;
        aspectRect.SetActive(true);
	}

	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            if (aspectRect.activeSelf)
            {
                float aspect = (float)Screen.width / Screen.height;
                // For a 1600x900 screen the aspect is 1.78, so 1920 / 1.78 / 100 / 2 gives an
                // orthographic half-height of 5.4 units.
                Camera.main.orthographicSize = (NATIVE_WIDTH / aspect) / PIXEL_TO_UNITS / 2f;
                aspectRect.SetActive(false);
            }
            else
            {
                Camera.main.orthographicSize = aspect4_3;
                aspectRect.SetActive(true);
            }
        }
	}
}
