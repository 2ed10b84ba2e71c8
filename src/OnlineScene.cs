/*
 * Runs the login screen. It wires up the scene's buttons and labels, then signs the player in one
 * of four ways: a remembered account, a typed username and password, a guest account, or Facebook.
 * Each path ends in a server request whose JSON reply fills the shared ModelLocator player info
 * and loads LoggedLobbyScene. Requests run through WWWClient callbacks or coroutines, and the
 * loggingIn flag is set when a request starts, cleared by its result, failure or timeout handler,
 * and mirrored onto the waiting cover each frame. Start must call setupUI before realInit, because
 * the handlers that realInit's request can reach use the buttons setupUI finds.
 */
using Oblalin.Client;
using System;
using System.Collections.Generic;
using SimpleLongJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Linq;
using Facebook.Unity;
using System.Collections;

/// <summary>
/// Online scene.
/// </summary>
public class OnlineScene : OblalinMonoBehaviour
{	
	/// <summary>
	/// Shared singleton that every login path writes the player's identity, coins and flags into
	/// before the lobby scene is loaded.
	/// </summary>
	private ModelLocator model;
	
	private GameObject uiCanvas;

	private Button googleButton;
	private Button guestButton;
	private Button loginRegisterButton;
	private Button facebookLoginButton;

	private Button backButton;
	private Button exitButton;
	private Button loginButton;

	private Button registerButton;
	/// <summary>
	/// Results of the server's Facebook registration reply, kept in fields so the asynchronous
	/// nickname-change callbacks can still finish the login with them.
	/// </summary>
	private string fbResultUsername = string.Empty;
	private string fbResultOrigUsername = string.Empty;
	private string fbResultExtID = string.Empty;
	private string urlLoginFB = string.Empty;
	/// <summary>
	/// New random key for each scene instance. It is sent as the OAuth state on desktop and reused
	/// as the key when polling for the token, so the browser login and the poll refer to the same
	/// request.
	/// </summary>
	private string fbTokenKey = System.Guid.NewGuid().ToString();


	private Canvas buttonsCanvas;
	private GameObject loginCanvas;

	private Text usernameError;
	private Text passwordError;
	private InputField usernameInput;
	private InputField passwordInput;

	/// <summary>
	/// Shown while loggingIn is true. OblalinUpdate keeps its active state equal to the flag every
	/// frame.
	/// </summary>
	private GameObject waitingCover;

	public static bool googleInited = false;

	private int fbResultID;

	/// <summary>
	/// True while a login request is in flight. Every result, failure and timeout handler clears it
	/// so the waiting cover goes away.
	/// </summary>
	private bool loggingIn = false;

	public static bool googleconfset = false;

	void Awake()
	{
	}

	void Start()
	{
		// Must be assigned before realInit, which reads the remember-me state into
		// model.selfPlayerInfo.
		model = ModelLocator.getInstance();
		setupUI();
		realInit();
		// The login form is hidden only after setupUI has looked up its inputs, because
		// GameObject.Find returns only active objects and would not find them once the canvas is
		// inactive.
		loginCanvas.SetActive(false);

		GameObject.Find ("ExitButton").SetActive (Application.platform == RuntimePlatform.Android);

		// The flag lives on the model, so FB.Init runs once per app session even when this scene
		// is reloaded. It is set before the call, so an Init that throws is not retried.
		if (!model.fbInited) 
		{
			model.fbInited = true;
			try
			{
				FB.Init(OnInitComplete, OnHideUnity);
			}
			catch(Exception ex)
			{
				Utils.trace("[ERROR] FB INIT exception: " + ex.Message);
			}
		}
	}
		
