using UnityEngine;

/// <summary>
/// The free-parking money sign on the board: show turns it up, hide lays it down again.
/// </summary>
public class RotateTabelaMono : MonoBehaviour {

	public Vector3 shownRotation = new Vector3(0, 0, 0);
	public Vector3 hiddenRotation = new Vector3(90, 0, 0);
	public float time = 0.5f;

	public void show() {
		iTween.RotateTo(gameObject, iTween.Hash("rotation", shownRotation, "islocal", true, "time", time));
	}

	public void hide() {
		iTween.RotateTo(gameObject, iTween.Hash("rotation", hiddenRotation, "islocal", true, "time", time));
	}
}
