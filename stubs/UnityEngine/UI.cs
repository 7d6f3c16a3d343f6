// A plain stand-in for the Unity engine (written from the game's callers): UI components hold their values; events are fired by the host.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public Material material { get; set; }
		/// <summary>The material used to draw: the set one, else a default one of this graphic's own.</summary>
		public Material materialForRendering => material ??= new Material(Shader.Find("UI/Default"));
		public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
		public Canvas canvas => GetComponentInParent<Canvas>();
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
		public void SetAllDirty() { }
	}
	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool resizeTextForBestFit { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		/// <summary>An estimate: half the font size per character of the longest line (rich-text tags left out).</summary>
		public float preferredWidth
		{
			get
			{
				string plain = System.Text.RegularExpressions.Regex.Replace(value, "<[^>]*>", "");
				int longest = 0; foreach (string line in plain.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get => sprite; set => sprite = value; }
		public Type type { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public bool IsInteractable() => interactable && enabled;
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
		public Graphic graphic { get; set; }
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
				if (value && group != null) foreach (Toggle t in group.ActiveToggles()) if (t != this) t.SetOff();
				onValueChanged.Invoke(value);
			}
		}
		void SetOff() { on = false; onValueChanged.Invoke(false); }
	}

	/// <summary>Its members are the toggles on active objects whose group is this one.</summary>
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }
		public Toggle[] ActiveToggles() => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Object.FindObjectsOfType<Toggle>(), t => t.group == this && t.isOn));
		public bool AnyTogglesOn() => ActiveToggles().Length > 0;
		public void SetAllTogglesOff() { bool a = allowSwitchOff; allowSwitchOff = true; foreach (Toggle t in ActiveToggles()) t.isOn = false; allowSwitchOff = a; }
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		string value = "";
		/// <summary>Setting a different text fires onValueChanged (as Unity does); the host ends an edit with onEndEdit.Invoke(text).</summary>
		public string text
		{
			get => value;
			set { value ??= ""; if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit); if (value == this.value) return; this.value = value; if (textComponent != null) textComponent.text = value; onValueChanged.Invoke(value); }
		}
		public Text textComponent { get; set; }
		public Graphic placeholder { get; set; }
		public int characterLimit { get; set; }
		public bool isFocused { get; private set; }
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		float v;
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public float value { get => v; set { float n = Mathf.Clamp(value, minValue, maxValue); if (n == v) return; v = n; onValueChanged.Invoke(n); } }
		public float normalizedValue { get => maxValue == minValue ? 0 : (v - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }
	}

	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		float v;
		public float value { get => v; set { float n = Mathf.Clamp01(value); if (n == v) return; v = n; onValueChanged.Invoke(n); } }
		public float size { get; set; } = 0.2f;
		public int numberOfSteps { get; set; }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 normalizedPosition { get; set; }
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition = new Vector2(value, normalizedPosition.y); }
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition = new Vector2(normalizedPosition.x, value); }
		public Vector2 velocity { get; set; }
		public void StopMovement() => velocity = Vector2.zero;
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }
	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
	}
	public class Outline : Shadow { }

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; }
	}
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing { get; set; } }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class LayoutElement : UIBehaviour { public bool ignoreLayout { get; set; } }
	public class ContentSizeFitter : UIBehaviour { }
	public class Mask : UIBehaviour { }
	public class CanvasScaler : UIBehaviour { }
	public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float planeDistance { get; set; } = 100f;
		public static void ForceUpdateCanvases() { }
	}
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}
}
