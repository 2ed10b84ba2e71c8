/*
 * Runs the start menu. On each load it finds the menu objects, wires their buttons to scene loads
 * and panels, and restores the saved pawn, dice, language and name type from PlayerPrefs. Awake
 * keeps the push-notification and intro-music objects across scenes and sets frame rate and window
 * size. Start must call setupUI before anything else, because the language, font and text methods
 * all use the button and canvas fields it fills. On the first open of each launch, Start counts
 * opens, starts ads, push notifications and billing, and may ask the server for a promo or show a
 * themed-board panel before it considers a rating prompt. Unity exception logs are filtered and
 * posted to a report URL together with recent trace text.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elnovex;
using Oblalin;
using Oblalin.Client;
using Oblalin.server;

public class InitScene : OblalinMonoBehaviour {

	/// <summary>
	/// Static, so it survives reloads of this scene within one launch; Awake reads it and Start
	/// clears it after the one-time setup, so the first-open work runs only once per launch.
	/// </summary>
	public static bool firstGameOpen = true;
	private GameObject uiCanvas;
	private GameObject buttonsCanvas;
	private GameObject languageCanvas;
	private GameObject langsHolder;
	private GameObject bugPanel;
	private GameObject myAchievementsPanel;
	private GameObject myAchievementsHolder;
	
	private Button onlineBtn;
	private Button soloBtn;
	private Button passBtn;
	private Button bluetoothBtn;
	private Button rulesBtn;
	private Button achievementsBtn;
	private Button changeLang;

	/// <summary>
	/// Shared model singleton that holds the selections, push notifications, room and player data
	/// used here and by the exception report.
	/// </summary>
	private ModelLocator _model = ModelLocator.getInstance();
	/// <summary>
	/// Static, so loading this scene again does not restart the intro track.
	/// </summary>
	private static bool introMusicPlayed;
	/// <summary>
	/// Set once this scene asked for a rating, so a promo arriving later can take its place.
	/// </summary>
	private bool rateAsked;

	public static int loginToRoomID = 0;

	private void OnEnable() {
		// Attached once, to the main-thread log event, so each exception is reported once.
		Application.logMessageReceived -= handleUnityLog;
		Application.logMessageReceived += handleUnityLog;
	}
	protected override void Awake() {
		// Kept alive across scene loads; on the first open Start looks it up again by name to get
		// its notifications component.
		GameObject go = GameObject.Find("PushNotifications");
		DontDestroyOnLoad(go);

		playIntroMusic();

		Utils.trace("App version:"+_model.getAppVersion());

		base.Awake();

		// Frame rate and window size are applied only on the first open of a launch; non-desktop
		// builds are capped at 35 fps.
		if (firstGameOpen) {
			if (!Utils.isDesktop()) {
				Application.targetFrameRate = 35;
			}
			// Desktop builds other than WebGL get 60 fps, and every desktop build gets a 16:9
			// window: 1024x576 on mac and 1280x720 elsewhere.
			if(Utils.isDesktop()) {
				if (Application.platform != RuntimePlatform.WebGLPlayer)
					Application.targetFrameRate = 60;
				
				if(Config.OS == "mac")
					Screen.SetResolution(1024, 576, false);
				else
					Screen.SetResolution(1280, 720, false);
			}
		}
	}
	public void SetupGetSocial() {
	}
    /// <summary>
    /// The music object persists across scenes and is played only when the static flag is unset, so
    /// returning to the menu leaves the running track alone.
    /// </summary>
    private void playIntroMusic()
    {
    	GameObject musicObject = GameObject.Find ("IntroMusic");
    	DontDestroyOnLoad(musicObject);
        AudioSource music = musicObject.GetComponent<AudioSource>();
		if(!introMusicPlayed) {
	        music.Play();
	        introMusicPlayed = true;
	    }
        
    }

	/// <summary>
	/// Acts only on LogType.Exception entries. It traces the entry, then drops the report when no
	/// current scene behaviour is set (the web client is built on it) or when the message or stack
	/// contains any dontReport entry, and otherwise posts a report.
	/// </summary>
	public static void handleUnityLog(string logString, string stackTrace, LogType type) {

		if (type == LogType.Exception) {
			Utils.trace("[ERROR][EXCEPTION] " + logString + "\n [STACK] +" + stackTrace);

			// Any failure while building or sending the report is swallowed, so the handler adds
			// no new exception log of its own.
			try {

				Debug.Log("UNCAUGHT EXCEPTION " + logString + "\n [STACK] +" + stackTrace);

				OblalinMonoBehaviour mono = ModelLocator.getInstance().currentMonoScene;
				string[] dontReport = {"get_Item (Int32 index) UnityEngine.UI.InputField",
					"SetDrawRangeToContainCaretPosition",
					"Could not find a part of the path",
					"UnityEngine.RectTransformUtility.PixelAdjust",
					"IOException: Disk full",
					"do not forget to call Shutdown() afterwards",
					"Could not find file"
					};
				if (mono == null) {

					Utils.trace("MONO IS NULL!!!");

					return;
				}
				// This is a plain substring match against both texts, and one hit anywhere cancels
				// the report; a null message or stack is skipped for that check.
				for (int i = 0; i < dontReport.Length; i ++) {
					if (logString != null && logString.IndexOf(dontReport[i]) != -1)
						return;
					if (stackTrace != null && stackTrace.IndexOf(dontReport[i]) != -1)
						return;
				}
				WWWClient w = new WWWClient(mono, Config.SUGGEST_URL);
				w.AddData("game", "monopoli");
				w.AddData("version", ModelLocator.getInstance().getAppVersion());
				w.AddData("os", Config.OS);
				w.AddData("username", ModelLocator.getInstance().selfPlayerInfo.nickname);
				// The message ends with at most the last 30000 characters of the trace log. For a
				// 45000-character log Substring starts at 15000; for a shorter log Math.Max gives
				// 0 and the whole log is sent.
				w.AddData("msg", "[OBLALIN EXCEPTION UNITY]\n roomID:" + ModelLocator.getInstance().roomID + "\n BOARD:"+ModelLocator.getInstance().gameType +
					"\n VERSION [" + ModelLocator.getInstance().getAppVersion() + "]" +
					"\n CONFOS [" + Config.OS + "]" +
					"\n OS [" + SystemInfo.operatingSystem + "]" +
					"\n DEVICE [" + SystemInfo.deviceModel + "]" +
					"\n LANG [" + Texts.inst.lang + "] plrID:" + ModelLocator.getInstance().selfPlayerInfo.id +
					"\n EXCEPTION: " + logString + "\n " + stackTrace + "\n TRACES:\n" +
					Utils.traceTexts.Substring(Math.Max(0, Utils.traceTexts.Length-30000)));

				w.OnDone = onReportResult;
				w.Request();
				w.OnFail = onReportFailed;
				w.Timeout = 8;
			} catch(Exception ) {
			}
		}
	}

	/// <summary>
	/// Looks up the menu objects by name and attaches click handlers; it is called once, from
	/// Start. GameObject.Find returns only active objects, so panels that start hidden are reached
	/// through Utils.FindInactiveGameObject under a parent.
	/// </summary>
	private void setupUI() {
		uiCanvas = GameObject.Find("Init Canvas");
		// Turned on before anything in this scene shows a popup through PopupManager.instance.
		Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);

		this.onlineBtn = GameObject.Find("OnlineButton").GetComponent<Button>();

		this.soloBtn = GameObject.Find("SoloButton").GetComponent<Button>();

		this.passBtn = GameObject.Find("PassNPlayButton").GetComponent<Button>();

		buttonsCanvas = Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas");
		this.bluetoothBtn = Utils.FindInactiveGameObject(buttonsCanvas, "BluetoothButton").GetComponent<Button>();

		this.rulesBtn = GameObject.Find("RulesButton").GetComponent<Button>();
		this.achievementsBtn = GameObject.Find("AchievementsButton").GetComponent<Button>();

		this.changeLang = GameObject.Find("ChangeLangButton").GetComponent<Button>();
		changeLang.GetComponent<Button>().onClick.AddListener(delegate { onChangeLangClick(); }); 

		Button shareBtn = GameObject.Find("ShareButton").GetComponent<Button>();

		languageCanvas = Utils.FindInactiveGameObject(uiCanvas, "LanguageSelectorCanvas");
		langsHolder = Utils.FindInactiveGameObject(languageCanvas, "HolderCanvas");

		myAchievementsPanel = Utils.FindInactiveGameObject(uiCanvas, "MyAchievementsPanel");
		myAchievementsPanel.SetActive(false);
		myAchievementsHolder = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(myAchievementsPanel, "Panel"), "Holder");

		Image achClose = Utils.FindInactiveGameObject(myAchievementsPanel, "CloseImage").GetComponent<Image>();
		Utils.addEventListener(achClose, delegate(Image img) {
			myAchievementsPanel.SetActive(false);
		}, UnityEngine.EventSystems.EventTriggerType.PointerDown);

		GameObject exitBtn = GameObject.Find("ExitButton");
		exitBtn.GetComponent<Button>().onClick.AddListener(delegate {onExitClick(); });
		// Exit appears on Android and on desktop builds except WebGL.
		exitBtn.SetActive(Application.platform == RuntimePlatform.Android ||
			(Utils.isDesktop() && Application.platform != RuntimePlatform.WebGLPlayer));

		GameObject fsBtn = GameObject.Find("FSButton");
		fsBtn.GetComponent<Button>().onClick.AddListener(delegate {onFSClick(); });
		// The full-screen toggle appears only in steam builds.
		fsBtn.SetActive(Config.OS == "steam");

		GameObject castBtn = GameObject.Find("CastButton");
		castBtn.GetComponent<Button>().onClick.AddListener(() => onCastClick());

		this.onlineBtn.onClick.AddListener(() => onOnlineClick());
		this.soloBtn.onClick.AddListener(() => onSoloClick());
		this.passBtn.onClick.AddListener(() => onPassClick());

		this.rulesBtn.onClick.AddListener(() => onRulesClick());
		shareBtn.onClick.AddListener(() => onShareClick());
		this.achievementsBtn.onClick.AddListener(() => onMyAchievementsClick());

		this.bluetoothBtn.onClick.AddListener(() => onBluetoothClick());
		bluetoothBtn.gameObject.SetActive(Config.OS == "android");
		// The canvas is 100 units taller when the Bluetooth button is shown, which happens only in
		// android builds.
		buttonsCanvas.GetComponent<RectTransform>().SetHeight(bluetoothBtn.gameObject.activeSelf ? 535 : 435);
		shareBtn.gameObject.SetActive(!Utils.isDesktop());

		// Each language button passes its own GameObject name to onLangSelected as the language
		// code.
		foreach (Button b in langsHolder.GetComponentsInChildren<Button>()) {
			string sel = b.name;
			b.onClick.AddListener(() => onLangSelected(sel));
		}
		// This uses whichever language Texts holds at this point; Start applies the font again
		// once a language is chosen.
		updateFont();

		bugPanel = Utils.FindInactiveGameObject(uiCanvas, "BugReportPanel");
		Text bugTitle = bugPanel.transform.Find("YellowPanel/TitleText").GetComponent<Text>();
		bugTitle.text = Texts.inst.get ("REPORT BUG");
		Text sendButtonText = bugPanel.transform.Find("YellowPanel/SendButton/Text").GetComponent<Text>();
		sendButtonText.text = Texts.inst.get ("SEND");
		bugPanel.SetActive (false);
	}
	private static void onReportResult(WWW www) {
	}
	private static void onReportFailed(WWW www) {
	}

	// Use this for initialization
	void Start () {
		// Keeps the screen from dimming while the menu is open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		setupUI();

		_model.selectedPawn = PlayerPrefs.GetString("selectedPawn", string.Empty);
		_model.selectedDice = PlayerPrefs.GetString("selectedDice", string.Empty);

		// A saved choice wins, and PRESELECTED_LANG fills in only when nothing was saved. If both
		// are empty, the language picker replaces the main buttons and the achievements button
		// stays hidden.
		string lang = PlayerPrefs.GetString("selLang", string.Empty);
		if (Config.PRESELECTED_LANG != string.Empty && lang == string.Empty) {
			lang = Config.PRESELECTED_LANG;
		}
		bool needsLang = lang == string.Empty;
		buttonsCanvas.SetActive(!needsLang);
		languageCanvas.SetActive(needsLang);
		achievementsBtn.gameObject.SetActive(!needsLang);
		if(needsLang)
		{

		}
		else
		{
			onLangSelected(lang);
		}
		updateFont();
		updateTexts();

		bool hasPromo = false;
		if (firstGameOpen) {
			firstGameOpen = false;

			// The open count is kept in PlayerPrefs across launches, so the first launch ever
			// stores 1.
			int numOpens = PlayerPrefs.GetInt("numGameOpens", 0);
			numOpens++;
			PlayerPrefs.SetInt("numGameOpens", numOpens);

			if (Config.OS == "android") {
				string appodealAppKey = "YOUR_APPODEAL_APP_KEY";
                AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();
                AppodealAds.Unity.Api.Appodeal.initialize(appodealAppKey, AppodealAds.Unity.Api.Appodeal.INTERSTITIAL);
			} else if (Config.OS == "apple") {
			}

			GameObject pnObject = GameObject.Find("PushNotifications");
			_model.pushNotifications = pnObject.GetComponent<UTNotifications.PushNotifications>();
			_model.pushNotifications.init();
		

			// The promo is requested only from the second recorded launch onward and only when a
			// language is known, because the URL carries Texts.inst.lang.
			if(numOpens > 1 && !needsLang) {
				try {
					WWWClient w = new WWWClient(this, Config.WEB_URL + "/Games/getpromo/lang/" + Texts.inst.lang
						+ "/gameID/" + Config.GAME_ID
						+ "/os/" + Config.OS + "/version/" + _model.getAppVersion() + "/store/" + Config.ANDROID_STORE);
					// The reply is one line of '|'-separated fields in a fixed order, and at least
					// 11 are read. A shorter reply throws on indexing and is dropped by the catch,
					// after hasPromo is already set.
					w.OnDone = delegate(WWW www) {
						try {
							if(www != null && www.text != String.Empty) {
								// hasPromo is a captured local, so this assignment is also seen by
								// the rating callback below if that callback runs later.
								hasPromo = true;
			                    string[] promoFields = www.text.Split('|');
			                    string imageURL = promoFields[0],textLine1 = promoFields[1],textLine2 = promoFields[2],buttonText = promoFields[3];
			                    string action = promoFields[4], platformAndroid = promoFields[5], platformApple = promoFields[6], appVersion = promoFields[7], appID = promoFields[8];
			                    bool isImage = promoFields[9]=="yes";
			                    bool isShareLink = promoFields[10]=="yes";
						
								GameObject go = Utils.FindInactiveGameObject(uiCanvas, "PromoPanel");
								PromoPanelMono pp = Utils.FindInactiveGameObject(go, "YellowPanel").GetComponent<PromoPanelMono>();
			                    pp.onShow(imageURL,textLine1,textLine2,buttonText,action,platformAndroid,platformApple,appVersion,appID,isImage,isShareLink);
								// The themed-board panel and the rating prompt, shown while this reply was
								// on its way, give way to the promo; the prompt stays due for a later start.
								Utils.FindInactiveGameObject(uiCanvas, "ThemedBoardPanel").SetActive(false);
								if (rateAsked) {
									PopupManager.instance.HidePopup();
									PlayerPrefs.SetInt("rateShown", 0);
								}
							}
						} catch(Exception e) {
						}
					};
					w.Request();
					w.Timeout = 8f;
				} catch(Exception e) {
				}
			}
			// The themed-board panel is tried when no promo has been recorded yet; if tp.show()
			// returns true, it counts as a promo and holds back the rating prompt.
			if (!hasPromo && numOpens > 1 && !needsLang) {
				GameObject go = Utils.FindInactiveGameObject(uiCanvas, "ThemedBoardPanel");
				ThemedBoardPanelMono tp = Utils.FindInactiveGameObject(go, "YellowPanel").GetComponent<ThemedBoardPanelMono>();
				hasPromo = tp.show();
			}

			// Calling getInstance here creates the billing singleton on the first open.
			Billing.getInstance(); // init billing
			
			SetupGetSocial();
		}
		// Steam achievements are requested once when they are not yet loaded, with no callback.
		if (Config.OS == "steam" && SteamManager.Initialized) {
			if(!AchievementsManager.getInstance().steamStatsLoaded)
				AchievementsManager.getInstance().requestAchievements(null);
		}
		// The interstitial needs ALWAYS_SHOW_ADS, ads not disabled by a purchase, and a
		// showAds=true parameter passed by the scene loader, and it runs only on android or apple.
		if(Config.ALWAYS_SHOW_ADS && !Billing.getInstance().adsDisabled && Scenes.getParam("showAds") == "true") {

			if(Config.OS == "android" || Config.OS == "apple") {
				AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.INTERSTITIAL);
			}
		}

		// This runs on every Start, not only the first open: from the second launch, while
		// rateShown is 0, with no promo, and never on steam or WebGL. On mac and apple the server
		// must also answer "1".
		if(PlayerPrefs.GetInt("numGameOpens") > 1 && PlayerPrefs.GetInt("rateShown", 0) == 0 && !hasPromo
			&& Config.OS != "steam"
			&& Application.platform != RuntimePlatform.WebGLPlayer) {

			if(Config.OS == "mac" || Config.OS == "apple") {
				try {
					WWWClient w = new WWWClient(this, Config.WEB_URL + "/Games/enableglass");
					w.OnDone = delegate(WWW www) {
						if(www != null && www.text == "1" && !hasPromo)
							showRatePlease();
					};
					w.Request();
					w.Timeout = 8f;
				} catch(Exception e) {
				}
				
			} else
				showRatePlease();
		}

		// restore last name type
		string nameType = PlayerPrefs.GetString("current_name_type", String.Empty);
		// An empty or "world" value leaves the model's nameType as it was.
		if (nameType != String.Empty && nameType != "world")
			_model.nameType = nameType;
	}

	/// <summary>
	/// rateShown is stored before any answer, so the prompt is not repeated even if dismissed;
	/// rateAsked lets a late promo hide it and set rateShown back to 0.
	/// </summary>
	private void showRatePlease() {
		rateAsked = true;
		PlayerPrefs.SetInt("rateShown", 1);
		PopupManager.instance.ShowPopup(Texts.inst.get("Do you like our game?"), Texts.inst.get("Yes"), Texts.inst.get("No"), delegate(int buttonIndex) {
			StartCoroutine(showRateUsSubPopUp(buttonIndex));
			});
	}
	/// <summary>
	/// The follow-up comes 0.7 s after the answer. Index 0 (Yes) leads to the store question, and
	/// any other index leads to the feedback question.
	/// </summary>
	private IEnumerator showRateUsSubPopUp(int buttonIndex) {
			yield return new WaitForSeconds(0.7f);
			if(buttonIndex == 0) {
				PopupManager.instance.ShowPopup(Texts.inst.get("Can you rate our game in the store?"), Texts.inst.get("Yes"), Texts.inst.get("No"), delegate(int buttonIndexSub) {
					if(buttonIndexSub == 0) {
						// The store is chosen as apple, then mac, then ANDROID_STORE google,
						// amazon or samsung, then OS windows; if none of these match, nothing is
						// opened.
						if(Config.OS == "apple") {
							Application.OpenURL(Config.APPLE_STORE_URL);
						} else if(Config.OS == "mac") {
							Application.OpenURL(Config.APPLE_OSX_STORE_URL);
						} else {
							if(Config.ANDROID_STORE == "google")
								Application.OpenURL(Config.GOOGLE_PLAY_URL);
							else if(Config.ANDROID_STORE == "amazon")
								Application.OpenURL(Config.AMAZON_STORE_URL);
							else if(Config.ANDROID_STORE == "samsung")
								Application.OpenURL(Config.SAMSUNG_STORE_URL);
							else if(Config.OS == "windows")
								Application.OpenURL(Config.WINDOWS_STORE_URL);
						}
					}
				});
			}
			else {
				PopupManager.instance.ShowPopup(Texts.inst.get("Can you give us some feedback?"), Texts.inst.get("Yes"), Texts.inst.get("No"), delegate(int buttonIndexSub) {
					if(buttonIndexSub == 0) {
						// Yes opens the bug report panel and initialises it with onShow(false).
						bugPanel.SetActive (true);
						BugReportPanelMono bp = Utils.FindInactiveGameObject (bugPanel, "YellowPanel").GetComponent<BugReportPanelMono> ();
						bp.onShow (false);
					}
				});
			}
	}

	/// <summary>
	/// This must run after a language is loaded, since every label comes from Texts.
	/// </summary>
	private void updateTexts() {
		this.onlineBtn.GetComponentInChildren<Text>().text = Texts.inst.get("PLAY ONLINE");
		this.soloBtn.GetComponentInChildren<Text>().text = Texts.inst.get("PLAY SOLO");
		this.passBtn.GetComponentInChildren<Text>().text = Texts.inst.get("Pass to player");
		this.bluetoothBtn.GetComponentInChildren<Text>().text = Texts.inst.get("Bluetooth game");
		this.rulesBtn.GetComponentInChildren<Text>().text = Texts.inst.get("Rules");
	}

	private void updateFont() {
		// AeroComic is used when Texts reports isEngABC, and impact otherwise; the same font goes
		// on all five menu labels.
		Font fnt = Texts.inst.isEngABC?(Font)Resources.Load("Fonts/AeroComic"):(Font)Resources.Load("Fonts/impact");
		this.onlineBtn.GetComponentInChildren<Text>().font = fnt;
		this.soloBtn.GetComponentInChildren<Text>().font = fnt;
		this.passBtn.GetComponentInChildren<Text>().font = fnt;
		this.bluetoothBtn.GetComponentInChildren<Text>().font = fnt;
		this.rulesBtn.GetComponentInChildren<Text>().font = fnt;
	}

	/// <summary>
	/// Switches to the language picker; Escape in OblalinUpdate switches the canvases back.
	/// </summary>
	private void onChangeLangClick() {
		this.buttonsCanvas.SetActive(false);
		this.languageCanvas.SetActive(true);
		achievementsBtn.gameObject.SetActive(false);
		myAchievementsPanel.SetActive(false);
	}
	/// <summary>
	/// Loads Langs/&lt;code&gt;, then Langs/COMMON on top with a false third argument. When the
	/// language file is missing it logs and returns before changing texts, prefs or canvases.
	/// </summary>
	private void onLangSelected(string langCode) {
		TextAsset ta = Resources.Load<TextAsset>("Langs/" + langCode);
		if(ta == null) {
			Utils.trace("[ERROR]lang not found "+langCode);
			return;
		}
		Texts.inst.Load(ta.text, langCode);
		TextAsset taCommon = Resources.Load<TextAsset>("Langs/COMMON");
		if (taCommon != null)
			Texts.inst.Load(taCommon.text, langCode, false);
		PlayerPrefs.SetString("selLang", langCode);
		if (buttonsCanvas != null)
			buttonsCanvas.SetActive(true);
		if (languageCanvas != null)
			languageCanvas.SetActive(false);
		achievementsBtn.gameObject.SetActive(true);
		updateFont();
		updateTexts();
		
		GameObject langFlagIcon = GameObject.Find("ChangeLangIconImage");
		// Without the flag icon the method returns here, so the tutorial offer below is skipped
		// too.
		if(langFlagIcon == null || langFlagIcon.GetComponent<Image>() == null) {
			return;
		}
		langFlagIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/flags/" + langCode);

		// "zh" is mapped to "zh-Hans"; the listed codes are only traced.
		string getSocialLang = langCode.ToLower();

		getSocialLang = getSocialLang=="zh" ? "zh-Hans" : getSocialLang;

		if(getSocialLang == "en" || getSocialLang == "de" || getSocialLang == "fr" || getSocialLang == "es" || getSocialLang == "it"
			|| getSocialLang == "ja" || getSocialLang == "pl" || getSocialLang == "pt" || getSocialLang == "ru" || getSocialLang == "tr"
			|| getSocialLang == "hi" || getSocialLang == "zh-Hans") {
			Utils.trace("GetSocial LANG SET TO: " + getSocialLang);
		}
		// This reads the stored count, which Start increments only after its own call to this
		// method; an unset count reads as 1. The offer repeats until either answer sets
		// tutorialOffered.
		if(PlayerPrefs.GetInt("numGameOpens", 1) == 1 && PlayerPrefs.GetInt("tutorialOffered", 0) == 0) {
			#region tutorialOffer
			Utils.FindInactiveGameObject(uiCanvas, "TutorialMan").SetActive(true);
			PopupManager.instance.ShowPopup(Texts.inst.get("It seems you are new. Would you like to start the tutorial?"), Texts.inst.get("Yes"), Texts.inst.get("No"), delegate(int buttonIndex) {
				PlayerPrefs.SetInt("tutorialOffered", 1);
				Utils.FindInactiveGameObject(uiCanvas, "TutorialMan").SetActive(false);
				if(buttonIndex == 0) {
					Debug.Log ("Starting tutorial..");
					// The two entries give "0|0" after joining, one level per robot seat in the
					// three-player game.
					List<string> robotLevels = new List<string>();
					robotLevels.Add("0"); // easy, для каждого игрока, кроме первого(на нулевой позиции)
					robotLevels.Add("0"); // easy

					// All settings are passed as strings in the scene parameter map.
					Dictionary<string,string> moParams = new Dictionary<string, string>();
					moParams.Add("isSinglePlayer", "true");
					moParams.Add("startMoney", "2000");
					moParams.Add("numPlayers", "3");
					moParams.Add("isRobots", "true");
					moParams.Add("robotLevels", String.Join("|", robotLevels.ToArray()));
					moParams.Add("rentInJail", "true");
					moParams.Add("parkingPays", "true");
					moParams.Add("preboughtLands", "false");
					moParams.Add("strategyCards", "false");
					moParams.Add("auctionMode", "false");
					moParams.Add("capitalWin", "0");
					moParams.Add("rentalWin", "0");
					moParams.Add("playerName", Texts.inst.get("Player"));
					moParams.Add("tutorialMode", "true");

					Scenes.Load("MonopolyScene", moParams);
				}
				});
			#endregion
		}
	}

	private void onOnlineClick() {
		// Steam builds use their own online scene.
		if(Config.OS == "steam") {
			Scenes.Load("SteamScene");
			return;
		}
		Scenes.Load("OnlineScene");
	}
	
	private void onSoloClick() {
		Scenes.Load("SoloScene");
	}
	
	private void onPassClick() {
		Scenes.Load("PassToPlayScene");
	}
	
	private void onRulesClick() {
		Scenes.Load("RulesScene");
	}
	
	private void onShareClick() {
		try {
			Utils.FindInactiveGameObject(uiCanvas, "SharePanel").SetActive(true);
			Utils.FindInactiveGameObject(uiCanvas, "SharePanel").GetComponent<SharePanel>().init(0);
		} catch(Exception e) {
			Utils.trace("[ERROR] Share exception: " + e.Message);
		}
	}
	
	private void onMyAchievementsClick() {
		// The callback receives the full achievement list; an empty list leaves the panel closed.
		AchievementsManager.getInstance().requestAchievements(delegate(List<Achievement> myAchievements) {
			if(myAchievements.Count == 0)
				return;
		
			int numCompleted = AchievementsManager.getInstance().numCompletedAchievements;
			myAchievementsPanel.SetActive(true);
			myAchievementsPanel.transform.Find("TitleText").GetComponent<Text>().text = Texts.inst.get("my_achievements");
			myAchievementsPanel.transform.Find("SoloText").GetComponent<Text>().text = Texts.inst.get("all_solo_require_hard_robot");
			myAchievementsPanel.transform.Find("TotalProgressText").GetComponent<Text>().text = Texts.inst.get("completed") + " " +
				numCompleted + "/" + myAchievements.Count;
			
			// Items from an earlier opening are removed before the list is rebuilt.
			foreach(Transform tr in myAchievementsHolder.transform) {
				UnityEngine.GameObject.Destroy(tr.gameObject);
			}
			foreach(Achievement ach in myAchievements) {
				// Uncompleted achievements use the grey prefab and the "_grey" icon variant.
				string prefabName = "Prefabs/"+(!ach.isCompleted()?"MyAchievementItemGrey":"MyAchievementItem");
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName));
				go.transform.Find("Text").GetComponent<Text>().text = Texts.inst.get(ach.id);
				go.transform.Find("XPText").GetComponent<Text>().text = "" + ach.xp;
				string imageName = "Images/Achievements/" + ach.id + (!ach.isCompleted() ? "_grey" : String.Empty);
				Sprite myImage = Resources.Load<Sprite>(imageName);
				Image theImg = go.transform.Find("IconImage").GetComponent<Image>();
				theImg.sprite = myImage;
			
				// Progress is shown only for an uncompleted achievement with completedState above
				// 1. For example, state 3 of 4 gives fillAmount 0.75 and "75%", while 2 of 3
				// truncates to "66%".
				if(!ach.isCompleted() && ach.completedState > 1) {

					Utils.FindInactiveGameObject(go, "PercentImageBG").SetActive(true);

					Image percImg = go.transform.Find("PercentImage").GetComponent<Image>();
					percImg.fillAmount = (float)ach.state / (float)ach.completedState;
					go.transform.Find("PercentText").GetComponent<Text>().text = (int)(percImg.fillAmount*100)+"%";
				}
				
				go.transform.SetParent(myAchievementsHolder.transform, false);
			}
			myAchievementsPanel.transform.Find("XPTotalProgressText").GetComponent<Text>().text = Texts.inst.get("XP") + " " + AchievementsManager.getInstance().totalXP;

		});
	}
	
	private void onBluetoothClick() {
		Scenes.Load("BluetoothScene");
	}

	private void onExitClick() {
		Application.Quit();
	}
	private void onFSClick() {
		// Toggles against the current state and always asks for 1280x720.
		bool fs = !Screen.fullScreen;
		Screen.SetResolution(1280, 720, fs);
		// The requested state, since Screen.fullScreen changes only on the next frame.
		MonopolyScene.isDesktopFullScreen = fs;

	}
	private void onCastClick() {
		Scenes.Load("CastScene");
	}

	protected override void OblalinUpdate ()
	{
		base.OblalinUpdate();

		// Escape closes the language picker back to the main buttons, and otherwise quits the app.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(languageCanvas.activeSelf) {
				buttonsCanvas.SetActive(true);
				languageCanvas.SetActive(false);
			}
			else {
				Application.Quit();
			}
		}
	}
}
