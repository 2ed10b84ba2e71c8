/*
 * On Start, sets the attached Text to Texts.inst.get(keyText), uppercased when makeUppercase is
 * set; an empty key leaves it as is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TranslateText : MonoBehaviour
{
	public bool makeUppercase = false;

	public string keyText = string.Empty;

	void Start () {

		if (keyText != string.Empty) {
			string text = Texts.inst.get(keyText);
			if (makeUppercase) {
				text = text.ToUpper ();
			}
			GetComponent<Text> ().text = text;
		}
	}
}
