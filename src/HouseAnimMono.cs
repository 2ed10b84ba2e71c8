/*
 * Raises or sinks a house or hotel model along local z using an iTween value tween that calls
 * setPos. Objects named "Hotel" use depth -6 and all others use -3. show moves from that depth to
 * toZ in 0.5 s, or instantly when set2DHouse is set, and then applies a fixed rotation. hide moves
 * from 0 to the depth and destroys the object. playing is true while a tween runs; count is set
 * true by show and false by hide.
 */
using UnityEngine;

class HouseAnimMono : MonoBehaviour
{
	float HOUSE_DEEP=-3;
	float HOTEL_DEEP=-6;
	public bool playing;
	public bool count;
	bool set2DHouse=false;
	
	public HouseAnimMono()
	{
	}

	public void hide()
	{
		transform.localPosition=new Vector3(transform.localPosition.x,transform.localPosition.y,0f);
		playing=true;
		count=false;
		float newZ=(gameObject.name=="Hotel")?HOTEL_DEEP:HOUSE_DEEP;
		
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", newZ, "oncomplete", "OnHideComplete", "time", 0.5f, "onupdate", "setPos"));
	}
	
	public void show(float toZ=0,bool set2DHouse=false)
	{
		this.set2DHouse=set2DHouse;
		
		transform.localPosition=new Vector3(transform.localPosition.x,transform.localPosition.y,-3f);
		playing=true;
		count=true;
		
		float newZ=(gameObject.name=="Hotel")?HOTEL_DEEP:HOUSE_DEEP;
		
		// With set2DHouse the time is 0, so the model jumps to toZ before being rotated in
		// OnShowComplete.
		iTween.ValueTo(gameObject, iTween.Hash("from", newZ, "to", toZ, "oncomplete", "OnShowComplete", 
		                                       "time", (set2DHouse)?0:0.5f, "onupdate", "setPos"));
	}

	public void setPos(float newZ)
	{
		transform.localPosition = new Vector3(this.transform.localPosition.x,this.transform.localPosition.y,newZ);
	}

	public void OnShowComplete()
	{
		playing=false;
		if(set2DHouse)
		{
			gameObject.transform.localEulerAngles=new Vector3(13.59f, 26.93f, 90.0f);
		}
	}

	public void OnHideComplete()
	{
		playing=false;
		Destroy(gameObject);
	}


}
