// Stands in for LeanTween's LTDescr, the handle of one running tween, with the setters the callers in
// src/ chain. Written from those callers: loopCount counts legs (one run from start to end, or back when
// ping-ponging); 0 plays once, -1 loops for ever.
using System;
using UnityEngine;

public class LTDescr
{
	public int loopCount;
	public Action onComplete;

	internal GameObject gameObject;
	internal bool hasObject, pingPong, backwards, ignoreTimeScale, started, done;
	internal float time, delay, passed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Vector3 from, to;
	internal Vector3[] spline;
	internal Func<Vector3> get;     // reads the start value when the tween starts (after its delay); null for value tweens
	internal Action<Vector3> set;
	Action<float> onUpdateFloat;
	Action<Vector3> onUpdateVector3;
	Action<object> onCompleteObject;
	object onCompleteParam;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }
	public LTDescr setLoopOnce() { loopCount = 0; pingPong = false; return this; }
	public LTDescr setRepeat(int repeat) { loopCount = repeat; return this; }
	public LTDescr setLoopPingPong() { return setLoopPingPong(-1); }
	// Goes there and back the given number of times (-1: for ever).
	public LTDescr setLoopPingPong(int loops) { pingPong = true; loopCount = loops < 0 ? -1 : loops * 2; return this; }
	// pingPong or a clamp kind (linear): loops for ever unless a count was set.
	public LTDescr setLoopType(LeanTweenType loopType)
	{
		pingPong = loopType == LeanTweenType.pingPong;
		if (loopCount == 0) loopCount = -1;
		return this;
	}
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	internal LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
	public LTDescr setOnCompleteParam(object param) { onCompleteParam = param; return this; }

	public void cancel() { done = true; }

	internal void Complete()
	{
		done = true;
		if (onComplete != null) onComplete();
		if (onCompleteObject != null) onCompleteObject(onCompleteParam);
	}

	internal void Tick()
	{
		if (hasObject && gameObject == null) { done = true; return; }
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f) return;
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			started = true;
			if (get != null) from = get();
		}
		passed += dt;
		float r = time > 0f ? Mathf.Min(passed / time, 1f) : 1f;
		Apply(backwards ? 1f - r : r);
		if (done || r < 1f) return;
		if (loopCount == 0 || loopCount == 1) { Complete(); return; }
		if (loopCount > 1) loopCount--;
		passed = time > 0f ? passed - time : 0f;
		if (pingPong) backwards = !backwards;
	}

	void Apply(float ratio)
	{
		float e = Ease(ease, ratio);
		Vector3 v = spline != null ? Spline(e) : e >= 1f ? to : e <= 0f ? from : from + (to - from) * e;
		if (set != null) set(v);
		if (onUpdateFloat != null) onUpdateFloat(v.x);
		if (onUpdateVector3 != null) onUpdateVector3(v);
	}

	// Catmull-Rom through spline[1..n-2]; the first and last points only shape the ends.
	Vector3 Spline(float u)
	{
		int segments = spline.Length - 3;
		int i = Mathf.Clamp((int)Mathf.Floor(u * segments), 0, segments - 1);
		float t = u * segments - i;
		Vector3 p0 = spline[i], p1 = spline[i + 1], p2 = spline[i + 2], p3 = spline[i + 3];
		if (t == 1f) return p2;
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	static float Ease(LeanTweenType type, float t)
	{
		if (t <= 0f) return 0f;
		if (t >= 1f) return 1f;
		const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f, c4 = 2f * Mathf.PI / 3f;
		switch (type)
		{
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
			case LeanTweenType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
			case LeanTweenType.easeInExpo: return Mathf.Pow(2f, 10f * t - 10f);
			case LeanTweenType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			case LeanTweenType.easeInOutExpo: return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
			case LeanTweenType.easeOutBack: return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
			case LeanTweenType.easeInOutBack: return t < 0.5f
				? Mathf.Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2) / 2f
				: (Mathf.Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
			case LeanTweenType.easeInBounce: return 1f - OutBounce(1f - t);
			case LeanTweenType.easeOutBounce: return OutBounce(t);
			case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
			case LeanTweenType.easeInElastic: return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * c4);
			case LeanTweenType.easeOutElastic: return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * c4) + 1f;
			// Ease kinds with no case here, such as easeInQuad, easeOutQuad or easeSpring, fall
			// back to linear in this stub, unlike LeanTween, which gives each its own curve.
			default: return t;
		}
	}

	static float OutBounce(float t)
	{
		const float n1 = 7.5625f, d1 = 2.75f;
		if (t < 1f / d1) return n1 * t * t;
		if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
		if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
		t -= 2.625f / d1;
		return n1 * t * t + 0.984375f;
	}
}
