using UnityEngine;

/// <summary>
/// A UI element's place in the 2D view and in the 3D view; set2D/set3D move it there.
/// </summary>
public class Position2D : MonoBehaviour {

	public Vector3 position2D;
	public Vector3 position3D;

	public void set2D() {
		transform.localPosition = position2D;
	}

	public void set3D() {
		transform.localPosition = position3D;
	}

	public void setView(bool is3D) {
		if (is3D)
			set3D();
		else
			set2D();
	}
}
