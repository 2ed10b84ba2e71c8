using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class SharePlatformMono : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public string itemID {get;set;}
	public Action<string> onItemClick;

	void Start () { 

	}
	
	public void OnPointerDown (PointerEventData eventData) {

	}

	public void OnPointerUp (PointerEventData eventData) {
		Debug.Log ("ON POINTER UP " + this.itemID + ":" + eventData.delta.x + " <> " + eventData.delta.y);
		// Treats a release as a click only if no drag is under way and the pointer moved at most
		// 2.5 units in either axis in its last frame, so drags in a scroll list do not trigger a share.
		if (!eventData.dragging && Math.Abs (eventData.delta.x) <= 2.5 && Math.Abs (eventData.delta.y) <= 2.5) {
			if (this.onItemClick == null) {
				Utils.trace("[ERROR] cant find onItemClick for " + itemID);
				return;
			}
			this.onItemClick(itemID);
		}
	}
}
