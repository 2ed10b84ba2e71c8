/*
 * Runs a rankings panel with four tabs: top 100, daily, weekly and monthly, starting on weekly.
 * Start sets the label texts, wires the tab buttons to onHeaderClick and marks init done, then
 * runs any show that arrived earlier. A tab change, or the first show, calls loadList, which
 * clears the rows, requests JSON for the tab and hands the array to invalidateList to build one
 * prefab row per player. onHeaderClick keeps the tab toggles exclusive.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleLongJSON;
using Elnovex;

class Top100Mono : MonoBehaviour {

	private bool listLoaded = false;

	public GameObject closeImage;
	GameObject holder;
	Button top100Btn;
	Button dailyBtn;
	Button weeklyBtn;
	Button monthlyBtn;
	GameObject eloText;
	GameObject winsText;
	bool inited;
	bool showAfterInit;
	private ModelLocator _model = ModelLocator.getInstance();
	/// <summary>
	/// This must match one of the tab ids in onHeaderClick. It is both the initial tab and the
	/// filter for late responses.
	/// </summary>
	string currentTab = "weekly";
	void Start () {
		Utils.addEventListener (closeImage.GetComponent<Image>(), new System.Action<Image>(onClose), UnityEngine.EventSystems.EventTriggerType.PointerDown);
		holder = transform.Find ("Content/HolderImage").gameObject;
		transform.Find ("Text").GetComponent<Text> ().text = Texts.inst.get ("RANKINGS");
		transform.Find ("TitleBar/PlayerText").GetComponent<Text> ().text = Texts.inst.get ("Player");
		eloText = Utils.FindInactiveGameObject (transform.Find ("TitleBar").gameObject, "ELO Text");
		winsText = Utils.FindInactiveGameObject (transform.Find ("TitleBar").gameObject, "WinsText");
		Utils.addEventListener (transform.Find ("TitleBar/ELO Text").GetComponent<Text>(), new System.Action<Text>(onELOClick), UnityEngine.EventSystems.EventTriggerType.PointerDown);
		// The ELO header starts hidden because the initial weekly tab shows wins.
		eloText.SetActive (false);
		winsText.GetComponent<Text> ().text = Texts.inst.get ("Wins");

		top100Btn = transform.Find ("Top100Button").GetComponent<Button> ();
		top100Btn.GetComponentInChildren<Text> ().text = Texts.inst.get ("TOP 100");
		top100Btn.GetComponent<ToggleButtonMono> ().selected = false;
		Utils.addEventListener (top100Btn, new System.Action<Button>(delegate(Button btn) {
			onHeaderClick("top100");
			if (!top100Btn.GetComponent<ToggleButtonMono> ().selected) {
				top100Btn.GetComponent<ToggleButtonMono> ().selected = true;
			}
		}), UnityEngine.EventSystems.EventTriggerType.PointerDown);

		dailyBtn = transform.Find ("TopDailyButton").GetComponent<Button>();
		dailyBtn.GetComponent<ToggleButtonMono> ().selected = false;
		dailyBtn.GetComponentInChildren<Text> ().text = Texts.inst.get ("TOP TODAY");
		Utils.addEventListener (dailyBtn, new System.Action<Button>(delegate(Button btn) {
			onHeaderClick("daily");
			if (!dailyBtn.GetComponent<ToggleButtonMono> ().selected) {
				dailyBtn.GetComponent<ToggleButtonMono> ().selected = true;
			}
		}), UnityEngine.EventSystems.EventTriggerType.PointerDown);

		weeklyBtn = transform.Find ("TopWeeklyButton").GetComponent<Button>();
		weeklyBtn.GetComponentInChildren<Text> ().text = Texts.inst.get ("TOP WEEKLY");
		// Weekly starts selected to match currentTab.
		weeklyBtn.GetComponent<ToggleButtonMono> ().selected = true;
		Utils.addEventListener (weeklyBtn, new System.Action<Button>(delegate(Button btn) {
			onHeaderClick("weekly");
			if (!btn.GetComponent<ToggleButtonMono> ().selected) {
				btn.GetComponent<ToggleButtonMono> ().selected = true;
			}
		}), UnityEngine.EventSystems.EventTriggerType.PointerDown);

		monthlyBtn = transform.Find ("TopMonthlyButton").GetComponent<Button>();
		monthlyBtn.GetComponentInChildren<Text> ().text = Texts.inst.get ("TOP MONTHLY");
		monthlyBtn.GetComponent<ToggleButtonMono> ().selected = false;
		Utils.addEventListener (monthlyBtn, new System.Action<Button>(delegate(Button btn) {
			onHeaderClick("monthly");
			if (!monthlyBtn.GetComponent<ToggleButtonMono> ().selected) {
				monthlyBtn.GetComponent<ToggleButtonMono> ().selected = true;
			}
		}), UnityEngine.EventSystems.EventTriggerType.PointerDown);

		this.inited = true;
		if (this.showAfterInit)
			this.show ();
	}

	void deselectAll() {
		this.top100Btn.GetComponent<ToggleButtonMono>().selected = false;
		this.dailyBtn.GetComponent<ToggleButtonMono>().selected = false;
		this.weeklyBtn.GetComponent<ToggleButtonMono>().selected = false;
		this.monthlyBtn.GetComponent<ToggleButtonMono>().selected = false;
	}

	void onHeaderClick(string id) {
		// Clicking the active tab returns early, so nothing reloads.
		if (this.currentTab == id)
			return;
		this.deselectAll ();
		this.currentTab = id;
		switch (id) {
			case "top100":
					this.top100Btn.GetComponent<ToggleButtonMono> ().selected = true;
					break;
			case "daily":
					this.dailyBtn.GetComponent<ToggleButtonMono> ().selected = true;
					break;
			case "weekly":
					this.weeklyBtn.GetComponent<ToggleButtonMono> ().selected = true;
					break;
			case "monthly":
					this.monthlyBtn.GetComponent<ToggleButtonMono> ().selected = true;
					break;
		}
		// top100 rows carry ELO points and the other tabs carry wins, so the header swaps to
		// match.
		this.eloText.SetActive (id == "top100");
		this.winsText.SetActive (id != "top100");
		this.loadList(id);
	}

	public void show() {
		// listLoaded is set once a list arrives, so later show calls keep the current rows. Tab
		// clicks still reload through onHeaderClick.
		if (this.listLoaded)
			return;
		if (!this.inited) {
			// A show before Start is deferred and replayed at the end of Start, once the buttons
			// and holder exist.
			this.showAfterInit = true;
			return;
		}
		this.loadList (this.currentTab);
	}

	void loadList(string tab) {
		foreach (Transform child in holder.transform) {
			GameObject.Destroy(child.gameObject);
		}

		transform.Find ("Loading").gameObject.SetActive (true);
		// top100 has its own URL. Other tabs append the tab id to RANKINGS_URL, e.g. RANKINGS_URL
		// + "daily".
		string url = tab == "top100" ? Config.TOP100_URL : Config.RANKINGS_URL + tab;
		WWWClient client = new WWWClient (this, url);
		client.OnDone = delegate (WWW www) {
			// A response arriving after the panel is hidden, or for a tab no longer selected, is
			// dropped, and the list stays unloaded.
			if (!gameObject.activeSelf || tab != this.currentTab)
				return;
			
			transform.Find ("Loading").gameObject.SetActive (false);
			JSONNode json = JSON.Parse(www.text);
			JSONArray arr = json.AsArray;
			this.invalidateList(arr, tab);
		};
		client.Request ();
		client.OnFail = this.onLoadFailed;
		client.Timeout = 12f;
	}

	void onELOClick(Text target) {
		// Opens a popup explaining ELO points, ending with Config.WEB_URL for more detail.
		ElnovexSingleton<PopupManager>.instance.ShowPopup(
			"<b> ***" + Texts.inst.get("What are ELO points") +" ***</b>\n\n" +
			Texts.inst.get("Every player has ELO points and start with 1000. Rank is defined by them. The more ELO you have, the higher your rank is and the better player you are. Winning you rank increases and losing - it decreases. Read more at" ) + " " + Config.WEB_URL);
	}

	private void onLoadFailed (WWW www) {
		
	}

	void invalidateList(JSONArray arr, string tab) {
		int n = arr.Count;
		for (int i = 0; i < n; i++) {
			GameObject item = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Top100Item"));
			string nickname = arr[i]["nickname"].Value;
			// Rows are ranked by array order, so the first entry is #1.
			int rank = i + 1;
			string avatar = arr [i] ["avatar_thumb"].Value;
			// An avatar that is not empty and has no "http" is treated as relative and gets
			// Config.WEB_URL in front, e.g. "/a.png" becomes WEB_URL + "/a.png". One containing
			// "http" loads as it is, and an empty one loads nothing.
			if (avatar.Length > 0 && avatar.IndexOf ("http") == -1) {
				avatar = Config.WEB_URL + avatar;
				item.transform.Find ("Avatar").GetComponent<LoadImage> ().load (avatar);
			} else if (avatar.Length > 0 && avatar.IndexOf ("http") > -1) {
				item.transform.Find ("Avatar").GetComponent<LoadImage> ().load (avatar);
			}
			item.transform.Find ("NumText").GetComponent<Text> ().text = "#" + rank.ToString ();
			item.transform.Find ("Nickname").GetComponent<Text> ().text = nickname;
			// Both values go into the row's ELO Text field: ELO points for top100, wins for the
			// other tabs.
			if (tab == "top100") {
				item.transform.Find ("ELO Text").GetComponent<Text> ().text = arr [i] ["elo_points"].Value;
			} else {
				item.transform.Find ("ELO Text").GetComponent<Text> ().text = arr [i] ["wins"].Value; 
			}
			// The player's own row is found by an exact nickname match and gets a tint.
			if (_model.selfPlayerInfo.nickname == nickname) {
				item.GetComponent<Image>().color = new Color32 (40, 203, 115, 255);
			}
			item.transform.SetParent (holder.transform, false);
		}

		this.listLoaded = true;
	}

	/// <summary>
	/// Only the parent panel is hidden; the rows and listLoaded remain, so a later show does not
	/// fetch the list again.
	/// </summary>
	void onClose(Image img) {
		transform.parent.gameObject.SetActive (false);
	}
}