	/// <summary>
	/// Looks up every widget by name, attaches the click handlers and translates the labels. Plain
	/// GameObject.Find lookups need their objects active at this point, and FindInactiveGameObject
	/// is used for the ones that may be hidden.
	/// </summary>
	private void setupUI()
	{
		uiCanvas = GameObject.Find ("UI Canvas");
		waitingCover = Utils.FindInactiveGameObject(uiCanvas, "WaitingCanvas");
		
		buttonsCanvas = GameObject.Find ("ButtonsCanvas").GetComponent<Canvas> ();
		loginCanvas = GameObject.Find ("LoginCanvas");

		googleButton = Utils.FindInactiveGameObject(buttonsCanvas.gameObject, "GoogleButton").GetComponent<Button> ();
		guestButton = Utils.FindInactiveGameObject(buttonsCanvas.gameObject, "GuestButton").GetComponent<Button> ();

		googleButton.gameObject.SetActive (false);

		guestButton.onClick.AddListener(() =>
	   {
			onGuestClick();
		});

		loginRegisterButton = GameObject.Find ("LoginRegisterButton").GetComponent<Button> ();
		loginRegisterButton.onClick.AddListener(() =>
	   {
			onLoginRegisterClick();
		});

		facebookLoginButton = GameObject.Find ("FacebookLoginButton").GetComponent<Button> ();
		facebookLoginButton.onClick.AddListener(() =>
	   {
			onFBLoginClick();
		});


		Image logo = GameObject.Find("LogoImage").GetComponent <Image>();
		Utils.addEventListener (logo, onLogoClick, EventTriggerType.PointerClick);

		backButton = GameObject.Find ("BackButton").GetComponent<Button> ();
		backButton.onClick.AddListener(() =>
	   {
			onBackClick();
		});

		exitButton = GameObject.Find ("ExitButton").GetComponent<Button> ();
		exitButton.onClick.AddListener(() =>
		{
			onExitClick();
		});


		loginButton = GameObject.Find ("LoginButton").GetComponent<Button> ();
		loginButton.onClick.AddListener(() =>
	   {
			onLoginClick();
		});
		registerButton = GameObject.Find ("RegisterButton").GetComponent<Button> ();
		registerButton.onClick.AddListener(() =>
	   {
			onRegisterClick();
		});
		
		usernameInput = GameObject.Find ("UsernameInput").GetComponent<InputField> ();
		passwordInput = GameObject.Find ("PasswordInput").GetComponent<InputField> ();
		
		usernameError = GameObject.Find("UsernameErrorText").GetComponent<Text>();
		passwordError = GameObject.Find("PasswordErrorText").GetComponent<Text>();
		
		googleButton.GetComponentInChildren<Text>().text = Texts.inst.get ("Google Login");
		guestButton.GetComponentInChildren<Text>().text = Texts.inst.get ("Enter as guest");
		// The label text set in the scene is itself the translation key, so each label is replaced
		// by its own translated form.
		facebookLoginButton.GetComponentInChildren<Text>().text = Texts.inst.get (facebookLoginButton.GetComponentInChildren<Text>().text);

		loginRegisterButton.GetComponentInChildren<Text>().text = Texts.inst.get ("Login") + " / " + Texts.inst.get ("Register");
		loginButton.GetComponentInChildren<Text>().text = Texts.inst.get (loginButton.GetComponentInChildren<Text>().text);
		registerButton.GetComponentInChildren<Text>().text = Texts.inst.get (registerButton.GetComponentInChildren<Text>().text);
		Text usernameText = GameObject.Find("UsernameText").GetComponent<Text>();
		Text passwordText = GameObject.Find("PasswordText").GetComponent<Text>();
		usernameText.text = Texts.inst.get (usernameText.text);
		passwordText.text = Texts.inst.get (passwordText.text);
		Text lostPasswordText = GameObject.Find("LostPasswordText").GetComponent<Text>();
		GameObject underlineObj = GameObject.Find("UnderlineImage");
		lostPasswordText.text = Texts.inst.get (lostPasswordText.text);
		
		// The underline is three-quarters of the text width and 3 units high. For example, a
		// 200-wide label gets a 150 by 3 underline.
		underlineObj.GetComponent<Image>().rectTransform.SetSize(new Vector2(lostPasswordText.rectTransform.GetSize().x * 0.75f, 3f));


		Utils.addEventListener(lostPasswordText, onLostPassClick, EventTriggerType.PointerDown);

		usernameError.text = string.Empty;

		Text versionText = GameObject.Find ("VersionText").GetComponent<Text>();
		versionText.text = Texts.inst.get ("Version") + " " + ModelLocator.getInstance().getAppVersion();

		GameObject popupsController = Utils.FindInactiveGameObject(uiCanvas, "PopupManager");
		popupsController.SetActive(true);
		// Turned on here, but the next OblalinUpdate hides it again unless realInit has started an
		// auto-login.
		waitingCover.SetActive(true);
	}

