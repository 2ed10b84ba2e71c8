/*
 * Shows a chat balloon that fades in with a message, holds it, then fades out and hides itself.
 * The fades are iTween value tweens that call setAlpha on each update. FadeIn cuts the text to 40
 * characters and fades in over 0.5 s. FadeInComplete then starts FadeOut, which waits 2 s, fades
 * over 0.5 s and deactivates the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class ChatBaloonMono : MonoBehaviour
{
	bool isPlaying=false;	
	public ChatBaloonMono()
	{

	}

	public void FadeOut()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "oncomplete", "FadeOutComplete", "delay", 2.0f, "time", 0.5f, "easetype", "linear", "onupdate", "setAlpha"));
	}


	public void FadeIn(string text)
	{
		if(gameObject.activeSelf)
		{
			// Stopping the running tween keeps a pending fade-out from hiding a balloon that is
			// being reused for new text.
			iTween.Stop(gameObject);
		}
		var label = GetComponentInChildren<Text>();
		label.text=Utils.truncateText(text, 40);
		this.gameObject.SetActive(true);
		setAlpha(0);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "oncomplete", "FadeInComplete", "time", 0.5f, "onupdate", "setAlpha"));

	}

	public void FadeInComplete()
	{
		FadeOut();
	}

	public void FadeOutComplete()
	{
		this.gameObject.SetActive(false);
	}

	public void setAlpha(float newAlpha)
	{
		var img = GetComponent<Image>();
		// Only alpha is replaced, so the colours set on the image and the child text stay as they
		// are.
		img.color=new Color(img.color.r, img.color.g, img.color.b, newAlpha);

		var text=GetComponentInChildren<Text>();
		text.color=new Color(text.color.r, text.color.g,text.color.b, newAlpha);
	}
	
}
