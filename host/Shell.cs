using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The typed commands of the host (shared/DESIGN.md "The host"). Start loads a scene as a fresh start of the
	/// program; Run executes one command line and returns what it printed (also what the game logged meanwhile).
	/// Game time runs in `wait`, and in the frames that input needs: tap 2 (down, up), key 2 (down, up),
	/// press/release/hold/unhold/scroll 1 each (release first moves a held mouse for one frame).
	/// </summary>
	public static class Shell
	{
		static bool registered;

		static bool stopped;

		/// <summary>True after `quit`, or once the game called Application.Quit().</summary>
		public static bool Stopped { get { return stopped || Application.quitRequested; } }

		public static void Start(string scene = "Boot")
		{
			if (!registered)
			{
				Scenes.RegisterAll();
				registered = true;
			}
			stopped = false;
			Engine.Reset();
			// the player's screen: the game is laid out landscape, 1920 x 1080
			Screen.width = 1920;
			Screen.height = 1080;
			ResetGameStatics();
			Engine.LoadFirstScene(scene);
		}

		static List<KeyValuePair<FieldInfo, object>> initialStatics;

		/// <summary>
		/// A start is a new run of the program: the game's static state (singletons such as SessionData, Inventory,
		/// Player, Language, SpawnPool) goes back to the values it had before the first start, as in a new process.
		/// </summary>
		static void ResetGameStatics()
		{
			if (initialStatics == null)
			{
				initialStatics = new List<KeyValuePair<FieldInfo, object>>();
				foreach (Type t in typeof(Garnodex.GameController).Assembly.GetTypes())
				{
					if (t.ContainsGenericParameters) continue;
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, Fresh(f.GetValue(null))));
				}
				return;
			}
			foreach (var s in initialStatics) s.Key.SetValue(null, Fresh(s.Value));
		}

		/// <summary>A new copy of a collection (arrays, List, Dictionary ...), so what a run adds is not kept.</summary>
		static object Fresh(object v)
		{
			if (v is Array a) return a.Clone();
			if (v is System.Collections.ICollection && v.GetType().IsGenericType)
			{
				try { return Activator.CreateInstance(v.GetType(), v); }
				catch (Exception) { }
			}
			return v;
		}

		public static string Run(string commandLine)
		{
			TextWriter saved = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Execute((commandLine ?? string.Empty).Trim());
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				output.WriteLine(e is HostError ? "error: " + e.Message : "error: " + e);
			}
			finally
			{
				Console.SetOut(saved);
			}
			return output.ToString();
		}

		static void Execute(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string[] a = words.Skip(1).ToArray();
			switch (words[0])
			{
				case "wait": Engine.Run(Num(a, 0)); break;
				case "tree": Tree(a.Length > 0 ? a[0] : null); break;
				case "click": Click(Target(a)); break;
				case "tap": Tap(new Vector3(Num(a, 0), Num(a, 1), 0f)); break;
				case "press": Mouse(a, true); break;
				case "release": Mouse(a, false); break;
				case "scroll":
					Input.SetAxis("Mouse ScrollWheel", Num(a, 0));
					Engine.Frame();
					Input.SetAxis("Mouse ScrollWheel", 0f);
					break;
				case "key":
					Input.SetKey(Key(a), true);
					Engine.Frame();
					Input.SetKey(Key(a), false);
					Engine.Frame();
					break;
				case "hold": Input.SetKey(Key(a), true); Engine.Frame(); break;
				case "unhold": Input.SetKey(Key(a), false); Engine.Frame(); break;
				case "type": TypeText(line, a); break;
				case "scene": Console.WriteLine(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); break;
				case "quit": stopped = true; break;
				default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}

		/// <summary>A mistake in the typed command (no such object, a number expected...).</summary>
		class HostError : Exception
		{
			public HostError(string message) : base(message) { }
		}

		static float Num(string[] a, int i)
		{
			float v;
			if (a.Length <= i || !float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				throw new HostError("a number expected");
			return v;
		}

		static KeyCode Key(string[] a)
		{
			KeyCode k;
			if (a.Length == 0 || !Enum.TryParse(a[0], true, out k)) throw new HostError("a KeyCode name expected");
			return k;
		}

		static GameObject Target(string[] a)
		{
			if (a.Length == 0) throw new HostError("a PATH expected");
			GameObject go = Find(a[0]);
			if (go == null) throw new HostError("no active object " + a[0]);
			return go;
		}

		// ---- paths ----

		/// <summary>A path from a root, parts split by '/'; "name#N" is the N-th (from 0) active child of that name.
		/// A first part that names no root is looked for among all active objects, as GameObject.Find does.</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			GameObject found = Pick(Roots(), parts[0]);
			if (found == null) found = Pick(Roots().SelectMany(All).Where(g => g.activeInHierarchy), parts[0]);
			for (int i = 1; i < parts.Length && found != null; i++) found = Pick(Children(found), parts[i]);
			return found;
		}

		static GameObject Pick(IEnumerable<GameObject> objects, string part)
		{
			int n = 0, hash = part.LastIndexOf('#');
			string name = part;
			if (hash > 0 && int.TryParse(part.Substring(hash + 1), out n)) name = part.Substring(0, hash);
			else n = 0;
			return objects.Where(g => g.name == name).Skip(n).FirstOrDefault();
		}

		/// <summary>Active root objects, as the hierarchy shows them (not those hidden by hideFlags).</summary>
		static IEnumerable<GameObject> Roots()
		{
			return Engine.Roots().Where(g => g.activeInHierarchy && (g.hideFlags & HideFlags.HideInHierarchy) == 0);
		}

		static IEnumerable<GameObject> Children(GameObject go)
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject c = go.transform.GetChild(i).gameObject;
				if (c.activeInHierarchy) yield return c;
			}
		}

		static IEnumerable<GameObject> All(GameObject go)
		{
			yield return go;
			for (int i = 0; i < go.transform.childCount; i++)
				foreach (GameObject g in All(go.transform.GetChild(i).gameObject)) yield return g;
		}

		// ---- tree ----

		static void Tree(string path)
		{
			if (path == null)
			{
				PrintLevel(Roots().ToList(), 0);
				foreach (string text in GUI.drawn) Console.WriteLine("GUI \"" + text + "\"");
				return;
			}
			GameObject go = Find(path);
			if (go == null) throw new HostError("no active object " + path);
			Print(go, go.name, 0);
		}

		static void PrintLevel(List<GameObject> objects, int depth)
		{
			foreach (GameObject go in objects)
			{
				int same = objects.Count(g => g.name == go.name);
				Print(go, same > 1 ? go.name + "#" + objects.Where(g => g.name == go.name).ToList().IndexOf(go) : go.name, depth);
			}
		}

		static void Print(GameObject go, string label, int depth)
		{
			var sb = new StringBuilder();
			sb.Append(' ', depth * 2).Append(label);
			Color? color = null;
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Behaviour b && !b.enabled && !(c is Button)) continue;
				if (c is Text text) { sb.Append(" \"").Append(text.text).Append('"'); color = color ?? text.color; }
				else if (c is TextMesh mesh) { sb.Append(" \"").Append(mesh.text).Append('"'); color = color ?? mesh.color; }
				else if (c is InputField field) sb.Append(" input \"").Append(field.text).Append('"');
				else if (c is Image image) { if (image.sprite != null) sb.Append(" [").Append(image.sprite.name).Append(']'); color = image.color; }
				else if (c is SpriteRenderer sprite && sprite.enabled) { if (sprite.sprite != null) sb.Append(" [").Append(sprite.sprite.name).Append(']'); color = sprite.color; }
				else if (c is Toggle toggle) sb.Append(toggle.isOn ? " on" : " off");
				else if (c is Button button && (!button.enabled || !button.interactable)) sb.Append(" not interactable");
			}
			if (color.HasValue && color.Value.a != 1f) sb.Append(" alpha ").Append(F(color.Value.a));
			Vector3 p = go.transform.position;
			sb.Append(" (").Append(F(p.x)).Append(' ').Append(F(p.y)).Append(')');
			Console.WriteLine(sb.ToString());
			PrintLevel(Children(go).ToList(), depth + 1);
		}

		static string F(float v)
		{
			double r = Math.Round(v, 2);
			return (r == 0 ? 0 : r).ToString("0.##", CultureInfo.InvariantCulture);
		}

		// ---- input ----

		static void Click(GameObject go)
		{
			Button button = go.GetComponent<Button>();
			Toggle toggle = go.GetComponent<Toggle>();
			Collider2D collider = go.GetComponent<Collider2D>();
			if (button != null && button.enabled)
			{
				if (!button.interactable) Console.WriteLine(go.name + " is not interactable");
				else button.onClick.Invoke();
			}
			else if (toggle != null && toggle.enabled)
			{
				if (!toggle.interactable) Console.WriteLine(go.name + " is not interactable");
				else toggle.isOn = !toggle.isOn;
			}
			else if (collider != null && collider.enabled) Tap(collider.bounds.center);
			else Console.WriteLine(go.name + " has no button, toggle or collider");
		}

		static Vector3 ToScreen(Vector3 world)
		{
			Camera cam = Camera.main;
			if (cam == null) throw new HostError("no main camera");
			return cam.WorldToScreenPoint(world);
		}

		static void Tap(Vector3 world)
		{
			Vector3 s = ToScreen(world);
			Input.SetMousePosition(s);
			Input.SetTouches(new Touch { fingerId = 0, position = s, phase = TouchPhase.Began, tapCount = 1 });
			Input.SetMouseButton(0, true);
			Engine.Frame();
			Input.SetTouches(new Touch { fingerId = 0, position = s, phase = TouchPhase.Ended, tapCount = 1 });
			Input.SetMouseButton(0, false);
			Engine.Frame();
			Input.SetTouches();
		}

		static void Mouse(string[] a, bool down)
		{
			Vector3 s = ToScreen(new Vector3(Num(a, 0), Num(a, 1), 0f));
			int button = a.Length > 2 && a[2] == "right" ? 1 : 0;
			if (!down && Input.GetMouseButton(button) && Input.mousePosition != s)
			{
				Input.SetMousePosition(s);
				Engine.Frame();
			}
			Input.SetMousePosition(s);
			Input.SetMouseButton(button, down);
			Engine.Frame();
		}

		static void TypeText(string line, string[] a)
		{
			GameObject go = Target(a);
			InputField field = go.GetComponent<InputField>();
			if (field == null) throw new HostError(go.name + " has no InputField");
			// the text is the rest of the line after the path, as typed
			int at = line.IndexOf(a[0], line.IndexOf(' ')) + a[0].Length;
			string text = line.Substring(at).Trim();
			field.text = text;
			field.onEndEdit.Invoke(text);
		}
	}
}
