// Stands in for UnityEngine.SceneManagement: loading a scene without scene files (its script on the root "Scripts").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// Scenes whose script is named otherwise.
		static readonly Dictionary<string, string> scripts = new Dictionary<string, string> {
			{ "DesktopRoomsScene", "ShowRoomsSceneDesktop" },
		};

		internal static string current = "";

		/// As in Unity, the scene changes at the end of the frame.
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

		/// Destroys every root not kept by DontDestroyOnLoad, makes the objects the scene's scripts enumerate, then puts the
		/// scene's script on the root "Scripts".
		internal static void LoadNow(string sceneName)
		{
			foreach (GameObject go in Engine.roots.ToArray())
				if (!go.keepOnLoad) Engine.DestroyNow(go);
			current = sceneName;
			SceneObjects.Make(sceneName);
			Type script = ScriptType(scripts.TryGetValue(sceneName, out string s) ? s : sceneName);
			GameObject holder = Engine.roots.FirstOrDefault(r => r.name == "Scripts" && !r.keepOnLoad && !r.destroyed) ?? new GameObject("Scripts", false);
			if (script != null) holder.GetComponent(script);
			else Debug.LogWarning("No script for scene " + sceneName);
		}

		internal static Type ScriptType(string name)
		{
			Type t = SceneObjects.ComponentType(name);
			return t != null && typeof(MonoBehaviour).IsAssignableFrom(t) ? t : null;
		}
	}
}
