// Stands in for the Unity player: the program's start, reading the player's typed commands, and the tests' handle on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	/// Typed commands, one a line: click PATH, type PATH [TEXT], slide PATH VALUE, key KEYCODE, wait SECONDS,
	/// send PATH METHOD [ARG], show, quit. PATH is /Root/Child/... from a root, or a unique object name (or A/B).
	public static class Player
	{
		internal static volatile bool quitRequested;
		static readonly StringBuilder output = new StringBuilder();
		static bool echo, started;

		/// Everything printed (logs included) since the last Reset.
		public static string Output { get { lock (output) return output.ToString(); } }

		internal static void Print(string line)
		{
			lock (output) output.Append(line).Append('\n');
			if (echo) Console.WriteLine(line);
		}

		public static void Main(string[] args)
		{
			echo = true;
			WebServer.Start();
			GameServer.Start();
			Engine.mainThread = Thread.CurrentThread.ManagedThreadId;
			Start();
			LoadScene(args.Length > 0 ? args[0] : "InitScene");
			var lines = new BlockingCollection<string>();
			new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
			while (!quitRequested)
			{
				string line;
				if (lines.TryTake(out line, (int)(Engine.deltaTime * 1000))) Command(line);
				else if (lines.IsCompleted) break;
				else Engine.Frame();
			}
			PlayerPrefs.Save();
			Environment.Exit(0);
		}

		/// Destroys every object, starts a fresh engine clock with no scheduled work, and clears PlayerPrefs in memory.
		public static void Reset()
		{
			Engine.Reset();
			PlayerPrefs.Clear();
			Resources.Clear();
			Input.EndFrame();
			Physics.clicked = null;
			quitRequested = false;
			SceneManager.current = "";
			lock (output) output.Clear();
			started = false;
			Start();
		}

		static void Start()
		{
			if (started) return;
			started = true;
			foreach (Type t in typeof(Player).Assembly.GetTypes())
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) m.Invoke(null, null);
		}

		/// As SceneManager.LoadScene, then runs a frame.
		public static void LoadScene(string name)
		{
			Start();
			SceneManager.LoadNow(name);
			Engine.Frame();
		}

		public static void Frames(int n)
		{
			Start();
			for (int i = 0; i < n; i++) Engine.Frame();
		}

		/// Runs frames until done() holds or the engine clock has gone on by engineSeconds.
		public static bool RunUntil(Func<bool> done, float engineSeconds)
		{
			Start();
			float end = Engine.time + engineSeconds;
			while (!done())
			{
				if (Engine.time >= end || quitRequested) return false;
				Engine.Frame();
			}
			return true;
		}

		/// One typed command; returns what it printed.
		public static string Command(string line)
		{
			Start();
			int from;
			lock (output) from = output.Length;
			Print("> " + line);
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try { Run(w); }
			catch (Exception e) { Print("ERROR: " + e.Message); }
			lock (output) return output.ToString(from, output.Length - from);
		}

		static void Run(string[] w)
		{
			if (w.Length == 0) return;
			string cmd = w[0];
			if (cmd == "quit") { quitRequested = true; return; }
			if (cmd == "show") { Show(); return; }
			if (cmd == "wait") { RunUntil(() => false, float.Parse(w[1], CultureInfo.InvariantCulture)); return; }
			if (cmd == "key")
			{
				Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
				Engine.Frame();
				return;
			}
			if (cmd != "click" && cmd != "type" && cmd != "slide" && cmd != "send") { Print("unknown command: " + cmd); return; }
			// A path may hold spaces: it is the longest run of words that names an object.
			int n = w.Length;
			GameObject go = null;
			int last = cmd == "click" || cmd == "type" ? w.Length : cmd == "send" ? w.Length - 1 : w.Length - 1;
			for (n = last; n >= 2 && go == null; n--) go = Resolve(string.Join(" ", w, 1, n - 1));
			n++;
			if (go == null) { Print("no such object: " + (w.Length > 1 ? w[1] : "")); return; }
			string rest = string.Join(" ", w, n, w.Length - n);
			if (!go.activeInHierarchy) { Print("not active: " + PathOf(go)); return; }
			if (cmd == "click") Click(go);
			else if (cmd == "type")
			{
				InputField f = go.GetComponent<InputField>();
				f.text = rest;
				f.onEndEdit.Invoke(f.text);
			}
			else if (cmd == "slide") go.GetComponent<Slider>().value = float.Parse(rest, CultureInfo.InvariantCulture);
			else
			{
				string[] r = rest.Split(new[] { ' ' }, 2);
				go.SendMessage(r[0], r.Length > 1 ? r[1] : null, SendMessageOptions.RequireReceiver);
			}
			Engine.Frame();
		}

		static void Click(GameObject go)
		{
			Component[] handlers = go.GetComponents<Component>().Where(c => c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler).ToArray();
			if (handlers.Length == 0)
			{
				Physics.clicked = go;
				Input.mouseDown = true;
				return;
			}
			Selectable s = go.GetComponents<Selectable>().FirstOrDefault();
			if (s != null && !s.interactable) { Print("not interactable: " + PathOf(go)); return; }
			EventSystem.current.SetSelectedGameObject(go, null);
			var data = new PointerEventData(EventSystem.current);
			foreach (Component c in handlers) Handle(() => (c as IPointerDownHandler)?.OnPointerDown(data));
			foreach (Component c in handlers) Handle(() => (c as IPointerUpHandler)?.OnPointerUp(data));
			foreach (Component c in handlers) Handle(() => (c as IPointerClickHandler)?.OnPointerClick(data));
		}

		static void Handle(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static GameObject Resolve(string path)
		{
			if (path.Length == 0) return null;
			GameObject[] all = Engine.Matches(path).ToArray();
			return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
		}

		internal static string PathOf(GameObject go)
		{
			string p = "";
			for (Transform t = go.transform; t != null; t = t.parent) p = "/" + t.name + p;
			return p;
		}

		/// The screen in words: each active Text and InputField with its path, and the active buttons, toggles and sliders.
		static void Show()
		{
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.GetComponents<Component>())
				{
					string p = PathOf(go);
					if (c is Text && ((Text)c).enabled && ((Text)c).text.Length > 0) Print(p + ": " + ((Text)c).text.Replace("\n", "\\n"));
					else if (c is InputField) Print(p + " [input]: " + ((InputField)c).text);
					else if (c is Button) Print(p + " [button" + (((Button)c).interactable ? "" : ", disabled") + "]");
					else if (c is Toggle) Print(p + " [toggle " + (((Toggle)c).isOn ? "on" : "off") + "]");
					else if (c is Slider) Print(p + " [slider " + ((Slider)c).value.ToString(CultureInfo.InvariantCulture) + "]");
				}
			}
		}
	}
}
