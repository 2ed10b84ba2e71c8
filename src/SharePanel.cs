/*
 * Builds a share panel that lists the messaging apps present on the device and sends an invite
 * through the one tapped. The constructor fixes the candidate names and their Android package
 * names. init keeps the candidates whose package NativeShare reports as present, plus the generic
 * Share entry. invalidateTargets then turns those into prefab rows wired back to onItemClick. An
 * init call made before Start only stores the room id, and Start replays it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

class SharePanel : MonoBehaviour{
	public string shareSubject;
	public string shareText;
	private int _roomID;
	private bool inited;
	string[] targets;
	string[] activeTargets;
	Dictionary<string, string> packagesAndroid;
	public SharePanel() {
		shareSubject = string.Empty;
		shareText = string.Empty;
		// Every name here has a key in the package map below, so the lookups in init find an
		// entry. Names that appear only in the map are never offered.
		targets = new string[]{"Whatsapp", "Messenger", "LINE", "Viber", "Vkontakte", "Instagram", "Telegram", "WeChat", "Facebook", "Discord", "Skype", "Twitter" ,"Share"};
		activeTargets = new string[]{};
		Dictionary<string, string> p = new Dictionary<string, string> ();
		p.Add ("Whatsapp", "com.whatsapp");
		p.Add ("Viber", "com.viber.voip");
		p.Add ("Messenger", "com.facebook.orca");
		p.Add ("Messenger Lite", "com.facebook.mlite");
		p.Add ("Telegram", "org.telegram.messenger");
		p.Add ("Vkontakte", "com.vkontakte.android");
		p.Add ("WeChat", "com.tencent.mm");
		p.Add ("LINE", "jp.naver.line.android");
		p.Add ("LINE Lite", "com.linecorp.linelite");
		p.Add ("Instagram", "com.instagram.android");
		p.Add ("Facebook", "com.facebook.katana");
		p.Add ("Facebook Lite", "com.facebook.lite");
		p.Add ("Discord", "com.discord");
		p.Add ("Skype", "com.skype.raider");
		p.Add ("Skype Lite", "com.skype.m2");
		p.Add ("Hangouts", "com.google.android.talk");
		p.Add ("Twitter", "com.twitter.android");
		// An empty package name marks the system share sheet, with no fixed target app.
		p.Add ("Share", "");
		packagesAndroid = p;
	}
	
	void Start () {
		inited = true;
		Utils.addEventListener (transform.Find ("CloseImage").GetComponent<Image>(), new System.Action<Image>(onClose), UnityEngine.EventSystems.EventTriggerType.PointerDown);
		init (_roomID);
	}

	public void init(int roomID = 0) {
		_roomID = roomID;
		if (!inited)
			return;
		shareSubject = Texts.inst.get ("Come to play") + " " + Texts.inst.get("Oblalin");
		shareText = string.Empty;
		activeTargets = new string[]{};
		List<string> activeT = new List<string> ();
		foreach (string t in targets) {
			string packageName = packagesAndroid[t];
			bool exists = NativeShare.TargetExists(packageName);
			// Adds one diagnostic line per candidate, giving its existence result.
			shareText += t + " EXISTS ?" + exists + " \n ";
			if (exists || t == "Share") {
				activeT.Add (t);
			}

		}
		activeTargets = activeT.ToArray ();
		invalidateTargets ();
	}

	void invalidateTargets () {
		Transform holder = transform.Find ("Panel/Holder");
		// Rows from an earlier init are destroyed before the new set is built.
		foreach (Transform child in holder.transform) {
			GameObject.Destroy(child.gameObject);
		}
		GameObject item = null;
		int counter = 0;
		foreach (string t in activeTargets) {
			item = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SharePlatform"));
			item.name = t;
			SharePlatformMono platform = item.GetComponent<SharePlatformMono>();
			platform.itemID = item.name;
			platform.onItemClick =  onItemClick;
			item.transform.Find ("IconImage").GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Images/invite/" + t);
			item.transform.Find ("Text").GetComponent<Text> ().text = Texts.inst.get (t);
			item.transform.SetParent (holder.transform, false);
			counter++;
		}
	}

	public void onItemClick(string target) {
		Utils.trace ("CLICKED: " +target);
		string packageName = packagesAndroid[target];
		// The package is checked again at click time. If the app is gone, the click only logs an
		// error and the panel stays open.
		if (packageName == string.Empty || NativeShare.TargetExists(packageName)) {
			NativeShare ns = new NativeShare ();
			string hash = "room" + _roomID + "";
			// With no room id the invite carries an empty code. Otherwise "room" plus the id, e.g.
			// room42, is passed through SimpleCrypto.Crypt.
			string encoded = _roomID != 0 ? SimpleCrypto.Crypt(hash) : string.Empty;
			string message = shareSubject + " https://game.example/inv/" + encoded;
			ns.SetText (message);
			if(packageName != string.Empty)
				ns.SetTarget(packageName);
			ns.Share ();
			gameObject.SetActive (false);
		} else {
			Utils.trace("[ERROR] Package does not exist");
		}
	}

	void onClose(Image target) {
		gameObject.SetActive (false);
	}
		
	void Update () {
		
	}
}
