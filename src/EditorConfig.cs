/*
 * Groups shared constants under an abstract MonoBehaviour so derived components can use them
 * without qualification.
 */
using UnityEngine;

public abstract class EditorConfig : MonoBehaviour
{
	public const int CARDS_TO_DRAG = 8;
	public const int MAX_CARDS_TO_DRAG = 20;
	public const float HOLD_TIME_UNTILL_DRAG = 0.25f;
	public const float MOUSE_SCROLL_ROTATION_STEP = 9.0f;
	public const int DEFAULT_DECK_TURN_COUNT = 1;
	public const int DEFAULT_HOLDERS_COUNT = 2;
}
