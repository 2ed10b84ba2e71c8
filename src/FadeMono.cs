/*
 * Plays a one-shot floating label. FadeIn fades the first child image and text in over 1 s while
 * drifting toward x = 0. After a 0.6 s delay, FadeOut fades them over 0.35 s, drifts further and
 * scales to 2x, then destroys the object. FadeIn starts the sequence, and FadeInComplete chains
 * FadeOut.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class FadeMono : MonoBehaviour
{	
	public FadeMono()
	{

	}

	public void FadeOut()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "oncomplete", "FadeOutComplete", "delay", 0.6f, "time", 0.35f, "easetype", "linear", "onupdate", "setAlpha"));
		// x moves toward zero by a seventh of its value, so x = 70 becomes 60; y is kept and z is
		// set to 0.
		iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(transform.position.x-transform.position.x/7.0f, transform.position.y, 0.0f), "time", 1f,"delay",0.6f));
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(2.0f, 2.0f), "time", 0.5f, "delay", 0.6f, "easetype","linear"));
	}


	public void FadeIn()
	{
		setAlpha(0);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "oncomplete", "FadeInComplete", "time", 1f, "onupdate", "setAlpha"));
		// x moves toward zero by a tenth, so x = 70 becomes 63.
		iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(transform.position.x-transform.position.x/10.0f, transform.position.y, 0.0f), "time", 1f));
	}

	public void FadeInComplete()
	{
		FadeOut();
	}

	public void FadeOutComplete()
	{
		// Destroying the object ends the sequence, so a FadeMono cannot be faded in twice.
		Destroy(this.gameObject);
	}

	public void setAlpha(float newAlpha)
	{
		var img = GetComponentInChildren<Image>();
		img.color=new Color(img.color.r, img.color.g, img.color.b, newAlpha);

		var text=GetComponentInChildren<Text>();
		text.color=new Color(text.color.r, text.color.g,text.color.b, newAlpha);
	}
	
}
