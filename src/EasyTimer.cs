using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a callback once after a delay in milliseconds on the engine clock, from the frame loop. Callable from any
/// thread; disposing the returned handle cancels the callback. A timeout set with boundToView belongs to the board that
/// was current then (CurrentViewIndex) and is dropped, not run, once that has changed. A view below -1 is no board
/// (the game-server stand-in's tables, which run in this process): it is never dropped, and its callbacks run in it.
/// </summary>
public static class EasyTimer
{
	public static int CurrentViewIndex = 0;

	static readonly List<Timeout> timeouts = new List<Timeout>();

	class Timeout : IDisposable
	{
		public Action callback;
		public float due;
		public int view = -1;
		public bool dropped { get { return view >= 0 && view != CurrentViewIndex; } }
		public void Dispose() { lock (timeouts) timeouts.Remove(this); }
	}

	public static IDisposable SetTimeout(Action callback, int ms)
	{
		return SetTimeout(callback, ms, false);
	}

	public static IDisposable SetTimeout(Action callback, int ms, bool boundToView)
	{
		Timeout t = new Timeout { callback = callback, due = Time.time + ms / 1000f, view = boundToView ? CurrentViewIndex : -1 };
		lock (timeouts) timeouts.Add(t);
		return t;
	}

	[RuntimeInitializeOnLoadMethod]
	static void CreateRunner()
	{
		GameObject go = new GameObject("EasyTimer");
		UnityEngine.Object.DontDestroyOnLoad(go);
		go.AddComponent<Runner>();
	}

	class Runner : MonoBehaviour
	{
		void Update()
		{
			List<Timeout> due = new List<Timeout>();
			lock (timeouts)
			{
				foreach (Timeout t in timeouts)
					if (t.due <= Time.time || t.dropped) due.Add(t);
				foreach (Timeout t in due) timeouts.Remove(t);
			}
			foreach (Timeout t in due)
			{
				if (t.dropped) continue;
				int board = CurrentViewIndex;
				if (t.view < -1) CurrentViewIndex = t.view;
				try { t.callback(); }
				catch (Exception e) { Debug.LogException(e); }
				if (t.view < -1) CurrentViewIndex = board;
			}
		}

		void OnDestroy()
		{
			lock (timeouts) timeouts.Clear();
		}
	}
}
