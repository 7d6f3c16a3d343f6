// A plain stand-in for the Unity engine (written from the game's callers): attributes, KeyCode, immediate-mode GUI (draws nothing) and Gizmos.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Immediate-mode GUI: nothing is drawn; `drawn` holds the texts of the last OnGUI pass, for the host to print.
	/// A button is clicked by the mouse going up inside its Rect (GUI coordinates: from the top left of the screen);
	/// a text field takes the letter and digit keys going down, and Backspace.</summary>
	public static class GUI
	{
		public static readonly System.Collections.Generic.List<string> drawn = new System.Collections.Generic.List<string>();
		public static bool Button(Rect position, string text) { drawn.Add(text); return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)); }
		public static string TextField(Rect position, string text, int maxLength)
		{
			if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) text = text.Substring(0, text.Length - 1);
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (Input.GetKeyDown(k) && (k >= KeyCode.A && k <= KeyCode.Z || k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) && text.Length < maxLength) text += (char)k;
			drawn.Add(text);
			return text;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
