/*
 * Shows a seasonal promo board until the player dismisses it. show picks Christmas in December or
 * Helloween in October. It closes the parent panel and returns false when IAP is off, no promo
 * applies, or OK was already pressed for this promo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

class ThemedBoardPanelMono : MonoBehaviour{
	private ModelLocator _model = ModelLocator.getInstance();
	public string promoID = string.Empty;
	void Start () {
		Utils.addEventListener (transform.Find ("CloseImage").GetComponent<Image>(), new System.Action<Image>(onClose), UnityEngine.EventSystems.EventTriggerType.PointerDown);
		transform.Find ("TitleText").GetComponent<Text>().text = Texts.inst.get ("PROMO");
		transform.Find ("OkButton").GetComponent<Button>().onClick.AddListener(delegate {
			onOK ();
		});
	}

	void onOK () {
		// The promo id is the PlayerPrefs key, so show skips this promo from then on. OnlineScene
		// is then loaded.
		PlayerPrefs.SetString (this.promoID, "hidden");
		Scenes.Load ("OnlineScene");
		this.onClose ();
	}

	public bool show () {
		if (!Config.ENABLE_IAP) {
			onClose();
			return false;
		}
		DateTime now = DateTime.Now;
		this.promoID = now.Month == 12 ? "Christmas" : now.Month == 10 ? "Helloween" : "";
		if (this.promoID == string.Empty) {
			onClose ();
			return false;
		}
		if (PlayerPrefs.GetString (this.promoID, string.Empty) == "hidden") {
			onClose ();
			return false;
		}
		gameObject.transform.parent.gameObject.SetActive (true);
		Dictionary <string, string > replacements = new Dictionary<string, string>();
		replacements.Add("board", this.promoID);
		transform.Find ("MessageText").GetComponent<Text> ().text = Texts.inst.get ("Check out our new [board] themed game board. It is awesome", replacements);
		try{
			transform.Find ("Image").GetComponent<Image>().sprite = Resources.Load<Sprite> ("Images/boards/"+this.promoID+"Board");
		}catch(System.Exception){}
		return true;
	}

	void onClose(Image img = null) {
		gameObject.transform.parent.gameObject.SetActive (false);
	}
}
