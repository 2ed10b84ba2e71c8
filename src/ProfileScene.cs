/*
 * Fills the player's profile screen. Start localises the labels, wires the upload, back and
 * ELO-help controls, loads the avatar with a cache-busting query, empties the recent-games list
 * and requests the player's stats by nickname. When the response arrives, the handler reads the
 * first "monopoli" entry of the stats array for wins, losses, ELO and rank, then adds one list
 * item for each "monopoli" game in the history array. A failed request hides the loading indicator
 * and shows a connection popup; Escape returns to the lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Elnovex;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;
using Oblalin.Client;
using SimpleLongJSON;
using Oblalin;

public class ProfileScene : OblalinMonoBehaviour {
	private Button backButton;
	private Button uploadButton;
	private InputField usernameInput;
	private InputField passwordInput;
	private InputField password2Input;
	private InputField emailInput;
	private Toggle termsCheckbox;
	private Text termsText;
	private Text emailErrorText;
	private Text passwordErrorText;
	private Text password2ErrorText;
	private Text usernameErrorText;
	private Text termsErrorText;
	/// <summary>
	/// Shared model; its selfPlayerInfo supplies the nickname and avatar path used in Start.
	/// </summary>
	private ModelLocator _model = ModelLocator.getInstance ();
	
	// Use this for initialization
	void Start () {
		GameObject uiCanvas = GameObject.Find ("UI Canvas");
		GameObject.Find("UI Canvas/ProfilePicTitle").GetComponent<Text>().text = Texts.inst.get("PROFILE PICTURE");
		GameObject.Find("UI Canvas/LastGamesTitle").GetComponent<Text>().text = Texts.inst.get("LAST 10 GAMES");
		GameObject.Find("UI Canvas/StatsTitle").GetComponent<Text>().text = Texts.inst.get("STATISTICS").ToUpper();
		GameObject.Find("UI Canvas/UploadButton/Text").GetComponent<Text>().text = Texts.inst.get("SELECT ONE");
		GameObject.Find("UI Canvas/WinsText").GetComponent<Text>().text = Texts.inst.get("Wins")+":";
		GameObject.Find("UI Canvas/LosesText").GetComponent<Text>().text = Texts.inst.get("Loses")+":";

		GameObject.Find("UI Canvas/EloText").GetComponent<Text>().text = "ELO: ";

		Text title = GameObject.Find ("Title Text").GetComponent<Text> ();
		title.text = Texts.inst.get ("Profile").ToUpper ();

		uploadButton = GameObject.Find ("UI Canvas/UploadButton").GetComponent<Button> ();
		uploadButton.onClick.AddListener (() => {onUploadClick();});

		backButton = GameObject.Find ("BackButton").GetComponent<Button> ();
		backButton.onClick.AddListener (() => {onBackClick();});

		Image eloHelpImage = GameObject.Find ("UI Canvas/EloHelpImage").GetComponent<Image> ();
		Utils.addEventListener (eloHelpImage, onELOHelpClick, EventTriggerType.PointerClick);

		LoadImage avatarImage = GameObject.Find ("UI Canvas/AvatarCanvas/AvatarImage").GetComponent<LoadImage> ();
		if (_model.selfPlayerInfo.avatar != null && _model.selfPlayerInfo.avatar.Length>0) {
			// Appends with "&" if the path already has a query string, otherwise starts one with
			// "?".
			string sign = (_model.selfPlayerInfo.avatar.IndexOf ("?") <= -1 ? "?" : "&");

			// Relative paths get the site URL in front; any path containing "http" is used as is.
			// For "/img/a.png" the request becomes WEB_URL + "/img/a.png?r=" plus a number from
			// 10000 to 99998, so a fresh copy is fetched instead of a cached one.
			string prefix = (_model.selfPlayerInfo.avatar.IndexOf ("http") <= -1 ? Config.WEB_URL : "");
			avatarImage.load (prefix + _model.selfPlayerInfo.avatar + sign + "r=" + new System.Random ().Next (10000, 99999));
		}
		// Popup manager is needed for preloader
		GameObject popupManagerObject = Utils.FindInactiveGameObject (uiCanvas, "PopupManager");
		popupManagerObject.SetActive(true);

		GameObject holder = GameObject.Find ("UI Canvas/LastGamesList/HolderImage");
		// Removes the placeholder items so the list holds only the games from this response.
		foreach (Transform child in holder.transform) {
			GameObject.Destroy (child.gameObject);
		}

		WWWClient request = new WWWClient (this, Config.STATS_URL + _model.selfPlayerInfo.nickname);
		request.OnDone = delegate(WWW www) {

			GameObject.Find ("UI Canvas/Loadings").SetActive(false);

			int wins = 0;
			int loses = 0;
			// Defaults shown when the response has no "monopoli" entry: 0 wins, 0 losses, 1000
			// ELO, rank 2.
			int elo = 1000;
			int rank = 2;


			// Sync: For now we request stats only for Monopoly.
			Utils.trace("[INFO]ProfileStats: "+ www.text);
			JSONNode json = JSON.Parse (www.text);


			JSONArray statsArray = json ["stats"].AsArray;
			for (int i=0, max=statsArray.Count; i<max; i++) {
				string gameID = statsArray [i] ["game_id"].Value;
				if (gameID == "monopoli") {
					wins = statsArray [i] ["num_games_won"].AsInt;
					int allGames = statsArray [i] ["num_games"].AsInt;
					// Losses are worked out, not sent: 10 games with 4 won shows 6 losses.
					loses = allGames - wins;
					elo = statsArray [i] ["elo_points"].AsInt;
					rank = statsArray [i] ["rank"].AsInt;
					// Stops at the first matching entry; any later duplicates are ignored.
					break;
				}
			}

			GameObject.Find ("UI Canvas/WinsText").GetComponent<Text>().text = Texts.inst.get("Wins") + ": "+ wins;
			GameObject.Find ("UI Canvas/LosesText").GetComponent<Text>().text = Texts.inst.get("Loses") + ": "+ loses;
			GameObject.Find ("UI Canvas/EloText").GetComponent<Text>().text = "ELO: "+ elo;

			// Clamps rank to 1..6 so that it names one of the sprites rank1 to rank6: 0 becomes 1
			// and 9 becomes 6.
			rank = rank >= 1 ? rank : 1;
			rank = rank <= 6 ? rank : 6;

			GameObject.Find ("UI Canvas/StarsImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/stats/rank"+rank);


			//history
			JSONArray historyArray = json ["history"].AsArray;
			for (int i=0, max=historyArray.Count; i<max; i++) {
				string gameID = historyArray [i] ["game_id"].Value;
				if (gameID == "monopoli") {
					GameObject gameItem = (GameObject)Instantiate(Resources.Load("Prefabs/StatsGameItem"));

					gameItem.transform.Find("VictoryText").GetComponent<Text>().text =  Texts.inst.get("Victory");
					gameItem.transform.Find("FinishText").GetComponent<Text>().text = Texts.inst.get("Finished");
					gameItem.transform.Find("DateText").GetComponent<Text>().text = historyArray [i] ["date_end"].Value;
					string duration = historyArray [i] ["duration"].Value;
					// A duration of "0" reads as under one minute; "12" shows as 12 followed by
					// the localised minute suffix.
					string durationText = (duration != "0" ? duration + Texts.inst.get("min") : Texts.inst.get("Under 1min"));
					gameItem.transform.Find("DurationText").GetComponent<Text>().text = durationText;
					string players = historyArray [i] ["participants"].Value;
					// Comma-separated participants are put one per line in the versus text.
					players = players.Replace (",", "\n");
					gameItem.transform.Find("VSText").GetComponent<Text>().text = players;
					bool isBroken =  historyArray [i] ["is_broken_game"].Value == "1" ;
					gameItem.transform.Find("FinishImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/stats/"+ (isBroken ? "yes" : "no"));
					// Victory shows "yes" only when the game is flagged as broken and the server's
					// iWon value is exactly "true".
					bool iWon = (isBroken && historyArray [i] ["iWon"].Value == "true");
					gameItem.transform.Find("VictoryImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/stats/"+ (iWon ? "yes" : "no"));


					// Passing false lets the item take the holder's layout instead of keeping its
					// spawn transform.
					gameItem.transform.SetParent (holder.transform, false);
				}

			}



		};
		request.Request ();
		request.OnFail = delegate(WWW www) {
			onLoadFailed(www);
		};
		request.Timeout = 12;
	}
	
	private void onTermsClick(Text terms) {
		Application.OpenURL(Config.TERMS_URL);
	}
	private void onELOHelpClick(Image target) {
		
		// The popup body is a bold title line, followed by the localised explanation and the site
		// URL.
		PopupManager.instance.ShowPopup("<b> ***" + Texts.inst.get("What are ELO points") + " ***</b>\n\n"+
			Texts.inst.get("Every player has ELO points and start with 1000. Rank is defined by them. The more ELO you have, the higher your rank is and the better player you are. Winning you rank increases and losing - it decreases. Read more at")+ " " +Config.WEB_URL );
	}

	private void onBackClick () {
		Scenes.Load ("LoggedLobbyScene");
	}

	private void onUploadClick () {
		Application.OpenURL ( Config.WEB_URL + "/Users/edit");
	}

	private void OnImageSelect (string imgPath)
	{
		PopupManager.instance.ShowPopup ("Selected " + imgPath);
	}
	
	private void onLoadFailed(WWW www) {
		GameObject.Find ("UI Canvas/Loadings").SetActive(false);
		PopupManager.instance.ShowPopup(Texts.inst.get("Connection failed. Please try again"));
	}
	
	protected override void OblalinUpdate() {
		base.OblalinUpdate ();
		
		// Escape, which Unity also reports for the Android back button, acts like the back button.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			onBackClick ();
		}
	}

}
