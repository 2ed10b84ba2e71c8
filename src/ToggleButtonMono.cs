/*
 * A button that swaps its Image between two sprites as it toggles, optionally hiding its parent on
 * each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButtonMono : MonoBehaviour {
	public Sprite selectedState;
	public Sprite mainState;
	public bool closeParentOnClick = true;
	private bool _selected = false;

	public bool selected {
		get	{ return _selected; }
		set {
			this._selected = value;
			// Setting selected always refreshes the sprite, so other code can change the look
			// without a click.
			GetComponent<Image> ().sprite = _selected ? selectedState : mainState;
		}
	}

	// Use this for initialization
	void Start () {
		Button btn = GetComponent<Button> ();
		btn.onClick.AddListener (delegate {
   			onClick ();
		});
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void onClick () {
		selected = !selected;
		GetComponent<Image> ().sprite = selected ? selectedState : mainState;
		if (closeParentOnClick)
			gameObject.transform.parent.gameObject.SetActive (false);
	}
}
