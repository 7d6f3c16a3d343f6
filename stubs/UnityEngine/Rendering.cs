// A plain stand-in for the Unity engine (written from the game's callers): assets (placeholders), renderers, meshes, audio and animation that hold their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
		public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		public byte[] bytes => (byte[])data.Clone();
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 4;
		public virtual int height { get; set; } = 4;
	}

	/// <summary>A blank texture: pixels are held (white by default) so reads and writes round-trip.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		Color[] Px => pixels ??= Enumerable.Repeat(Color.white, width * height).ToArray();
		public Color GetPixel(int x, int y) => Px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = c; }
		public void Apply() { }
	}

	public enum SpritePackingMode { Tight, Rectangle }

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; } = new Texture2D(4, 4);
		public Rect rect => new Rect(0, 0, texture.width, texture.height);
		public Rect textureRect => rect;
		public bool packed => false;
		public SpritePackingMode packingMode => SpritePackingMode.Rectangle;
		public float pixelsPerUnit => 100f;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width / pixelsPerUnit, texture.height / pixelsPerUnit, 0));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source) { shader = source.shader; name = source.name; color = source.color; mainTexture = source.mainTexture; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
		internal Material() { }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetFloat(string name, float value) => props[name] = value;
		public float GetFloat(string name) => props.TryGetValue(name, out object v) ? (float)v : 0f;
		public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST"] = value;
		public Vector2 GetTextureOffset(string name) => props.TryGetValue(name + "_ST", out object v) ? (Vector2)v : Vector2.zero;
		public void SetColor(string name, Color value) { if (name == "_Color") color = value; else props[name] = value; }
		public Color GetColor(string name) => name == "_Color" ? color : props.TryGetValue(name, out object v) ? (Color)v : Color.clear;
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class AudioClip : Object
	{
		public float length => 1f;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int subMeshCount { get; set; } = 1;
		readonly Dictionary<int, int[]> tris = new Dictionary<int, int[]>();
		public void SetTriangles(int[] triangles, int submesh) => tris[submesh] = triangles;
		public int[] GetTriangles(int submesh) => tris.TryGetValue(submesh, out int[] t) ? t : new int[0];
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds();
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		Material[] mats = new Material[0];
		[NonSerialized] bool instanced;
		public Material[] sharedMaterials { get => mats; set => mats = value ?? new Material[0]; }
		public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => mats = value == null ? new Material[0] : new[] { value }; }
		/// <summary>Like Unity, the first use gives this renderer its own copies of its materials.</summary>
		public Material[] materials
		{
			get { if (!instanced) { mats = mats.Select(m => m == null ? null : new Material(m)).ToArray(); instanced = true; } return mats; }
			set { sharedMaterials = value; instanced = true; }
		}
		public Material material
		{
			get { if (mats.Length == 0) { mats = new[] { new Material { name = "Default" } }; instanced = true; } return materials[0]; }
			set { sharedMaterial = value; instanced = true; }
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
				if (m == null || m.vertices.Length == 0) return base.bounds;
				var b = new Bounds(transform.TransformPoint(m.vertices[0]), Vector3.zero);
				foreach (Vector3 v in m.vertices) b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds s = sprite.bounds; Vector3 sc = transform.lossyScale;
				return new Bounds(transform.TransformPoint(s.center), new Vector3(Math.Abs(s.size.x * sc.x), Math.Abs(s.size.y * sc.y), 0));
			}
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public FontStyle fontStyle { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	/// <summary>Holds parameters and the last trigger; nothing is animated.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public void SetTrigger(string name) => parameters[name] = true;
		public void ResetTrigger(string name) => parameters.Remove(name);
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
		public string lastState { get; private set; }
		public void Play(string stateName) => lastState = stateName;
		public void Play(string stateName, int layer, float normalizedTime = 0f) => lastState = stateName;
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() => isPlaying = true;
		public bool Play(string name) => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}
