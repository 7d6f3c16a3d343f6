// Stands in for LeanTween, the tweening library, with the overloads the callers in src/ use. Written from
// those callers: tweens run on the engine stand-in's frame loop, ticked by a hidden behaviour on a
// "~LeanTween" object made on first use (kept across scenes); a tween whose object is destroyed stops.
// Start values of object tweens are read when the tween starts, after its delay.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTweenRunner runner;

	sealed class LeanTweenRunner : MonoBehaviour
	{
		void Update() { Tick(); }
		void OnDestroy() { if (runner == this) tweens.Clear(); }
	}

	static void Tick()
	{
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.done) continue;
			try { t.Tick(); }
			catch (Exception e) { t.done = true; Debug.LogException(e); }
		}
		tweens.RemoveAll(t => t.done);
	}

	static LTDescr Add(GameObject go, float time, Vector3 to, Func<Vector3> get, Action<Vector3> set)
	{
		if (runner == null)
		{
			tweens.Clear();
			GameObject host = new GameObject("~LeanTween");
			host.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(host);
			runner = host.AddComponent<LeanTweenRunner>();
		}
		LTDescr d = new LTDescr { gameObject = go, hasObject = !ReferenceEquals(go, null), time = time, to = to, get = get, set = set };
		tweens.Add(d);
		return d;
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = Add(gameObject, time, new Vector3(to, 0f, 0f), null, null);
		d.from = new Vector3(from, 0f, 0f);
		return d;
	}

	public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
	{
		LTDescr d = Add(gameObject, time, to, null, null);
		d.from = from;
		return d;
	}

	public static LTDescr delayedCall(float delayTime, Action<object> callback)
	{
		return Add(null, 0f, Vector3.zero, null, null).setDelay(delayTime).setOnComplete(callback);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, to, () => t.position, v => t.position = v);
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, new Vector3(to, 0f, 0f), () => t.position, v => { Vector3 p = t.position; p.x = v.x; t.position = p; });
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, to, () => t.localPosition, v => t.localPosition = v);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, new Vector3(0f, to, 0f), () => t.localPosition, v => { Vector3 p = t.localPosition; p.y = v.y; t.localPosition = p; });
	}

	// The path runs through points[1..n-2] in world space; the first and last points are control handles.
	public static LTDescr moveSpline(GameObject gameObject, Vector3[] points, float time)
	{
		Transform t = gameObject.transform;
		LTDescr d = Add(gameObject, time, points[points.Length - 2], null, v => t.position = v);
		d.spline = (Vector3[])points.Clone();
		return d;
	}

	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, new Vector3(0f, 0f, to), () => t.localEulerAngles,
			v => { Vector3 e = t.localEulerAngles; e.z = v.z; t.localEulerAngles = e; });
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, to, () => t.localEulerAngles, v => t.localEulerAngles = v);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, to, () => t.localScale, v => t.localScale = v);
	}

	public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time) { return scale(rectTransform.gameObject, to, time); }

	public static LTDescr scaleX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, new Vector3(to, 0f, 0f), () => t.localScale, v => { Vector3 s = t.localScale; s.x = v.x; t.localScale = s; });
	}

	// Fades the object's SpriteRenderer colour (or its UI graphic's when it has no sprite).
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, time, new Vector3(to, 0f, 0f), () => new Vector3(GetAlpha(gameObject), 0f, 0f), v => SetAlpha(gameObject, v.x));
	}

	// Fades the UI graphic (Image, Text) on the RectTransform.
	public static LTDescr alpha(RectTransform rectTransform, float to, float time) { return alpha(rectTransform.gameObject, to, time); }

	static float GetAlpha(GameObject go)
	{
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null) return sr.color.a;
		Graphic g = go.GetComponent<Graphic>();
		// With neither a SpriteRenderer nor a UI Graphic, the alpha reads as 1 and SetAlpha
		// changes nothing here; LeanTween itself fades the colour of the object's Renderer
		// material.
		return g != null ? g.color.a : 1f;
	}

	static void SetAlpha(GameObject go, float a)
	{
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		Graphic g = go.GetComponent<Graphic>();
		if (sr != null) { Color c = sr.color; c.a = a; sr.color = c; }
		else if (g != null) { Color c = g.color; c.a = a; g.color = c; }
	}

	public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.done || !ReferenceEquals(t.gameObject, gameObject)) continue;
			if (callOnComplete) t.Complete();
			else t.done = true;
		}
	}

	public static bool isTweening(GameObject gameObject)
	{
		return gameObject != null && tweens.Exists(t => !t.done && ReferenceEquals(t.gameObject, gameObject));
	}
}
