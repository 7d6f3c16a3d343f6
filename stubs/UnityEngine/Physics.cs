// A plain stand-in for the Unity engine (written from the game's callers): 2D colliders and point/area queries in world space.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		/// <summary>
		/// Only box and circle colliders ever hit a point here, unlike Unity's polygon, edge and
		/// capsule colliders, which test their own shapes.
		/// </summary>
		internal virtual bool Hit(Vector2 p) => false;
		public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
		public bool OverlapPoint(Vector2 point) => enabled && gameObject.Live && Hit(point);
		internal Vector3 Local(Vector2 p) => transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z));
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override bool Hit(Vector2 p)
		{
			Vector3 l = Local(p);
			return Math.Abs(l.x - offset.x) <= size.x / 2 && Math.Abs(l.y - offset.y) <= size.y / 2;
		}
		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
				for (int i = 0; i < 4; i++) b.Encapsulate(transform.TransformPoint(new Vector3(offset.x + (i % 2 == 0 ? -0.5f : 0.5f) * size.x, offset.y + (i < 2 ? -0.5f : 0.5f) * size.y)));
				return b;
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override bool Hit(Vector2 p) => ((Vector2)transform.TransformPoint(offset) - p).sqrMagnitude <= WorldRadius * WorldRadius;
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(offset), new Vector3(2 * r, 2 * r, 0)); } }
	}

	public static class Physics2D
	{
		/// <summary>Enabled colliders of active scene objects, in creation order.</summary>
		internal static List<Collider2D> All()
		{
			var l = new List<Collider2D>();
			foreach (GameObject g in Engine.SceneObjects()) if (g.Live) foreach (Component c in g.components) if (c is Collider2D col && col.enabled && !col.destroyed) l.Add(col);
			return l;
		}
		/// <summary>Sorted by increasing Z, as Unity documents.</summary>
		public static Collider2D[] OverlapPointAll(Vector2 point) => All().Where(c => c.Hit(point)).OrderBy(c => c.transform.position.z).ToArray();
		public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
		{
			var area = new Bounds(); area.SetMinMax(Vector2.Min(pointA, pointB), Vector2.Max(pointA, pointB));
			// The area is tested against each collider's bounds, so a circle or turned box counts
			// when only its bounding box meets the area; Unity tests the shape itself.
			return All().Where(c => { Bounds b = c.bounds; b.center = new Vector3(b.center.x, b.center.y, 0); b.extents = new Vector3(b.extents.x, b.extents.y, 0); return b.Intersects(area); })
				.OrderBy(c => c.transform.position.z).ToArray();
		}
	}
}
