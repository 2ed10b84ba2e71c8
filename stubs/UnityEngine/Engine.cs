// Stands in for the Unity player loop: the engine clock, the object registry, messages, coroutines, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static bool creatingAsset;
		/// <summary>
		/// Each Frame adds exactly deltaTime to time, a fixed 1/30 of a second. Unity's deltaTime
		/// is instead the measured length of the last frame.
		/// </summary>
		internal static float time, deltaTime = 1f / 30f;
		internal static int frameCount, mainThread = Thread.CurrentThread.ManagedThreadId;
		internal static string pendingScene;
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeItem> invokes = new List<InvokeItem>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		internal static List<Task> webTasks = new List<Task>();
		static Stopwatch real = Stopwatch.StartNew();
		static TimeSpan lastFrame;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly object[] noArgs = new object[0];

		class InvokeItem { public MonoBehaviour owner; public string method; public float due, rate; }

		internal static bool OnMainThread { get { return Thread.CurrentThread.ManagedThreadId == mainThread; } }

		/// As in Unity, the engine's objects belong to the main thread.
		internal static void MainThreadOnly(string what)
		{
			if (!OnMainThread) throw new InvalidOperationException(what + " can only be called from the main thread.");
		}

		internal static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear();
			lock (webTasks) webTasks.Clear();
			time = 0; frameCount = 0; pendingScene = null;
			mainThread = Thread.CurrentThread.ManagedThreadId;
		}

		// ---- objects ----
		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			var stack = new Stack<Transform>();
			stack.Push(go.transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (t.destroyed) continue;
				yield return t.gameObject;
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject r in roots.ToArray())
				foreach (GameObject go in Tree(r).ToArray()) yield return go;
		}

		internal static IEnumerable<GameObject> Matches(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in AllObjects())
			{
				if (go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!rooted || t.parent == null)) yield return go;
			}
		}

		internal static GameObject MakePath(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			GameObject first = (rooted ? roots.Where(r => !r.destroyed) : AllObjects()).FirstOrDefault(g => g.name == parts[0])
				?? new GameObject(parts[0], false);
			return parts.Length == 1 ? first : first.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
				{
					Component c = go.FindComponent(type);
					if (c != null) return c;
				}
			// When no active object has the component, this stub makes one and returns it. It
			// reuses an active object named after the type, else it creates a new one. Unity's
			// FindObjectOfType returns null in that case.
			if (!GameObject.CanAdd(type)) return null;
			GameObject holder = AllObjects().FirstOrDefault(g => g.name == type.Name && g.activeInHierarchy) ?? new GameObject(type.Name, false);
			return holder.AddComponent(type);
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is Component)
			{
				Component c = (Component)original;
				GameObject copy = (GameObject)Clone(c.gameObject, parent);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			GameObject g = original as GameObject;
			if (g == null) return original.MemberwiseCopy();
			var map = new Dictionary<Object, Object>();
			GameObject top = CopyTree(g, map);
			top.name = g.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			foreach (GameObject go in Tree(top)) go.isAsset = false;
			roots.Add(top);
			if (parent != null) top.transform.SetParent(parent, false);
			if (top.activeInHierarchy) ActiveChanged(top, false);
			return top;
		}

		static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(g.name, true) { tag = g.tag, activeSelfValue = g.activeSelfValue };
			map[g] = copy;
			map[g.transform] = copy.transform;
			Transform ft = g.transform, tt = copy.transform;
			tt.localPosition = ft.localPosition; tt.localEulerAngles = ft.localEulerAngles; tt.localScale = ft.localScale;
			foreach (Component c in g.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.gameObject = copy;
					copy.components.Add(nc);
					map[c] = nc;
				}
			foreach (Transform child in ft.children.ToArray())
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.parentValue = tt;
				tt.children.Add(cc.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					Type ft = f.FieldType;
					// Private fields are copied along with public ones, with no check for
					// SerializeField. Unity's Instantiate carries over only public fields and
					// SerializeField fields.
					if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray || ft.IsSerializable)
						f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		// A serialized value as Unity copies it: objects of the copied tree point at their copies, arrays and
		// [Serializable] classes are copied with their contents.
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o;
			if (v is Object) return map.TryGetValue((Object)v, out o) ? o : v;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			// Lists and other collections that are not arrays come back as the same reference, so
			// a clone shares them with its original. Unity gives the clone its own copy of a
			// serialized List.
			if (v == null || v is string || v.GetType().IsValueType || !v.GetType().IsSerializable || v is System.Collections.IEnumerable) return v;
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}

		// ---- lifecycle ----
		static MethodInfo Method(Type type, string name, int args)
		{
			var key = (type, name, args);
			MethodInfo m;
			lock (methods)
			{
				if (methods.TryGetValue(key, out m)) return m;
				for (Type t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				methods[key] = m;
			}
			return m;
		}

		internal static object Call(Component c, string name) { return Call(c, name, noArgs); }

		internal static object Call(Component c, string name, object[] args)
		{
			MethodInfo m = Method(c.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static bool Send(Component c, string name, object value)
		{
			MethodInfo m = Method(c.GetType(), name, 1);
			if (m != null)
			{
				object arg = value;
				Type pt = m.GetParameters()[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg))
					try { arg = Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture); } catch (Exception) { }
				Call(c, name, new[] { arg });
				return true;
			}
			if (Method(c.GetType(), name, 0) == null) return false;
			Call(c, name);
			return true;
		}

		static void Wake(Behaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour) behaviours.Add((MonoBehaviour)b);
				Call(b, "Awake");
			}
			if (b.enabledValue && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				Call(b, "OnEnable");
			}
		}

		static void Disable(Behaviour b)
		{
			if (!b.onEnableCalled) return;
			b.onEnableCalled = false;
			Call(b, "OnDisable");
		}

		internal static void Added(Component c)
		{
			if (c is Behaviour && !c.gameObject.isAsset) Wake((Behaviour)c);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now) return;
			foreach (GameObject g in Tree(go).ToArray())
				foreach (Component c in g.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null) continue;
					if (now) Wake(b);
					else
					{
						Disable(b);
						coroutines.RemoveAll(co => co.owner == b);
					}
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
			if (b.enabledValue) Wake(b); else Disable(b);
		}

		internal static void QueueDestroy(Object obj, float t) { doomed.Add(new KeyValuePair<Object, float>(obj, time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			Component comp = obj as Component;
			if (comp is Transform) obj = comp.gameObject;
			else if (comp != null)
			{
				if (comp is Behaviour) { Disable((Behaviour)comp); if (((Behaviour)comp).awoken) Call(comp, "OnDestroy"); }
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null) { obj.destroyed = true; return; }
			GameObject[] tree = Tree(go).ToArray();
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour) Disable((Behaviour)c);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour && ((Behaviour)c).awoken) Call(c, "OnDestroy");
			Transform p = go.transform.parentValue;
			if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			MainThreadOnly("StartCoroutine");
			var co = new Coroutine { owner = owner, routine = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == owner && (routine == null || co.routine == routine)) { co.done = true; coroutines.Remove(co); }
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; break; }
				IEnumerator top = co.stack.Peek();
				object cur;
				try
				{
					if (!top.MoveNext()) { co.stack.Pop(); continue; }
					cur = top.Current;
				}
				catch (Exception e) { Debug.LogException(e); co.done = true; break; }
				if (cur is IEnumerator && !(cur is CustomYieldInstruction)) { co.stack.Push((IEnumerator)cur); continue; }
				co.wait = cur;
				co.readyFrame = frameCount + 1;
				if (cur is WaitForSeconds) co.waitUntil = time + ((WaitForSeconds)cur).seconds;
				return;
			}
			coroutines.Remove(co);
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			// A WaitForSeconds is tested before the frame check below. So a coroutine that yields
			// WaitForSeconds(0) from Update has time >= waitUntil, since time is unchanged within
			// a frame, and it resumes in that same frame's pass. Unity resumes it on a later frame
			// at the earliest.
			if (w is WaitForSeconds) return time >= co.waitUntil;
			if (frameCount < co.readyFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (co.owner == null) { coroutines.Remove(co); continue; }
				if (endOfFrame || Ready(co)) Step(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float t, float rate)
		{
			invokes.Add(new InvokeItem { owner = owner, method = method, due = time + t, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		// ---- the frame ----
		internal static void Frame()
		{
			Pace();
			time += deltaTime;
			frameCount++;
			Debug.FlushMainThreadLogs();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && !b.started && b.enabledValue && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					object r = Call(b, "Start");
					if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
				}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.enabledValue && b.gameObject.activeInHierarchy) Call(b, "Update");
			foreach (InvokeItem i in invokes.ToArray())
			{
				if (i.owner == null) { invokes.Remove(i); continue; }
				if (i.due > time) continue;
				if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
				// With a null value, Send passes null to a one-parameter method of that name if
				// the type has one, and only otherwise calls the parameterless one. Unity's Invoke
				// calls only methods without parameters.
				Send(i.owner, i.method, null);
			}
			RunCoroutines(false);
			Input.EndFrame();
			RunCoroutines(true);
			foreach (var d in doomed.ToArray())
				if (d.Value <= time) { doomed.Remove(d); DestroyNow(d.Key); }
			behaviours.RemoveAll(b => b.destroyed);
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				SceneManagement.SceneManager.LoadNow(s);
			}
			Debug.FlushMainThreadLogs();
		}

		/// The engine clock runs ahead of real time, but web requests and socket replies arrive in real time:
		/// each frame takes at least a millisecond, and a frame with a web request in flight waits for it a little.
		static void Pace()
		{
			TimeSpan now = real.Elapsed;
			if (now - lastFrame < TimeSpan.FromMilliseconds(1)) Thread.Sleep(1);
			Task[] pending;
			lock (webTasks) { webTasks.RemoveAll(t => t.IsCompleted); pending = webTasks.ToArray(); }
			if (pending.Length > 0) Task.WaitAny(pending, 20);
			lastFrame = real.Elapsed;
		}
	}

	public partial class Object
	{
		internal Object MemberwiseCopy() { return (Object)MemberwiseClone(); }
	}
}
