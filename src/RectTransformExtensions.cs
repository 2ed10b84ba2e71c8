using UnityEngine;

/// <summary>
/// Size helpers for RectTransform (the size is its sizeDelta).
/// </summary>
public static class RectTransformExtensions {

	public static Vector2 GetSize(this RectTransform rt) {
		return rt.sizeDelta;
	}

	public static float GetWidth(this RectTransform rt) {
		return rt.sizeDelta.x;
	}

	public static void SetSize(this RectTransform rt, Vector2 size) {
		rt.sizeDelta = size;
	}

	public static void SetHeight(this RectTransform rt, float height) {
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
	}
}