	/// <summary>
	/// Auto-login runs only when remember-me was stored as 1, the model's clientDropped flag is
	/// false, and the scene has no dontLogin parameter. It replays the saved nickname, password and
	/// id.
	/// </summary>
	private void realInit()
	{
		if(PlayerPrefs.GetInt("rememberMe") == 1 && model.clientDropped == false && Scenes.getParam("dontLogin") == string.Empty)
		{
			model.selfPlayerInfo.nickname = PlayerPrefs.GetString("rememberMeUsername");
			model.selfPlayerInfo.password = PlayerPrefs.GetString("rememberMePassword");
			model.selfPlayerInfo.id = PlayerPrefs.GetInt("rememberMeID");

			loggingIn = true;

			// Each credential is escaped as a single path segment. For example, "a/b" becomes
			// "a%2Fb", so it cannot split the URL into extra segments.
			WWWClient client = new WWWClient(this, Config.LOGIN_URL + "/username/" + Uri.EscapeDataString(model.selfPlayerInfo.nickname) + "/password/" + Uri.EscapeDataString(model.selfPlayerInfo.password) + 
				"/gameID/" + Config.GAME_ID + "/restoreIAP/" + Config.ENABLE_IAP);
			client.OnDone = onLoginResult;
			client.Request();
			client.OnFail = new WWWClient.FinishedDelegate(onLoginFailed);
			client.OnDisposed = new WWWClient.DisposedDelegate(onLoginTimeout);
			// After 8 seconds the client is disposed and onLoginTimeout reports the failure.
			client.Timeout = 8f;

		}
	}

	private void OnInitComplete()
	{
	}
	
	
	private void OnHideUnity(bool isGameShown)
	{
		
	}

	/// <summary>
	/// Shared result handler for remembered, typed and Facebook logins. A reply of exactly "1" is
	/// treated as a rejection; anything else is parsed as the player's JSON record.
	/// </summary>
	private void onLoginResult(WWW www)
	{
		Debug.Log ("LoginDone:" + www.text);
		loggingIn = false;
		if(www.text == "1")
		{
			// Clears remember-me so a rejected saved account is not replayed on the next start.
			PlayerPrefs.SetInt("rememberMe", 0);
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Wrong username or password"));
		}
		else
		{
			try
			{
				JSONNode response = JSON.Parse(www.text);
				
				string username = response["nickname"].Value;
				string password = response["password"].Value;
				
				model.selfPlayerInfo.nickname = username;
				model.selfPlayerInfo.password = password;
				model.selfPlayerInfo.id = Utils.parseInt(response["id"].Value);
				model.selfPlayerInfo.firstName = response["first_name"].Value;
				model.selfPlayerInfo.lastName = response["last_name"].Value;
				model.selfPlayerInfo.avatar = response["avatar_thumb"].Value;
				model.numCoins = Utils.parseInt (response["coins"].Value);
				model.selfPlayerInfo.age = Utils.parseInt (response["age"].Value);
				model.selfPlayerInfo.gender = response["gender"].Value;
				model.selfPlayerInfo.eloPoints = Utils.parseInt (response["elo_points"].Value);
				// Both an empty value and "0" are stored as no external id.
				model.selfPlayerInfo.externalID = (response["external_id"].Value != string.Empty && response["external_id"].Value != "0") ? response["external_id"].Value : string.Empty;
				model.selfPlayerInfo.role = Utils.parseInt (response["role"].Value);


				// The comma-separated purchase list becomes one PlayerPrefs flag per catalog. For
				// example, "a,b" sets the keys "a" and "b" to 1.
				string purchases = response["purchases"].Value;

				if(purchases != null && purchases != string.Empty && purchases.Length > 0)
				{
					string [] catalogs = purchases.Split(new char[]{','});
					foreach(string catalog in catalogs)
					{
						PlayerPrefs.SetInt(catalog, 1);
					}
				}

			
				// Credentials are saved only for roles above guest whose external_id is "0", so
				// guest and Facebook-linked accounts are never replayed by the password
				// auto-login.
				if(model.selfPlayerInfo.role > ModelLocator.ROLE_GUEST && response["external_id"].Value == "0")
				{
					PlayerPrefs.SetInt("rememberMe", 1);
					PlayerPrefs.SetString("rememberMeUsername", username);
					PlayerPrefs.SetString("rememberMePassword", password);
					PlayerPrefs.SetInt("rememberMeID", model.selfPlayerInfo.id);
				}
		
				Scenes.Load("LoggedLobbyScene" , null);

			}
			catch(Exception ex)
			{
				// Any parse or field error leaves the player on this scene with a
				// connection-failure popup.
				Utils.trace("[ERROR]onLoginResult:" + ex.Message);
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
			}
		}

	}

