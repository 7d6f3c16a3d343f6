// A plain stand-in for the Unity engine (written from the game's callers): assets (placeholders), renderers, meshes, audio and animation that hold their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
		public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public int width { get; set; } = 4;
		public int height { get; set; } = 4;
	}

	/// <summary>A blank texture: pixels are held (white by default) so reads and writes round-trip.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		internal Texture2D(int width, int height) { this.width = width; this.height = height; }
		Color[] Px => pixels ??= Enumerable.Repeat(Color.white, width * height).ToArray();
		public Color GetPixel(int x, int y) => Px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = c; }
		/// <summary>
		/// Empty here, since pixels live only in the array; Unity's Apply uploads the changed
		/// pixels to the GPU.
		/// </summary>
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
		/// <summary>
		/// Fixed at 100 in this stub; in Unity it is set per sprite, with 100 as the default.
		/// </summary>
		public float pixelsPerUnit => 100f;
		/// <summary>
		/// Always centred on the origin, as for a centre pivot; Unity places the bounds by the
		/// sprite's pivot.
		/// </summary>
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width / pixelsPerUnit, texture.height / pixelsPerUnit, 0));
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with that name; Unity returns null when no shader of that name
		/// exists.
		/// </summary>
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
		public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST"] = value;
		public void SetColor(string name, Color value) { if (name == "_Color") color = value; else props[name] = value; }
	}

	public class Font : Object
	{
		Material mat;
		/// <summary>The font's own material (a placeholder font makes one named after it).</summary>
		public Material material { get => mat ??= new Material { name = name }; set => mat = value; }
	}

	public class AudioClip : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int subMeshCount { get; set; } = 1;
		readonly Dictionary<int, int[]> tris = new Dictionary<int, int[]>();
		public void SetTriangles(int[] triangles, int submesh) => tris[submesh] = triangles;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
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


	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public bool playOnAwake { get; set; } = true;
		public void Pause() => isPlaying = false;
		/// <summary>
		/// Empty in this stub: nothing plays and isPlaying is unchanged, while Unity plays the clip
		/// through this source.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	/// <summary>Holds the last trigger set; nothing is animated.</summary>
	public class Animator : Behaviour
	{
		public string lastTrigger { get; private set; }
		public void SetTrigger(string name) => lastTrigger = name;
	}
}
