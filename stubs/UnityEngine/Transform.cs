// A plain stand-in for the Unity engine (written from the game's callers): Transform and RectTransform, local values composed through parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal virtual void CopyFrom(Transform t)
		{
			lp = t.lp; lr = t.lr; ls = t.ls; parentT = t.parentT;
			children.AddRange(t.children); foreach (Transform c in children) c.parentT = this;
			if (parentT != null) parentT.children[parentT.children.IndexOf(t)] = this;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;


		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT || (p != null && p.IsChildOf(this))) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool was = gameObject.Live;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (p != null && p.gameObject.isAsset != gameObject.isAsset) foreach (GameObject g in gameObject.Tree(true)) g.isAsset = p.gameObject.isAsset;
			if (was != gameObject.Live) Engine.ActivationChanged(gameObject, gameObject.Live);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public int GetSiblingIndex() => parentT == null ? Engine.RootIndex(gameObject) : parentT.children.IndexOf(this);
		/// <summary>
		/// An object with no parent is left where it is, whereas Unity reorders it among the
		/// scene's root objects.
		/// </summary>
		public void SetSiblingIndex(int i) { if (parentT == null) return; var l = parentT.children; l.Remove(this); l.Insert(Mathf.Clamp(i, 0, l.Count), this); }
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
	}

	/// <summary>UI transform: pivot and size are held; anchoredPosition is the local position's x and y (the stand-in does no canvas layout).</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100), anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (t is RectTransform r) { pivot = r.pivot; sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
		}
		// the point of the parent's rect that the anchored position counts from (the anchors' point under the pivot)
		Vector3 anchorPoint => parent is RectTransform p
			? new Vector3(p.rect.x + p.rect.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), p.rect.y + p.rect.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y), 0)
			: Vector3.zero;
		public Vector2 anchoredPosition { get => localPosition - anchorPoint; set => localPosition = new Vector3(value.x, value.y, localPosition.z) + anchorPoint; }
		public Vector3 anchoredPosition3D { get => localPosition - anchorPoint; set => localPosition = value + anchorPoint; }
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}
}
