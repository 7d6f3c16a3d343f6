// A plain stand-in for the Unity engine (written from the game's callers): UnityEvent and its listeners (invoked in order, exceptions logged).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected List<Delegate> listeners = new List<Delegate>();
		public void RemoveAllListeners() => listeners.Clear();
		protected void Fire(object arg)
		{
			// Each listener's exception is logged and the remaining listeners still run; Unity's
			// UnityEvent.Invoke lets the exception reach the caller.
			foreach (Delegate d in listeners.ToArray())
				try { if (d is UnityAction a) a(); else d.DynamicInvoke(arg); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
				catch (Exception e) { Debug.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void Invoke() => Fire(null);
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void Invoke(T0 arg0) => Fire(arg0);
	}
}
