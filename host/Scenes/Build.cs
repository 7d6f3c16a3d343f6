using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	/*
	 * Build: small helpers for the scene and prefab builders (Boot, LoadingScreen, LevelPack, Game, Editor).
	 * A builder makes what the Unity editor would have saved: objects, names, tags, components, public field values,
	 * listeners; no messages run while it builds. Each helper returns what it made, so calls chain.
	 *
	 *   Build.Go(name, parent = null)           a plain object (Transform), under parent (local values kept)
	 *   Build.Ui(name, parent = null)           an object with a RectTransform (UI)
	 *   go.Add<T>(t => { ... })                 adds component T, sets its fields; returns the T
	 *   go.With<T>(t => { ... })                the same; returns the object (for chaining)
	 *   go.Tagged(tag)  go.At(x, y[, z])  go.Scaled(s) / go.Scaled(x, y)  go.Inactive()   tag, local position,
	 *                                           local scale, saved inactive; each returns the object
	 *   go.Child("a/b")                         the child object at that path (inactive ones too)
	 *   Build.Sprite(name)                      a blank placeholder Sprite named after the path's last part
	 *   Build.Text(name, parent, text)          UI object with a Text
	 *   Build.Label(name, parent, key)          UI Text filled by a Localizer from the language table key (Lang/*)
	 *   Build.Image(name, parent, sprite)       UI object with an Image (sprite: a name, or null)
	 *   Build.Button(name, parent, onClick, sprite = null)  UI Image + Button whose onClick calls onClick
	 *                                           (a method of a component, e.g. hud.OnShopClicked, or a lambda;
	 *                                           inside a prefab they point at the copy after Instantiate)
	 *   Build.Listen(unityEvent, action)        adds a listener (onClick, onEndEdit, onValueChanged ...)
	 *   Build.SpriteObj(name, parent, sprite)   object with a SpriteRenderer
	 *   Build.Box(go, w, h)                     adds a BoxCollider2D of that size to go; returns it
	 *   Build.Camera(size = 5)                  "MainCamera", tagged MainCamera, orthographic, at (0, 0, -10)
	 *   Build.Canvas(name = "Canvas")           a root UI object scaled 0.01: 100 UI units = 1 world unit
	 *   Build.Prefab(path, () => root)          registers a prefab (Resources.Load(path)); Engine.Prefab(path) gives it
	 */
	public static class Build
	{
		public static GameObject Go(string name, GameObject parent = null)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static GameObject Ui(string name, GameObject parent = null)
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
		{
			T c = go.AddComponent<T>();
			if (set != null) set(c);
			return c;
		}

		public static GameObject With<T>(this GameObject go, Action<T> set = null) where T : Component
		{
			go.Add(set);
			return go;
		}

		public static GameObject Tagged(this GameObject go, string tag)
		{
			go.tag = tag;
			return go;
		}

		public static GameObject At(this GameObject go, float x, float y, float z = 0f)
		{
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static GameObject Scaled(this GameObject go, float s)
		{
			return go.Scaled(s, s);
		}

		public static GameObject Scaled(this GameObject go, float x, float y)
		{
			go.transform.localScale = new Vector3(x, y, 1f);
			return go;
		}

		public static GameObject Inactive(this GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		public static GameObject Child(this GameObject go, string path)
		{
			Transform t = go.transform.Find(path);
			return t == null ? null : t.gameObject;
		}

		public static Sprite Sprite(string name)
		{
			return name == null ? null : Resources.Load<Sprite>(name);
		}

		public static GameObject Text(string name, GameObject parent, string text)
		{
			return Ui(name, parent).With<Text>(t => t.text = text);
		}

		public static GameObject Label(string name, GameObject parent, string key)
		{
			return Text(name, parent, "").With<Localizer>(l => l.LocalizationKey = key);
		}

		public static GameObject Image(string name, GameObject parent, string sprite = null)
		{
			return Ui(name, parent).With<Image>(i => i.sprite = Sprite(sprite));
		}

		public static GameObject Button(string name, GameObject parent, UnityAction onClick, string sprite = null)
		{
			GameObject go = Image(name, parent, sprite);
			Button b = go.Add<Button>();
			if (onClick != null) b.onClick.AddListener(onClick);
			return go;
		}

		public static void Listen(UnityEvent e, UnityAction action)
		{
			e.AddListener(action);
		}

		public static void Listen<T>(UnityEvent<T> e, UnityAction<T> action)
		{
			e.AddListener(action);
		}

		public static GameObject SpriteObj(string name, GameObject parent, string sprite)
		{
			return Go(name, parent).With<SpriteRenderer>(r => r.sprite = Sprite(sprite));
		}

		public static BoxCollider2D Box(GameObject go, float w, float h)
		{
			return go.Add<BoxCollider2D>(b => b.size = new Vector2(w, h));
		}

		public static GameObject Camera(float size = 5f)
		{
			return Go("MainCamera").Tagged("MainCamera").At(0f, 0f, -10f).With<Camera>(c =>
			{
				c.orthographic = true;
				c.orthographicSize = size;
			});
		}

		public static GameObject Canvas(string name = "Canvas")
		{
			return Ui(name).Scaled(0.01f);
		}

		public static void Prefab(string path, Func<GameObject> build)
		{
			Engine.RegisterPrefab(path, build);
		}
	}
}
