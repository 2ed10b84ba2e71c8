/*
 * Reports a release on a board item through onBoardItemClick, passing its boardID. The empty
 * pointer-down handler is what lets Unity deliver the pointer-up event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;


public class BoardItemMono : MonoBehaviour, IPointerDownHandler,IPointerUpHandler {
	public Action<string> onBoardItemClick;
	
	 public string boardID { get; set; }
	// Use this for initialization
	void Start () {
		
	}
	

	
	#region IPointerDownHandler implementation

	public void OnPointerDown (PointerEventData eventData)
	{
	}

	#endregion


	#region IPointerUpHandler implementation

	public void OnPointerUp (PointerEventData eventData)
	{
			// A release with more than 5 pixels of horizontal delta counts as a drag and is
			// ignored.
			if (Math.Abs (eventData.delta.x) <= 5f) {
					if (this.onBoardItemClick == null) {
				Utils.trace ("[ERROR] cant find onBoardItemClick for " + this.boardID);
							return;
					}
					this.onBoardItemClick (this.boardID);
			}
	}

	#endregion
}
