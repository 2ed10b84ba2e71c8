/*
 * A countdown bar. start shows it at full scale and shrinks its x scale linearly to 0 over the
 * given seconds. iTween then calls OnComplete, which raises onComplete if one is set. clear stops
 * the tween and hides the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GreenBarMono : MonoBehaviour
{
	private float greenBarWidth;
	public Action onComplete;

	public GreenBarMono()
	{
	}
	

	// Use this for initialization
	void Start()
	{
		greenBarWidth=GetComponent<RectTransform>().GetWidth();
		Debug.Log("Bar width "+greenBarWidth);
	}
	
	public void start(float timeSecs)
	{
		gameObject.SetActive(true);
		// The scale is reset first, so a restart always begins full.
		gameObject.transform.localScale=new Vector3(1,1,1);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0,1,1), "oncomplete", "OnComplete", "time", timeSecs, "easetype","linear"));
	}

	public void clear()
	{
		iTween.Stop(gameObject);
		gameObject.SetActive(false);
	}

	private void OnComplete()
	{
		Debug.Log("Bar completed");
		if(onComplete!=null)
			onComplete();
	}

	void Update()
	{
	}
	
}
