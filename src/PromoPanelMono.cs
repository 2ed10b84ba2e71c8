/*
 * Shows a promo by activating the parent object, filling the title, message and button texts, and
 * loading the image only when one is wanted. OK either shares the stored action text through the
 * native share sheet or opens it as a URL, and both OK and the close image then hide the parent.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The promo popup of the menu: two lines of text, an optional image and a button that opens or shares the promo's link.
/// </summary>
class PromoPanelMono : MonoBehaviour {
	/// <summary>
	/// It starts empty so that OK without a link or share only closes.
	/// </summary>
	private string action = string.Empty;
	private bool isShareLink;

	void Start () {
		// The close image reacts on pointer down, not on a full click.
		Utils.addEventListener (transform.Find ("CloseImage").GetComponent<Image>(), new System.Action<Image>(onClose), UnityEngine.EventSystems.EventTriggerType.PointerDown);
		transform.Find ("OkButton").GetComponent<Button>().onClick.AddListener(delegate {
			onOK ();
		});
	}

	public void onShow (string imageURL, string line1, string line2, string buttonText, string action, string platformAndroid, string platformApple, string appVersion, string appID, bool isImage, bool isShareLink) {
		this.action = action;
		this.isShareLink = isShareLink;
		gameObject.transform.parent.gameObject.SetActive (true);
		transform.Find ("TitleText").GetComponent<Text> ().text = line1;
		transform.Find ("MessageText").GetComponent<Text> ().text = line2;
		transform.Find ("OkButton").GetComponentInChildren<Text> ().text = buttonText;
		transform.Find ("Image").gameObject.SetActive (isImage);
		if (isImage) {
			transform.Find ("Image").GetComponent<LoadImage> ().load (imageURL);
		}
	}

	void onOK () {
		if (isShareLink) {
			new NativeShare ().SetText (action).Share ();
		} else if (action != string.Empty) {
			Application.OpenURL (action);
		}
		onClose ();
	}

	/// <summary>
	/// The Image parameter fits the close image's listener, and its null default lets onOK call it
	/// directly.
	/// </summary>
	void onClose (Image img = null) {
		gameObject.transform.parent.gameObject.SetActive (false);
	}
}
