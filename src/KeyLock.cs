/*
 * Unity component holding the key and lock sprites set in the inspector.
 */
using UnityEngine;

public class KeyLock : MonoBehaviour {

	public Sprite keySprite;
	public Sprite lockSprite;

}
