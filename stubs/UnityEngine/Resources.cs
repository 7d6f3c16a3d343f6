// A plain stand-in for the Unity engine (written from the game's callers): Resources reads Assets/Resources files, the host's prefabs and blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();
		internal static void Reset() => placeholders.Clear();

		static string Root => Path.Combine(Application.dataPath, "Resources");
		static string FileFor(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path)), name = Path.GetFileName(path);
			if (!Directory.Exists(dir) || name == "") return null;
			return Directory.GetFiles(dir, name + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
		}
		static TextAsset Text(string path)
		{
			string f = FileFor(path);
			return f == null ? null : new TextAsset(File.ReadAllBytes(f), Path.GetFileName(path));
		}
		static bool Placeholder(Type t) => t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Font) || t == typeof(Shader);
		static Object Blank(Type t, string path)
		{
			if (placeholders.TryGetValue((t, path), out Object o) && o) return o;
			o = t == typeof(Texture2D) || t == typeof(Texture) ? new Texture2D(4, 4) : t == typeof(Material) ? new Material() : (Object)Activator.CreateInstance(t, true);
			o.name = Path.GetFileName(path.TrimEnd('/'));
			if (o is Sprite s) s.texture.name = o.name;
			return placeholders[(t, path)] = o;
		}

		/// <summary>A registered prefab, else the asset of the file at that path by its kind (font, texture, sound, material, shader, else text), else null.</summary>
		public static Object Load(string path)
		{
			GameObject prefab = Engine.Prefab(path);
			if (prefab != null) return prefab;
			string f = FileFor(path);
			switch (f == null ? null : Path.GetExtension(f).ToLowerInvariant())
			{
				case null: return null;
				case ".ttf": case ".otf": return Blank(typeof(Font), path);
				case ".png": case ".jpg": case ".psd": return Blank(typeof(Texture2D), path);
				case ".wav": case ".mp3": case ".ogg": return Blank(typeof(AudioClip), path);
				case ".mat": return Blank(typeof(Material), path);
				case ".shader": return Blank(typeof(Shader), path);
				default: return Text(path);
			}
		}
		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject)) return Engine.Prefab(path);
			if (type == typeof(TextAsset)) return Text(path);
			// Placeholder types get a blank asset for any path, even with no file there; Unity
			// returns null for a missing asset.
			if (Placeholder(type)) return Blank(type, path);
			Object o = Load(path);
			return type.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		/// <summary>One placeholder per file in the folder (sprites etc.), or the TextAssets of the folder's files.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			var names = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n, StringComparer.Ordinal);
			return names.Select(n => Load<T>(path.TrimEnd('/') + "/" + n)).Where(o => o != null).ToArray();
		}
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always finished here; Unity's operation completes on a later frame.
		/// </summary>
		public bool isDone => true;
		public float progress => 1f;
	}
}
