/*
 * After a 2 second delay, moves the object to z = -5 with an elastic ease via iTween, then hides
 * it in MoveComplete.
 */
using UnityEngine;

class BankruptMono : MonoBehaviour {

	public void Bankrupt() {
		iTween.MoveTo(gameObject, iTween.Hash("oncomplete", "MoveComplete", "easetype", "easeInElastic", "position", 
			new Vector3(transform.position.x,transform.position.y, -5f),
			"time", 2.2f, "delay", 2.0f));
	}

	public void MoveComplete()
	{
		gameObject.SetActive (false);
	}
}
