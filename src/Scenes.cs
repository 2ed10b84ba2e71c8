using System.Collections.Generic;
using Oblalin.Client;

/// <summary>
/// Scene router: keeps the string parameters for the next scene and asks the running scene
/// (OblalinMonoBehaviour.OblalinUpdate) to load it. Safe to call from the socket thread.
/// </summary>
public static class Scenes {

	public static string currentSceneName = string.Empty;

	private static Dictionary<string, string> parameters = new Dictionary<string, string>();
	private static readonly object sync = new object();

	public static void Load(string sceneName) {
		Load(sceneName, null);
	}

	public static void Load(string sceneName, string paramName, string paramValue) {
		Load(sceneName, new Dictionary<string, string> { { paramName, paramValue } });
	}

	public static void Load(string sceneName, string paramName1, string paramValue1, string paramName2, string paramValue2) {
		Load(sceneName, new Dictionary<string, string> { { paramName1, paramValue1 }, { paramName2, paramValue2 } });
	}

	/// <summary>
	/// The new parameters replace the old ones; null leaves none.
	/// </summary>
	public static void Load(string sceneName, Dictionary<string, string> sceneParams) {
		lock (sync) {
			parameters = sceneParams == null ? new Dictionary<string, string>() : new Dictionary<string, string>(sceneParams);
		}
		OblalinMonoBehaviour.pendingScene = sceneName;
	}

	public static string getParam(string name) {
		lock (sync) {
			string value;
			return parameters.TryGetValue(name, out value) && value != null ? value : string.Empty;
		}
	}
}
