/*
 * Contract for turning a text layout into a Level object.
 */
using UnityEngine;

public interface LayoutParser {

	Level LoadLevel(string text);
}
