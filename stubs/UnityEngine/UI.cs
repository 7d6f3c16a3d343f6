// A plain stand-in for the Unity engine (written from the game's callers): UI components hold their values; events are fired by the host.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public Material material { get; set; }
		/// <summary>The material used to draw: the set one, else a default one of this graphic's own.</summary>
		public Material materialForRendering => material ??= new Material(Shader.Find("UI/Default"));
		public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
	}

	public class Text : Graphic
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
		public int fontSize { get; set; } = 14;
		/// <summary>An estimate: half the font size per character of the longest line (rich-text tags left out).</summary>
		public float preferredWidth => System.Text.RegularExpressions.Regex.Replace(value, "<[^>]*>", "").Split('\n').Max(l => l.Length) * fontSize * 0.5f;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
		public void SetNativeSize() { }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool on = true;
		public ToggleGroup group { get; set; }
		/// <summary>Setting a new value fires onValueChanged; in a group, turning one on turns the group's other active toggles off.</summary>
		public bool isOn
		{
			get => on;
			set
			{
				if (value == on) return;
				if (!value && group != null && !group.allowSwitchOff && isActiveAndEnabled && group.ActiveToggles().Length <= 1) return;
				on = value;
				if (value && group != null) foreach (Toggle t in group.ActiveToggles()) if (t != this) { t.on = false; t.onValueChanged.Invoke(false); }
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>Its members are the toggles on active objects whose group is this one.</summary>
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }
		public bool AnyTogglesOn() => ActiveToggles().Length > 0;
		public void SetAllTogglesOff() { bool a = allowSwitchOff; allowSwitchOff = true; foreach (Toggle t in ActiveToggles()) t.isOn = false; allowSwitchOff = a; }
		public Toggle[] ActiveToggles() => Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isOn).ToArray();
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		string value = "";
		public string text { get => value; set => this.value = value ?? ""; }
	}

	public class Scrollbar : Selectable
	{
		float v;
		public float value { get => v; set => v = Mathf.Clamp01(value); }
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
	}
	public class Outline : Shadow { }

	public class GridLayoutGroup : UIBehaviour
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}
