/*
 * Fades the first child Image and Text in over 0.5 s, then out again after a 2 s delay, with
 * iTween calling setAlpha by name on each step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

class StatusMono : MonoBehaviour{
	void Start () {
		this.setAlpha (0);
	}

	public void FadeOut () {
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1f, "to", 0f, "oncomplete", "FadeOutComplete", "delay", 2f, "time", .5f, "easetype", iTween.EaseType.linear, "onupdate", "setAlpha"));
	}
	public void FadeIn () {
		gameObject.SetActive (true);
		setAlpha (0);
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "oncomplete", "FadeInComplete", "time", .5f, "onupdate", "setAlpha"));
	}
	public void FadeInComplete () {
		FadeOut ();
	}

	public void FadeOutComplete () {
		gameObject.SetActive (true);
	}
	public void setAlpha(float newAlpha) {
		Image img = this.GetComponentInChildren<Image> ();
		// Only alpha changes; the existing RGB values are kept.
		img.color = new Color (img.color.r, img.color.g, img.color.b, newAlpha);
		Text text = this.GetComponentInChildren<Text> ();
		text.color = new Color (text.color.r, text.color.g, text.color.b, newAlpha);

	}

	}
