using UnityEngine;

/// <summary>
/// Places an element at a point given as a share of the full screen, one point per view.
/// </summary>
public class PositionRatioFull : MonoBehaviour {

	public Vector2 ratio2D;
	public Vector2 ratio3D;

	public void setPos(bool is3D) {
		Vector2 ratio = is3D ? ratio3D : ratio2D;
		transform.position = new Vector3(Screen.width * ratio.x, Screen.height * ratio.y, transform.position.z);
	}
}
