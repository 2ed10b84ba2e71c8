// Stands in for UnityEngine's runtime services: Debug, Application, Time, Screen, SystemInfo, Input, Physics, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer, WSAPlayerX86, WSAPlayerX64 }
	/// <summary>
	/// Only these four keys exist here, unlike Unity's full KeyCode list, so any other key name
	/// fails to parse.
	/// </summary>
	public enum KeyCode { None, Return = 13, Escape = 27, KeypadEnter = 271 }

	public static class Debug
	{
		static readonly List<object[]> mainThreadLogs = new List<object[]>();

		public static void Log(object message) { Write(message + "", "", LogType.Log); }
		public static void LogWarning(object message) { Write(message + "", "", LogType.Warning); }
		public static void LogError(object message) { Write(message + "", null, LogType.Error); }
		public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static void Write(string text, string stack, LogType type)
		{
			stack = stack ?? Environment.StackTrace;
			Player.Print(type == LogType.Log ? text : type.ToString().ToUpper() + ": " + text +
				(type == LogType.Exception ? " " + stack.Split('\n').FirstOrDefault()?.Trim() : ""));
			if (Engine.OnMainThread) Application.Raise(text, stack, type);
			else lock (mainThreadLogs) mainThreadLogs.Add(new object[] { text, stack, type });
		}

		internal static void FlushMainThreadLogs()
		{
			object[][] logs;
			lock (mainThreadLogs) { logs = mainThreadLogs.ToArray(); mainThreadLogs.Clear(); }
			foreach (object[] l in logs) Application.Raise((string)l[0], (string)l[1], (LogType)l[2]);
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Fixed values: the platform always reads as Android and the version as 1.0, whatever the
		/// host.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string version { get { return "1.0"; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; }
		public static void Quit() { Player.Print("[Quit]"); Player.quitRequested = true; }
		public static void OpenURL(string url) { Player.Print("[OpenURL] " + url); }

		internal static void Raise(string text, string stack, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if (cb == null) return;
			try { cb(text, stack, type); }
			catch (Exception e) { Player.Print("log handler failed: " + e.Message); }
		}

		internal static void ResetHandlers() { logMessageReceived = null; }
	}

	public static class Time
	{
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float smoothDeltaTime { get { return Engine.deltaTime; } }
		/// <summary>
		/// Unity's realtimeSinceStartup is wall-clock time; here it is the engine clock, so it
		/// advances only as frames run.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.time; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class SystemInfo
	{
		public static string operatingSystem { get { return "Android (stand-in on " + Environment.OSVersion + ")"; } }
		public static string deviceModel { get { return "stand-in device"; } }
	}

	/// Keys and the mouse button the player typed, down for one frame.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseDown;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyDown(string name)
		{
			// Unknown names give false here, whereas Unity throws an ArgumentException.
			return name == "enter" ? keysDown.Contains(KeyCode.KeypadEnter) : name == "escape" ? keysDown.Contains(KeyCode.Escape) : name == "return" && keysDown.Contains(KeyCode.Return);
		}
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		internal static void EndFrame() { keysDown.Clear(); mouseDown = false; }
	}

	/// The ray hits the object that the player's last click named.
	public static class Physics
	{
		internal static GameObject clicked;
		/// <summary>
		/// The ray is ignored: any ray hits the last clicked object, and the collider lookup may
		/// add a Collider to it.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (clicked == null) return false;
			hitInfo.collider = clicked.GetComponent<Collider>();
			return true;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float waitUntil;
		internal int readyFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> done = () => true;
		public bool isDone { get { return done(); } }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