	/// <summary>
	/// Network failure for the password-style logins. On desktop, closing the popup returns to
	/// InitScene.
	/// </summary>
	private void onLoginFailed(WWW www)
	{
		Utils.trace("Google Login failed:" + www.error);
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"), (int buttonIndex) =>
		{
			if(Config.OS == "desktop")
			{
				onBackClick();
			}
		});
		loggingIn = false;
	}

	/// <summary>
	/// The guest variants also re-enable the guest button that onGuestClick disabled.
	/// </summary>
	private void onGuestLoginFailed(WWW www = null)
	{
		loggingIn = false;
		guestButton.enabled = true;
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guest login failed. Please try again"), (int buttonIndex) =>
		{
			if(Config.OS == "desktop")
			{
				onBackClick();
			}
		});
	}

	private void onLoginTimeout()
	{
		Utils.trace("Google Login timedout");
		loggingIn = false;
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"), (int buttonIndex) =>
		{
			if(Config.OS == "desktop")
			{
				onBackClick();
			}
		});
	}

	private void onGuestLoginTimeout()
	{
		loggingIn = false;
		guestButton.enabled = true;
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guest login failed. Please try again"), (int buttonIndex) =>
		{
			if(Config.OS == "desktop")
			{
				onBackClick();
			}
		});
	}

	/// <summary>
	/// Disables the button so a second guest request cannot start while one is pending.
	/// </summary>
	private void onGuestClick()
	{
		guestButton.enabled = false;
		loggingIn = true;
		WWWClient client = new WWWClient(this, Config.GUEST_URL);
		client.OnDone = onGuestLoginResult;
		client.Request();
		client.OnFail = new WWWClient.FinishedDelegate(onGuestLoginFailed);
		client.OnDisposed = new WWWClient.DisposedDelegate(onGuestLoginTimeout);
		client.Timeout = 8f;
	}

	/// <summary>
	/// A reply of "[]" means no guest account is given. Any other reply is parsed like
	/// onLoginResult, but it also clears vip and the Facebook and Google flags, and it never saves
	/// remember-me.
	/// </summary>
	private void onGuestLoginResult(WWW www)
	{
		Debug.Log ("LoginDone:" + www.text);
		if (www.text == "[]") {
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get ("You cant use guest account anymore. Please register"), (int buttonIndex) => {
				if (Config.OS == "desktop") {
					onBackClick ();
				}
			});
			loggingIn = false;
		} else {
			Debug.Log ("LoginDone:" + www.text);
					loggingIn = false;
					try {
							JSONNode response = JSON.Parse (www.text);

							string username = response["nickname"].Value;
							string password = response["password"].Value;

							model.selfPlayerInfo.nickname = username;
							model.selfPlayerInfo.password = password;
							model.selfPlayerInfo.id = Utils.parseInt (response["id"].Value);
							model.selfPlayerInfo.firstName = response["first_name"].Value;
							model.selfPlayerInfo.lastName = response["last_name"].Value;
							model.selfPlayerInfo.avatar = response["avatar_thumb"].Value;
							model.numCoins = Utils.parseInt (response["coins"].Value);
							model.selfPlayerInfo.age = Utils.parseInt (response["age"].Value);
							model.selfPlayerInfo.gender = response["gender"].Value;
							model.selfPlayerInfo.eloPoints = Utils.parseInt (response["elo_points"].Value);
							model.selfPlayerInfo.vip = false;
							model.selfPlayerInfo.externalID = (response["external_id"].Value != string.Empty && response["external_id"].Value != "0") ? response["external_id"].Value : string.Empty;
							model.selfPlayerInfo.role = Utils.parseInt (response["role"].Value);
							model.loggedWithFacebook = false;
							model.loggedWithGoogle = false;
					
							Scenes.Load ("LoggedLobbyScene", null);
					} catch (Exception ex) {
							Utils.trace ("[ERROR]onGuestLoginResult:" + ex.Message);
							// Re-enabled so the player can retry after a malformed reply.
							guestButton.enabled = true;
							ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup (Texts.inst.get ("Login failed. Please ensure you have internet connection and try again") + "\n" + ex.Message);
					}
			}
	}


	/// <summary>
	/// Both fields are checked before returning so both errors can show at once. Each needs at
	/// least 4 characters: "abc" fails and "abcd" passes.
	/// </summary>
	private void onLoginClick()
	{
		bool errorPresent = false;
		
		usernameError.text = string.Empty;
		passwordError.text = string.Empty;
		
		if(usernameInput.text.Length < 4)
		{
			usernameError.text = Texts.inst.get("Enter at least 4 symbols");
			errorPresent = true;
		}
		
		if(passwordInput.text.Length < 4)
		{
			passwordError.text = Texts.inst.get("Enter at least 4 symbols");
			errorPresent = true;
		}
		
		if(!errorPresent)
		{
			model.selfPlayerInfo.nickname = usernameInput.text;
			model.selfPlayerInfo.password = passwordInput.text;
			loggingIn = true;
			WWWClient client = new WWWClient(this, Config.LOGIN_URL + "/username/" + Uri.EscapeDataString(model.selfPlayerInfo.nickname) + "/password/" + Uri.EscapeDataString(model.selfPlayerInfo.password) + 
				"/gameID/" + Config.GAME_ID + "/restoreIAP/" + Config.ENABLE_IAP);
			client.OnDone = onLoginResult;
			client.Request();
			client.OnFail = new WWWClient.FinishedDelegate(onLoginFailed);
			client.OnDisposed = new WWWClient.DisposedDelegate(onLoginTimeout);
			client.Timeout = 8f;
		}
	}

	private void onRegisterClick()
	{
		Scenes.Load("RegisterScene", null);
	}

	private void onLostPassClick(Text target)
	{
		showLostPopUp(string.Empty);
	}

	/// <summary>
	/// Reopens the email prompt with errAdd appended to its message, so an invalid entry loops back
	/// until the player sends a valid email or cancels.
	/// </summary>
	private void showLostPopUp(string errAdd)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowInputPopup2(
			Texts.inst.get("Enter you email and we will send you a new password") + errAdd,
			string.Empty,  string.Empty, Texts.inst.get("Send new password"), Texts.inst.get("Cancel"),
			(string responseStr, int buttonIndex) =>
			{
				// Only button index 0 sends the request. Any other index closes the prompt without
				// doing anything.
				if(buttonIndex==0)
				{
					if(RegexUtilities.IsValidEmail(responseStr))
					{
						WWWClient client = new WWWClient(this, Config.FORGOT_URL + "/email/" + Uri.EscapeDataString(responseStr));
						client.OnDone = onLostPassResult;
						client.Request();
						client.OnFail = new WWWClient.FinishedDelegate(onLostPassFailed);
						client.OnDisposed = new WWWClient.DisposedDelegate(onLostPassTimeout);
						client.Timeout = 10f;
					}
					else
					{
						showProblematicLostPass(Texts.inst.get("Invalid email"));
					}
				}
			}
		);
	}

	private void showProblematicLostPass(string errText)
	{
		// Wraps the error in the popup's highlight colour tag below a blank line.
		showLostPopUp("\n\n<color=highlight>" + errText + "</color>");
	}

	private void onLostPassResult(WWW www)
	{
		// A reply of 1 reopens the prompt with a not-exist error and 9 confirms the send. Any
		// other value, including unparsable text, shows nothing.
		int result = Utils.parseInt(www.text);
		if(result == 1)
		{
			showProblematicLostPass(Texts.inst.get("The email does not exist"));
		}
		else if(result == 9)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("New password was sent"));
		}
	}

	private void onLostPassFailed(WWW www)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
	}

	private void onLostPassTimeout()
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
	}

	/// <summary>
	/// Reveals the login form and moves the remaining buttons around it. Facebook moves to Google's
	/// old height, Google and Guest move to LoginRegister's old height, and the buttons canvas is
	/// inset 100 from the left with a width of 300.
	/// </summary>
	private void onLoginRegisterClick()
	{
		Debug.Log ("onLoginRegisterClick");
		loginCanvas.SetActive (true);

		// Read before LoginRegisterButton is deactivated, since GameObject.Find cannot find it
		// afterwards.
		var loginRegisterY = GameObject.Find ("LoginRegisterButton").transform.position.y;
		var googleY = googleButton.transform.position.y;

		GameObject.Find ("LoginRegisterButton").SetActive (false);
		GameObject.Find ("FacebookLoginButton").transform.position = new Vector3 (GameObject.Find ("FacebookLoginButton").transform.position.x, googleY);
		googleButton.transform.position = new Vector3 (googleButton.transform.position.x, loginRegisterY);
		guestButton.transform.position = new Vector3(guestButton.transform.position.x, loginRegisterY);
		buttonsCanvas.GetComponent<RectTransform> ().SetInsetAndSizeFromParentEdge (RectTransform.Edge.Left, 100, 300);
	}

	/// <summary>
	/// Logs out first so every attempt starts a fresh login. Android and Apple use the SDK dialog
	/// directly; other platforms open the OAuth page in the browser and poll the server for the
	/// token.
	/// </summary>
	private void onFBLoginClick()
	{
		Debug.Log("onFBLoginClick");
		facebookLoginButton.interactable = false;
		loggingIn = true;
		FB.LogOut();
		if(Config.OS == "android" || Config.OS == "apple")
		{
			try
			{
				FB.LogInWithReadPermissions(new List<string>(Config.FACEBOOK_PERMISSIONS), HandleResult);
			}
			catch(Exception ex)
			{
				Utils.trace("[WARNING] fb login failed: " + ex.Message);
			}


		}
		else
		{
			string url = string.Format("https://graph.facebook.com/oauth/authorize?client_id={0}&redirect_uri={1}&state={2}&scope={3}",
			                           Config.FACEBOOK_APP_ID, Config.FACEBOOK_DESKTOP_LOGIN_URL, fbTokenKey, string.Join(",", Config.FACEBOOK_PERMISSIONS));
			Application.OpenURL(url);
			
			// Once the poll yields a token, the SDK login is invoked, which leads to HandleResult
			// as on mobile.
			StartCoroutine(CheckForToken((access_token)=>{
					Utils.trace("[INFO]User token got");
				try
				{
					FB.LogInWithReadPermissions(new List<string>(Config.FACEBOOK_PERMISSIONS), HandleResult);
				}
				catch(Exception)
				{
					Utils.trace("[WARNING] fb login failed 2");
				}
			}));
		}
	}
	/// <summary>
	/// Polls the token endpoint up to 30 times. A reply longer than 10 characters counts as the
	/// token and ends the loop. The listed placeholder or empty replies wait 1 second before the
	/// next try, while other short replies retry immediately. After 30 misses the button is
	/// re-enabled and loggingIn is cleared.
	/// </summary>
	private IEnumerator CheckForToken(Action<string> result)
	{
		bool logged = false;
		
		for(int i=0; i<30; i++)
		{
			var downloader = new WWW(Config.FACEBOOK_DESKTOP_GET_TOKEN_URL + "/key/" + fbTokenKey);
			
			yield return downloader;
			
			string accessToken = downloader.text;
			
			Debug.Log("TOKEN RECEIVED: " + accessToken);
			
			if(accessToken.Length > 10)
			{
				result(accessToken);
				logged = true;
				yield break;
			}
			else if(accessToken == "no_key" || accessToken == "not_exist" || accessToken == null || accessToken == string.Empty)
			{
				yield return new WaitForSeconds(1f);
			}
		}
		
		if(!logged)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Unable to login with facebook. Please try again");
			facebookLoginButton.interactable = true;
			loggingIn = false;
		}
	}

	private void onLogoClick(Image target)
	{
		Application.OpenURL(Config.WEB_URL);
	}
	
	/// <summary>
	/// Callback of the SDK login. An error shows a popup, cancelling re-enables the button, and a
	/// non-empty raw result moves on to the Graph request for the user's id and names. An empty
	/// result is reported as a failure.
	/// </summary>
	protected void HandleResult(IResult result)
	{
		
		if (result == null) 
        {
			Utils.trace("[ERROR]FB - LOG ERROR");
			fbLoginFailed("null result");
			loggingIn = false;
            return;
        }
		
		string error = result.Error;
		string rawResult = result.RawResult;
		bool cancelled = result.Cancelled;
	
		if (!string.IsNullOrEmpty(error)) 
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Login failed\n " + result.Error);
			loggingIn = false;
		}
		else if (cancelled) 
		{
			loggingIn = false;
			facebookLoginButton.interactable = true;
		}
		else if (!string.IsNullOrEmpty (rawResult)) 
		{
			AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;

			var userToken = string.Empty;
			if(token != null)
			{
				userToken += token.TokenString;
			}

			FB.API("/me?fields=id,first_name,last_name", HttpMethod.GET, delegate(IGraphResult apiResult){ onFBUserInfo(apiResult);});
		} 
		else 
		{
			loggingIn = false;
			fbLoginFailed("empty response");
		}
	}
	
	/// <summary>
	/// Checks the Graph reply step by step, returning early with a popup on a null result, an
	/// error, a missing dictionary or a missing id. It then builds the registration URL from the
	/// id, names, optional email, gender and access token.
	/// </summary>
	private void onFBUserInfo(IGraphResult result)
	{
		if(result == null)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Error loggin in.");
			return;
		}
		
		if(result.Error != null && result.Error != string.Empty)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(result.Error);
			return;
		}
		
		IDictionary<string, object> data = result.ResultDictionary;
		
		if(data == null)
		{
			Utils.trace("[ERROR] #onFBUserInfo result.ResultDictionary is NULL");
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Error loggin in.");
			return;
		}
		
		if(!data.ContainsKey("id"))
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Error loggin in. Please try again");
			Utils.trace("[ERROR] Unable to login with facebook. No ID");
			return;
		}
		
		string first_name = data.ContainsKey("first_name") ? (string)data["first_name"] : string.Empty;
		string last_name = data.ContainsKey("last_name") ? (string)data["last_name"] : string.Empty;
		string email = data.ContainsKey("email") ? (string)data["email"] : string.Empty;
		string gender = data.ContainsKey("gender") ? (string)data["gender"] : string.Empty;
		string id = (string)data["id"];

		// When the reply has no email key this stays empty and the segment is left out of the URL;
		// otherwise it becomes "/email/" plus the address.
		string em_param = email;

		if (data.ContainsKey ("email")) {
			em_param = "/email/" + email;
		}

		// Spaces are removed before the names go into path segments. For example, "Mary Ann"
		// becomes "MaryAnn".
		first_name = first_name.Replace(" ", string.Empty);
		last_name = last_name.Replace(" ", string.Empty);
		Facebook.Unity.AccessToken token = AccessToken.CurrentAccessToken;
		string userToken = string.Empty;
		if(token != null)
		{
			userToken += token.TokenString;
		}
		Utils.trace("User access token received");
		
		urlLoginFB = Config.REGISTER_FB_URL + "/id/" + id + "/is_new_scoped_id/yep" + em_param + "/gender/" + gender + 
			"/first_name/" + first_name + "/last_name/" + last_name + "/atoken/" + userToken;

		// Cleared so a Facebook session is not replaced by a remembered password login on the next
		// start.
		PlayerPrefs.SetInt("rememberMe", 0);
		startFBLogin(urlLoginFB);
	}

	private void startFBLogin(string url)
	{
		StartCoroutine(LoginFB(url));
	}

	/// <summary>
	/// Sends the registration GET. A network error shows a popup; any other outcome passes the body
	/// text on to onFBLoginResult.
	/// </summary>
	IEnumerator LoginFB(string urlLoginFB)
	{		
		UnityWebRequest www = UnityWebRequest.Get(urlLoginFB);
		
		if (www==null)
		{
			yield break;
		}

		yield return www.Send ();

		if (www!=null && www.isNetworkError)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + www.error);
			
		}
		else
		{
			string text = (www == null || www.downloadHandler == null) ? string.Empty : www.downloadHandler.text;
			onFBLoginResult(text);
		}
	}
	
	
	private void onFBFail(WWW data)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + data.error);
	}

	private void onFBFailTimeout()
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
	}

	/// <summary>
	/// A one-character reply is read as a code: 1 shows the login-failed popup and 6 shows the
	/// IP-limit popup. Anything else must be four comma-separated parts starting with 9. For
	/// example, "9,f_x,e1,42" gives the username "f_x", the external id "e1" and the id 42.
	/// </summary>
	private void onFBLoginResult(string text)
	{
		if(text == null)
		{
			onFBLoginTimeout();
			return;
		}
		// Cleared before the reply is checked, so every branch below leaves the waiting cover
		// hidden.
		loggingIn = false;
		if(text.Length == 1)
		{
			int result = Utils.parseInt(text);
			
			switch(result)
			{
				case 1:
					onFBLoginTimeout();
				return;
				
				case 6:
					ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Too many registrations from this IP. Please report this problem");
				return;
			}
			
		}
		
		string[] resultParts = text.Split(new char[]{','});
		if (resultParts == null) 
        {
            return;
        }
        if(resultParts.Length != 4 || Utils.parseInt(resultParts[0]) != 9)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
		}
		else
		{
			fbResultOrigUsername = resultParts[1];
			fbResultExtID = resultParts[2];
			fbResultID = Utils.parseInt(resultParts[3]);
			
			// A username beginning with "f_" makes the player choose a nickname before login; any
			// other username logs in directly.
			if(fbResultOrigUsername.IndexOf("f_") == 0)
			{
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowInputPopup(Texts.inst.get("Select username") + "\n\n", string.Empty , string.Empty, "OK",
					(string responseStr, int buttonIndex) =>
					{
							// Requires at least 4 characters, the same minimum as the typed login
							// form.
							if(responseStr.Length > 3)
							{
								fbResultUsername = responseStr;
								WWWClient client = new WWWClient(this, Config.CHANGE_NICK_URL);
								client.AddData("new_nickname", responseStr);
								client.AddData("id", fbResultID.ToString());
								client.OnDone = onChangeNickResult;
								client.Request();
								client.OnFail = new WWWClient.FinishedDelegate(onChangeNickFailed);
								client.OnDisposed = new WWWClient.DisposedDelegate(onChangeNickTimeout);
								client.Timeout = 8f;
							}
							else
							{
								showProblematicNickname(Texts.inst.get("Invalid nickname"));
							}
					}
				);
			}
			else
			{
				facebookDone(fbResultOrigUsername, fbResultExtID, fbResultID);
			}
		}
	}

	/// <summary>
	/// "ok" finishes login under the chosen nickname. The known error codes map to specific
	/// messages and any other reply shows a generic one, followed by the nickname prompt again.
	/// </summary>
	private void onChangeNickResult(WWW www)
	{
		string result = www.text;

		if(result == "ok")
		{
			facebookDone(fbResultUsername, fbResultExtID, fbResultID);
		}
		else
		{
			string errorStr = "Error. Try again";
			switch(result)
			{
				case "not_logged":
				errorStr = "You are not logged in";
				break;
				
				case "nickname_taken":
				errorStr = "Nickname is taken";
				break;
				
				case "invalid_nickname":
				errorStr = "Invalid nickname";
				break;
			}
			showProblematicNickname(Texts.inst.get(errorStr));
		}
	}


	/// <summary>
	/// Reopens the nickname prompt with the error highlighted and sends whatever the player enters
	/// to the nickname-change endpoint.
	/// </summary>
	private void showProblematicNickname(string errText)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowInputPopup(Texts.inst.get("Select username") + "\n\n<color=highlight>" + errText + "</color>", string.Empty , string.Empty, "OK",
		    (string responseStr, int buttonIndex) =>
			{
								fbResultUsername = responseStr;
								WWWClient client = new WWWClient(this, Config.CHANGE_NICK_URL);
								client.AddData("new_nickname", responseStr);
								client.AddData("id", fbResultID.ToString());
								client.OnDone = onChangeNickResult;
								client.Request();
								client.OnFail = new WWWClient.FinishedDelegate(onChangeNickFailed);
								client.OnDisposed = new WWWClient.DisposedDelegate(onChangeNickTimeout);
								client.Timeout = 8f;
            }
		);
	}

	/// <summary>
	/// If the nickname change fails or times out, login still proceeds under the server's original
	/// username, so the player is not stuck.
	/// </summary>
	private void onChangeNickFailed(WWW www)
	{
		facebookDone(fbResultOrigUsername, fbResultExtID, fbResultID);
	}

	private void onChangeNickTimeout()
	{
		facebookDone(fbResultOrigUsername, fbResultExtID, fbResultID);
	}
	
	/// <summary>
	/// Logs in by external id instead of password, through the same onLoginResult as the other
	/// paths. The external id sent here means that handler does not save the credentials.
	/// </summary>
	private void facebookDone(string username, string extID, int id)
	{
		model.selfPlayerInfo.nickname = username;
		model.selfPlayerInfo.id = id;
		model.loggedWithFacebook = true;
		WWWClient client = new WWWClient(this, Config.LOGIN_URL + "/username/" + model.selfPlayerInfo.nickname + "/external_id/" + extID + "/gameID/" + Config.GAME_ID + "/restoreIAP/" + Config.ENABLE_IAP);
		client.OnDone = onLoginResult;
		client.Request();
		client.OnFail = new WWWClient.FinishedDelegate(onLoginFailed);
		client.OnDisposed = new WWWClient.DisposedDelegate(onLoginTimeout);
		client.Timeout = 8f;
	}

	private void onFBLoginFailed(WWW www)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
	}
	
	private void onFBLoginTimeout()
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again"));
	}

	/// <summary>
	/// Adds the cause on a new line below the translated failure message.
	/// </summary>
	private void fbLoginFailed(string cause)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Login failed. Please ensure you have internet connection and try again") + "\n" + cause);
	}

	private void onBackClick()
	{
		Debug.Log ("onBackClick");
		Scenes.Load("InitScene", null);
	}

	private void onExitClick()
	{
		Application.Quit ();
	}

	/// <summary>
	/// Stops the token poll and the registration coroutine so their callbacks cannot touch this
	/// scene's widgets after it is destroyed.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// The cover's state is changed only when it differs from loggingIn. The Escape key, which
	/// Unity also reports for the Android back button, returns to InitScene.
	/// </summary>
	protected override void OblalinUpdate()
	{
		base.OblalinUpdate ();
		if (waitingCover != null && this.loggingIn != waitingCover.activeSelf) {
			waitingCover.SetActive(this.loggingIn);
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			onBackClick();
		}

	}


}
