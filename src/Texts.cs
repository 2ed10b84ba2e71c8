using System;
using System.Collections.Generic;

/// <summary>
/// Translations of the chosen language: one "key=value" a line (Resources/Langs/&lt;code&gt;).
/// A key with no translation is its own text.
/// </summary>
public class Texts {

	public static Texts inst = new Texts();

	public string lang = "EN";
	/// <summary>True when the language is written in Latin letters (the menu font has no others).</summary>
	public bool isEngABC = true;

	private Dictionary<string, string> texts = new Dictionary<string, string>();

	/// <summary>
	/// Loads a language file; with replace false its lines are added over the current ones (COMMON).
	/// </summary>
	public void Load(string text, string langCode, bool replace = true) {
		if (replace) {
			texts = new Dictionary<string, string>();
			lang = langCode.ToUpper();
			isEngABC = true;
		}
		foreach (string line in text.Split('\n')) {
			int eq = line.IndexOf('=');
			if (eq <= 0)
				continue;
			string value = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
			texts[line.Substring(0, eq).Trim()] = value;
			if (replace) {
				foreach (char c in value) {
					if (char.IsLetter(c) && c > '\u024F')
						isEngABC = false;
				}
			}
		}
	}

	public string get(string key) {
		return get(key, null);
	}

	/// <summary>
	/// Replaces each [name] in the text with its value.
	/// </summary>
	public string get(string key, Dictionary<string, string> replacements) {
		if (key == null)
			return string.Empty;
		string text;
		if (!texts.TryGetValue(key, out text))
			text = key;
		if (replacements != null) {
			foreach (KeyValuePair<string, string> r in replacements)
				text = text.Replace("[" + r.Key + "]", r.Value);
		}
		return text;
	}
}
