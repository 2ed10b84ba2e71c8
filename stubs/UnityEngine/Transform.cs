// Stands in for UnityEngine.Transform and RectTransform: the object tree, with positions, rotations and scales as plain values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			// World position here is only the parent's world position plus localPosition. Unity
			// also applies the parent's rotation and scale, so rotated or scaled parents give
			// different results in this stub.
			get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
			set { localPosition = parentValue == null ? value : value - parentValue.position; }
		}
		public Vector3 eulerAngles
		{
			get { return parentValue == null ? localEulerAngles : parentValue.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentValue == null ? value : value - parentValue.eulerAngles; }
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) return;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy;
			Vector3 pos = position, rot = eulerAngles;
			if (parentValue != null) parentValue.children.Remove(this);
			else Engine.roots.Remove(go);
			parentValue = p;
			if (p != null) { p.children.Add(this); go.isAsset = p.gameObject.isAsset; }
			else if (!go.isAsset) Engine.roots.Add(go);
			if (worldPositionStays) { position = pos; eulerAngles = rot; }
			Engine.ActiveChanged(go, was);
		}

		/// A relative path; inactive children count. A missing part is made there, as the scene would have held it.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null)
				{
					// Missing path parts are created here. Unity's Find returns null when no child
					// matches.
					next = new GameObject(part, t.gameObject.isAsset).transform;
					next.SetParent(t, false);
				}
				t = next;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 offsetMin, offsetMax;
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			// Only sizeDelta changes here and inset is ignored. Unity also sets the anchors and
			// the position against the given edge.
			if (edge == Edge.Left || edge == Edge.Right) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}
}
