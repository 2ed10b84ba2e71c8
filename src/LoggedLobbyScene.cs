/*
 * Runs the logged-in lobby screen. It wires the scene's buttons and cosmetic menus, shows the
 * player's nickname, coins and avatar, opens the game server connection if none exists yet, and
 * switches between the connect, reconnect, button and seeking panels. Other code reaches this
 * screen only through public static pending fields, which the per-frame OblalinUpdate reads,
 * applies and clears, so UI changes and scene loads happen on the update loop. Start must run
 * setupUI before realInit, because realInit and showState use the references that setupUI caches.
 * A room search sends a text command, then counts whole-second ticks in UpdateEverySecond until a
 * waiting join response loads the waiting scene, the user cancels, or the timeout hides the
 * seeking panel.
 */
using System;
using FireSocket;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity component for the lobby scene. Awake only defers to the base class, and recurring work
/// happens in the overridden OblalinUpdate, not in Update.
/// </summary>
public class LoggedLobbyScene : OblalinMonoBehaviour
{
    /// <summary>
    /// Taken from the singleton when the component is constructed; realInit reads the singleton
    /// again after the connection check begins.
    /// </summary>
    private ModelLocator model = ModelLocator.getInstance();

    /// <summary>
    /// These statics are written outside this instance and read and cleared in OblalinUpdate, which
    /// applies them to the UI. An empty string or false means nothing is pending.
    /// </summary>
    public static string pendingState = string.Empty;
    public static string pendingAdminMessage = string.Empty;

    private Button backButton;

    private Button exitButton;

    private Button startButton;

    private Button showRoomsButton;

    private Button createRoomButton;

    private Button facebookGameButton;

    private Button steamGameButton;

    private Button removeADSButton;

    private Button discordButton;

    private Button cancelButton;

    private Button coinsButton;

    private GameObject buttonsCanvas;

    private GameObject reconnectCanvas;

    private GameObject connectCanvas;

    private GameObject startGameCanvas;

    private GameObject coinsPanelCanvas;

    private GameObject uiCanvas;

    private Text nicknameText;

    private Image avatarImage;

    private Slider progressSlider;

    /// <summary>
    /// Search limit in ticks of UpdateEverySecond. With 30, ten ticks put the progress slider at
    /// 1000/30 = 33.
    /// </summary>
    private int SEEK_ROOM_TIMEOUT_S = 30;

    /// <summary>
    /// Static so cancelSeekTimer can reset it without a lobby instance; counts ticks since the
    /// current search began.
    /// </summary>
    public static int elapsedSecs = 0;


    /// <summary>
    /// True while a search is running; UpdateEverySecond advances the timer only while it is set.
    /// </summary>
    public static bool seekingRoom = false;

    /// <summary>
    /// Set outside this instance when the coin count changes; OblalinUpdate clears it and redraws
    /// the coins label from model.numCoins.
    /// </summary>
    public static bool pendingCoinsUpdate = false;

    /// <summary>
    /// A value of zero or less means no room is pending. onJoinTableResponse sets it and
    /// OblalinUpdate consumes it.
    /// </summary>
    public static int pendingJoinedRoomID;

    /// <summary>
    /// Set outside this instance; OblalinUpdate clears it and runs the popup, cancel and logout
    /// sequence.
    /// </summary>
    public static bool pendingOverride = false;


    /// <summary>
    /// Per-instance flag that carries the override from OblalinUpdate to the next whole-second
    /// tick, which loads the online scene.
    /// </summary>
    private bool pendingInSecondOverride = false;

    /// <summary>
    /// Whole-second game time at which the next tick may run. Starting at 1 means the first tick
    /// comes once Time.time reaches one second.
    /// </summary>
    private int nextUpdate = 1;


    private GameObject pawnsMenu;

    private GameObject dicesMenu;

    private GameObject boardsMenu;

    private GameObject top100Panel;

    /// <summary>
    /// Only resets the static timer state. It does not hide the seeking panel or tell the server to
    /// stop searching.
    /// </summary>
    public static void cancelSeekTimer()
    {
        elapsedSecs = 0;
        seekingRoom = false;
    }

    override protected void Awake()
    {
        base.Awake();
    }


    /// <summary>
    /// setupUI fills the cached references that realInit and showState use, so the order of these
    /// two calls matters.
    /// </summary>
    void Start()
    {
        setupUI();
        realInit();
        // GameObject.Find returns only active objects, so this works only while ExitButton is
        // active. It stays visible on Android, and on desktop builds other than WebGL.
        GameObject.Find("ExitButton").SetActive(Application.platform == RuntimePlatform.Android || (Utils.isDesktop() && Application.platform != RuntimePlatform.WebGLPlayer));
        // The coins button stays only when IAP is enabled and the store is "google" or "amazon".
        // realInit has already written the coin count into it.
        GameObject.Find("CoinsButton").SetActive(Config.ENABLE_IAP && (Config.ANDROID_STORE == "google" || Config.ANDROID_STORE == "amazon"));
        
        // Also called every second from UpdateEverySecond, so the button can appear after billing
        // state changes.
        updateNoADSButton();
        try
        {
        }
        catch (Exception e)
        {
            Utils.trace("[ERROR] Rewarded ADS problem: " + e.Message);
        }
    }

    /// <summary>
    /// Only stores the room id when there is no error, the server answered "waiting" and the lobby is
    /// the current scene (a room list handles its own joins). The scene
    /// switch happens later in OblalinUpdate.
    /// </summary>
    public void onJoinTableResponse(Packet packet)
    {
        // Registered in realInit only for JOIN_TABLE_RESPONSE, so the cast assumes that packet
        // type.
        JoinTableResponseCmd message = (JoinTableResponseCmd)packet.message;
        if (message.errorCode == BaseErrorCodes.ERRCODE_NO_ERROR && message.joined == "waiting" && Scenes.currentSceneName == "LoggedLobbyScene")
        {
            pendingJoinedRoomID = message.roomID;

        }
    }

    /// <summary>
    /// Caches every UI reference by object name. Objects that may be inactive are reached through
    /// Utils.FindInactiveGameObject under uiCanvas, because GameObject.Find skips inactive objects.
    /// Most button labels use their scene text as the key into Texts.inst and replace it with the
    /// translation.
    /// </summary>
    private void setupUI()
    {
       uiCanvas = GameObject.Find("UI Canvas");
        startButton = GameObject.Find("StartButton").GetComponent<Button>();
        startButton.onClick.AddListener(() => { onStartClick(); });
        // The label authored in the scene is the lookup key, so the text is read before it is
        // overwritten.
        startButton.GetComponentInChildren<Text>().text = Texts.inst.get(startButton.GetComponentInChildren<Text>().text);

        showRoomsButton = GameObject.Find("ShowRoomsButton").GetComponent<Button>();
        showRoomsButton.onClick.AddListener(() => { onShowRoomsClick(); });
        showRoomsButton.GetComponentInChildren<Text>().text = Texts.inst.get(showRoomsButton.GetComponentInChildren<Text>().text);

        createRoomButton = GameObject.Find("CreateRoomButton").GetComponent<Button>();
        createRoomButton.onClick.AddListener(() => { onCreateRoomClick(); });
        createRoomButton.GetComponentInChildren<Text>().text = Texts.inst.get(createRoomButton.GetComponentInChildren<Text>().text);

        // Nested lookup through ButtonsCanvas, since that panel can be inactive when this runs.
        facebookGameButton = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas"), "FacebookGameButton").GetComponent<Button>();
        facebookGameButton.onClick.AddListener(() => { onFBGameClick(); });
        facebookGameButton.GetComponentInChildren<Text>().text = Texts.inst.get("FACEBOOK GAME");
        // Shown only for the android, apple and windows OS values. The Steam button below is shown
        // only for steam. enableButtons toggles whichever of the two matches the OS.
        facebookGameButton.gameObject.SetActive(Config.OS == "android" || Config.OS == "apple" || Config.OS == "windows");
        
        steamGameButton = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas"), "SteamGameButton").GetComponent<Button>();
        steamGameButton.onClick.AddListener(() => { onSteamGameClick(); });
        steamGameButton.GetComponentInChildren<Text>().text = "STEAM " + Texts.inst.get("game").ToUpper();
        steamGameButton.gameObject.SetActive(Config.OS == "steam");

        removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
        removeADSButton.onClick.AddListener(() => { onRemoveADSClick(); });
        removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(removeADSButton.GetComponentInChildren<Text>().text);

        discordButton = GameObject.Find("DiscordButton").GetComponent<Button>();
        discordButton.onClick.AddListener(() => { onDiscordClick(); });

        // Activated here so the popups shown later in this scene have an active manager.
        GameObject popupManager = Utils.FindInactiveGameObject(uiCanvas, "PopupManager");
        popupManager.SetActive(true);

        backButton = GameObject.Find("BackButton").GetComponent<Button>();
        backButton.onClick.AddListener(() => { onBackClick(); });
        exitButton = GameObject.Find("ExitButton").GetComponent<Button>();
        exitButton.onClick.AddListener(() => { onExitClick(); });
        Text versionText = GameObject.Find("VersionText").GetComponent<Text>();
        versionText.text = Texts.inst.get("Version") + " " + ModelLocator.getInstance().getAppVersion();
        coinsButton = GameObject.Find("CoinsButton").GetComponent<Button>();
        coinsButton.onClick.AddListener(() => { onCoinsClick(); });


        Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
        titleText.text = Texts.inst.get(titleText.text).ToUpper();

        nicknameText = GameObject.Find("NicknameText").GetComponent<Text>();
        avatarImage = GameObject.Find("AvatarImage").GetComponent<Image>();
        buttonsCanvas = Utils.FindInactiveGameObject(uiCanvas, "ButtonsCanvas");
        reconnectCanvas = Utils.FindInactiveGameObject(uiCanvas, "ReconnectCanvas");
        connectCanvas = Utils.FindInactiveGameObject(uiCanvas, "ConnectCanvas");
        startGameCanvas = Utils.FindInactiveGameObject(uiCanvas, "StartGameCanvas");
        Utils.FindInactiveGameObject(startGameCanvas, "SeekingText").GetComponent<Text>().text = Texts.inst.get("Seeking opponent..").ToUpper();
        cancelButton = Utils.FindInactiveGameObject(startGameCanvas, "CancelButton").GetComponent<Button>();
        cancelButton.onClick.AddListener(() => { onCancelClick(); });
        cancelButton.GetComponentInChildren<Text>().text = Texts.inst.get(cancelButton.GetComponentInChildren<Text>().text);
        reconnectCanvas.GetComponentInChildren<Text>().text = Texts.inst.get(reconnectCanvas.GetComponentInChildren<Text>().text);
        connectCanvas.GetComponentInChildren<Text>().text = Texts.inst.get(connectCanvas.GetComponentInChildren<Text>().text);
        Text seekingText = Utils.FindInactiveGameObject(startGameCanvas, "SeekingText").GetComponent<Text>();
        seekingText.text = Texts.inst.get(seekingText.text);

        progressSlider = Utils.FindInactiveGameObject(startGameCanvas, "ProgressSlider").GetComponent<Slider>();
        // The CoinsPanel container is switched on, but its YellowPanel child is hidden.
        // onCoinsClick later shows only YellowPanel.
        Utils.FindInactiveGameObject(uiCanvas, "CoinsPanel").SetActive(true);
        coinsPanelCanvas = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(uiCanvas, "CoinsPanel"), "YellowPanel");
        coinsPanelCanvas.SetActive(false);

        Image pawnButtonImage = GameObject.Find("PawnButtonImage").GetComponent<Image>();
        Utils.addEventListener(pawnButtonImage, onPawnClick, EventTriggerType.PointerClick);
        GameObject pawnsImagePanel = Utils.FindInactiveGameObject(uiCanvas, "PawnsImagePanel");
       
        // Built from a prefab and parented with worldPositionStays false, so it takes its layout
        // from the panel. The callback lets the menu open the coins panel.
        pawnsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/PawnsMenu"));
        pawnsMenu.GetComponent<PawnsMenuMono>().coinsMenuCallback = onCoinsClick;
        pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = false;
        pawnsMenu.transform.SetParent(pawnsImagePanel.transform, false);
        pawnsMenu.SetActive(false);

        Image diceButtonImage = GameObject.Find("DiceButtonImage").GetComponent<Image>();
        Utils.addEventListener(diceButtonImage, onDiceColorClick, EventTriggerType.PointerClick);
        // Unlike the pawns and boards menus, the dice menu is the panel already in the scene. Its
        // existing DicesMenu child is configured, and onDiceColorClick activates the whole panel.
        dicesMenu = Utils.FindInactiveGameObject(uiCanvas, "DicesImagePanel");
        dicesMenu.transform.Find("DicesMenu").GetComponent<DicesMenuMono>().coinsMenuCallback = onCoinsClick;
        dicesMenu.transform.Find("DicesMenu").GetComponent<DicesMenuMono>().isAnonymousUser = false;
        dicesMenu.SetActive(false);

        Image boardButtonImage = GameObject.Find("BoardButtonImage").GetComponent<Image>();
        Utils.addEventListener(boardButtonImage, onBoardClick, EventTriggerType.PointerClick);
        GameObject boardImagePanel = Utils.FindInactiveGameObject(uiCanvas, "BoardsImagePanel");
        // The panel is activated and cleared of existing children before the BoardMenu prefab
        // instance is added as its only intended child.
        boardImagePanel.SetActive(true);
        foreach (Transform child in boardImagePanel.transform)
        {
            Destroy(child.gameObject);
        }
        boardsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BoardMenu"));
        boardsMenu.GetComponent<BoardsMenuMono>().coinsMenuCallback = onCoinsClick;
        boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = false;
        boardsMenu.transform.SetParent(boardImagePanel.transform, false);
        boardsMenu.SetActive(false);

        Image ranksImage = Utils.FindInactiveGameObject(uiCanvas, "RanksImage").GetComponent<Image>();
        // The ranks image reacts on PointerDown, while the pawn, dice and board images react on
        // PointerClick.
        Utils.addEventListener(ranksImage, onRanksClick, EventTriggerType.PointerDown);
        top100Panel = Utils.FindInactiveGameObject(uiCanvas, "RanksPanel").gameObject;
        top100Panel.SetActive(false);
    }

    /// <summary>
    /// Fills in the player's data, makes sure a server connection exists, picks the first panel,
    /// and then shows at most one of an interstitial ad or a set-password prompt.
    /// </summary>
    private void realInit()
    {
        // Stored only while no id is saved yet, the id is positive, and the nickname contains
        // "Guest" nowhere.
        if (PlayerPrefs.GetInt("online_player_id", 0) == 0 && model.selfPlayerInfo.id > 0 && model.selfPlayerInfo.nickname.IndexOf("Guest") == -1)
        {
            PlayerPrefs.SetInt("online_player_id", model.selfPlayerInfo.id);
        }
        AchievementsManager.getInstance().tryGiveCoins();
        nicknameText.text = model.selfPlayerInfo.nickname;

        setNumCoins(model.numCoins);
        if (model.selfPlayerInfo.avatar != null && model.selfPlayerInfo.avatar.Length > 0)
        {
            // Adds a random r parameter to the avatar URL. "/a/1.png" gets "?r=…" and
            // "/a/1.png?s=2" gets "&r=…". The web host is prefixed unless the path contains
            // "http".
            char paramChar = (model.selfPlayerInfo.avatar.IndexOf('?') > -1) ? '&' : '?';
            String host = (model.selfPlayerInfo.avatar.IndexOf("http") > -1) ? String.Empty : Config.WEB_URL;
            loadImageSprite(host + model.selfPlayerInfo.avatar + paramChar + "r=" + new System.Random().Next(1, 9999999));
        }
        enableButtons();
        model = ModelLocator.getInstance();
        // The connection lives in the model and is created only when absent. Handlers and
        // callbacks are registered only at creation, after which Connect starts the connection.
        if (model.connection == null)
        {
            model.connection = new UnitySocketClient(Config.BGO_HOST, Config.GAME_PORT);
            model.connection.RegisterPacketHandler(Commands.CONNECTION_OVERRIDEN, new System.Action<Packet>(model.onConnectionOverriden));
            model.connection.RegisterPacketHandler(Commands.GAME_STARTING, new System.Action<Packet>(model.onGameStarting));
            model.connection.RegisterPacketHandler(Commands.SEAT_OUT_RESPONSE, new System.Action<Packet>(model.onSeatOut));
            model.connection.RegisterPacketHandler(Commands.ACCEPT_FB_GAME_RESPONSE, new System.Action<Packet>(model.onAcceptNewFBGame));
            model.connection.RegisterPacketHandler(Commands.FB_GAME_ABORTED_RESPONSE, new System.Action<Packet>(model.onFBGameAborted));
            model.connection.RegisterPacketHandler(Commands.ADMIN_MESSAGE, new System.Action<Packet>(model.onAdminMessage));
            model.connection.RegisterPacketHandler(Commands.ROOM_LOG_MESSAGE, new System.Action<Packet>(model.onRoomLog));
            model.connection.RegisterPacketHandler(Commands.JOIN_TABLE_RESPONSE, new System.Action<Packet>(onJoinTableResponse));
            model.connection.onConnectCallback = new System.Action<bool>(model.onConnect);
            model.connection.onFailedCallback = new System.Action<bool>(model.onFailed);
            model.connection.onDisconnectCallback = new System.Action<bool>(model.onDisconnected);
            model.connection.Connect();
        }
        if (model.pushNotifications != null && model.selfPlayerInfo != null)
        {
            model.pushNotifications.register(model.selfPlayerInfo.id, model.selfPlayerInfo.role == ModelLocator.ROLE_GUEST);
        }
        // model.connection is non-null at this point. A socket that is not yet connected shows the
        // connect panel; otherwise the lobby buttons show.
        showState((model.connection.isConnected == false) ? "init" : "logged");
        // The ad branch needs the config flag, ads not disabled by billing, and the scene
        // parameter showAds equal to "true". The interstitial is shown only on android or apple.
        if (Config.ALWAYS_SHOW_ADS && !Billing.getInstance().adsDisabled && Scenes.getParam("showAds") == "true")
        {
            if (Config.OS == "android" || Config.OS == "apple")
            {

                AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.INTERSTITIAL);
            }
        }
        else if (model.loggedWithFacebook && (PlayerPrefs.GetInt("fb_pass_set") != 1) && model.selfPlayerInfo.password != null && model.selfPlayerInfo.password.Length == 5)
        {
            showSetPasswordFacebookGoogle();
        }
        else if (model.loggedWithGoogle && (PlayerPrefs.GetInt("google_pass_set") != 1) && model.selfPlayerInfo.password != null && model.selfPlayerInfo.password.Length == 5)
        {
            showSetPasswordFacebookGoogle();
        }
    }

    /// <summary>
    /// Shows an input popup and re-shows itself with an error line until a valid password is
    /// entered. errText is placed in the highlighted line under the message, and it is empty on the
    /// first prompt.
    /// </summary>
    private void showSetPasswordFacebookGoogle(string errText = "")
    {
        ElnovexSingleton<Elnovex.PopupManager>.instance.ShowInputPopup(Texts.inst.get("Please set a password for your Oblalin account. This will help you recover your account if social login stops working") + "\n\n<color=highlight>" + errText + "</color>", String.Empty,string.Empty, "OK", (string responseStr, int buttonIndex) => {

            // Length is counted after trimming. "  abc  " gives 3 and re-prompts, and 6 to 16
            // characters are sent.
            if (responseStr.Trim().Length < 6 || responseStr.Trim().Length > 16)
            {
                showSetPasswordFacebookGoogle(Texts.inst.get("Please enter between 6 and 16 symbols"));
            }
            else
            {
                // Sends the current stored password, the trimmed new one and the external id.
                // Result, failure and disposal each go to their own handler below.
                WWWClient request = new WWWClient(this, Config.SET_FB_GOOGLE_PASS_URL);
                request.AddData("currentpass", model.selfPlayerInfo.password);
                request.AddData("newpass", responseStr.Trim());
                request.AddData("ext_id", model.selfPlayerInfo.externalID);
                request.OnDone = onFBSetResult;
                request.OnFail = onFBSetFailed;
                request.OnDisposed = onFBSetTimedout;
                request.Request();
                request.Timeout = 8;
                Utils.trace("Request called!");
            }
        });
    }

    /// <summary>
    /// Failure count shared by the result, fail and timeout handlers. Counts 0 and 1 re-prompt;
    /// from the third failure on, only the counter grows.
    /// </summary>
    private int fbSetFailedTimes = 0;

    /// <summary>
    /// Only the exact body "ok" counts as success. It sets the flag for the current login type so
    /// realInit no longer prompts. Any other body is shown in the retry message.
    /// </summary>
    private void onFBSetResult(WWW www)
    {
        Utils.trace("FBSet:" + www.text);
        if (www.text == "ok")
        {
            if (model.loggedWithFacebook)
            {
                PlayerPrefs.SetInt("fb_pass_set", 1);
            }
            else if (model.loggedWithGoogle)
            {
                PlayerPrefs.SetInt("google_pass_set", 1);
            }
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Thank you! Now you can also login with your nickname and password");
        }
        else
        {
            if (fbSetFailedTimes < 2)
            {
                showSetPasswordFacebookGoogle(Texts.inst.get("Sending failed. Please try again") + " (" + www.text + ")");
            }
            fbSetFailedTimes++;
        }
    }

    private void onFBSetFailed(WWW www)
    {
        Utils.trace("FBSetERROR:" + www.error + "|" + www.text);
        if (fbSetFailedTimes < 2)
        {
            showSetPasswordFacebookGoogle(Texts.inst.get("Sending failed. Please try again"));
        }
        fbSetFailedTimes++;

    }


    /// <summary>
    /// Wired to OnDisposed of the request and treated like any other failure.
    /// </summary>
    private void onFBSetTimedout()
    {
        if (fbSetFailedTimes < 2)
        {
            showSetPasswordFacebookGoogle(Texts.inst.get("Sending failed. Please try again"));
        }
        fbSetFailedTimes++;
    }

    /// <summary>
    /// Shown only when IAP is on, the OS is android, billing has restored, ads are not yet
    /// disabled, and the game has been opened more than once.
    /// </summary>
    private void updateNoADSButton()
    {
        if (removeADSButton != null && removeADSButton.gameObject != null)
        {
            int numGameOpens = PlayerPrefs.GetInt("numGameOpens", 0);
            removeADSButton.gameObject.SetActive(Config.ENABLE_IAP && Config.OS == "android" && Billing.getInstance().restored && !Billing.getInstance().adsDisabled && numGameOpens>1);
        }

    }


    private void onRanksClick(Image target)
    {
        top100Panel.SetActive(true);
        top100Panel.GetComponentInChildren<Top100Mono>().show();
    }

    /// <summary>
    /// A guest is a nickname that starts with "Guest". This differs from realInit, which checks for
    /// "Guest" anywhere. On apple, guests are let through.
    /// </summary>
    public void onProfileClick()
    {
        if (model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple")
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
        }
        else
        {
            Scenes.Load("ProfileScene");
        }
    }

    /// <summary>
    /// On success the whole downloaded texture becomes the avatar sprite with a centred pivot. No
    /// failure handler is set, so a failed load keeps the existing sprite.
    /// </summary>
    private void loadImageSprite(string url)
    {
        WWWClient request = new WWWClient(this, url);
        request.OnDone = delegate(WWW www)
        {
            avatarImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        };
        request.Request();
        request.Timeout = 8;
    }

    private void onStartClick()
    {
        startSeeking();
    }

    private void onShowRoomsClick()
    {
        Scenes.Load("DesktopRoomsScene");
    }
    private void onCreateRoomClick()
    {
        Scenes.Load("CreateRoomScene");
    }

    private void onFBGameClick()
    {
        if (!model.loggedWithFacebook)
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Please go back and login with Facebook to use this feature"));
        }
        else
        {
            Scenes.Load("FacebookGameScene");
        }
    }

    private void onSteamGameClick()
    {
        Scenes.Load("SteamGameScene");
    }

    private void onRemoveADSClick()
    {
        Billing.getInstance().removeADS();
    }

    private void onDiscordClick()
    {
        // A language code of "zh" in any case opens the China channel; every other language opens
        // the global one.
        if(Texts.inst.lang.ToUpper()== "ZH")
        {
            Application.OpenURL(Config.DISCORD_CHINA_CHANNEL);
        }
        else
        {
            Application.OpenURL(Config.DISCORD_GLOBAL_CHANNEL);
        }
    }


    /// <summary>
    /// The checks run in order: first a desktop user without VIP is refused, then a guest (except
    /// on apple), and only then does the menu open. The dice and board handlers use the same
    /// checks.
    /// </summary>
    private void onPawnClick(Image target)
    {
        if (Config.OS == "desktop" && !ModelLocator.getInstance().selfPlayerInfo.vip)
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("You are not VIP. Please activate VIP to use this function"));
        }
        else if (model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple")
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
        }
        else
        {
            pawnsMenu.SetActive(true);
        }
    }

    private void onDiceColorClick(Image target)
    {
        if (Config.OS == "desktop" && !ModelLocator.getInstance().selfPlayerInfo.vip)
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("You are not VIP. Please activate VIP to use this function"));
        }
        else if (model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple")
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
        }
        else
        {
            dicesMenu.SetActive(true);
        }
    }
    private void onBoardClick(Image target)
    {
        if (Config.OS == "desktop" && !ModelLocator.getInstance().selfPlayerInfo.vip)
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("You are not VIP. Please activate VIP to use this function"));
        }
        else if (model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple")
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
        }
        else
        {
            boardsMenu.SetActive(true);
            // Unlike the pawn and dice menus, the boards menu also needs show() after activation.
            boardsMenu.GetComponent<BoardsMenuMono>().show();
        }
    }

    /// <summary>
    /// The same guest check as the profile button. Registered users see the YellowPanel prepared in
    /// setupUI.
    /// </summary>
    private void onCoinsClick()
    {
        if (model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple")
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
        }
        else
        {
            coinsPanelCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// Without a connection it returns before changing any UI. Otherwise it asks the server to find
    /// a room, switches to the seeking panel, and restarts the timer and slider from zero.
    /// </summary>
    private void startSeeking()
    {
        if (model.connection != null)
        {
            model.connection.Send("find room");
        }
        else
        {
            return;
        }
        showState("start");
        elapsedSecs = 0;
        seekingRoom = true;
        progressSlider.value = 0;
    }

    /// <summary>
    /// Tells the server to stop searching even when no search is active, then returns to the lobby
    /// buttons. onBackClick and the override handling rely on this.
    /// </summary>
    private void onCancelClick()
    {
        if (model.connection != null)
        {
            model.connection.Send("dont find room");
        }
        seekingRoom = false;
        elapsedSecs = 0;
        showState("logged");
    }

    /// <summary>
    /// Stops the server-side search and resets the static timer, but leaves the panels unchanged.
    /// </summary>
    public void OnSceneExit()
    {
        Debug.Log("ON SCENE EXIT !!!");
        if (ModelLocator.getInstance().connection != null)
        {
            ModelLocator.getInstance().connection.Send("dont find room");
        }
        cancelSeekTimer();
    }

    /// <summary>
    /// Hides all four panels and then shows the one that matches. An unknown state string leaves
    /// every panel hidden.
    /// </summary>
    private void showState(string state)
    {
        buttonsCanvas.SetActive(false);
        reconnectCanvas.SetActive(false);
        connectCanvas.SetActive(false);
        startGameCanvas.SetActive(false);

        if (state == "init")
        {
            connectCanvas.SetActive(true);
        }
        else if (state == "reconnect")
        {
            reconnectCanvas.SetActive(true);
        }
        else if (state == "logged")
        {
            buttonsCanvas.SetActive(true);
        }
        else if (state == "start")
        {
            startGameCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// Only one social-game button is changed: the Steam button when the OS is steam, otherwise the
    /// Facebook button.
    /// </summary>
    private void enableButtons()
    {
        (Config.OS == "steam" ? steamGameButton : facebookGameButton).interactable = true;
        showRoomsButton.interactable = createRoomButton.interactable = startButton.interactable = true;
    }

    private void disableButtons()
    {
        (Config.OS == "steam" ? steamGameButton : facebookGameButton).interactable = false;
        showRoomsButton.interactable = createRoomButton.interactable = startButton.interactable = false;
    }

    private void setNumCoins(int coins)
    {
        coinsButton.GetComponentInChildren<Text>().text = "" + coins;
    }

    /// <summary>
    /// Cancels any search and logs out before loading a new scene. Steam, desktop and WebGL go to
    /// InitScene; other platforms go to OnlineScene with dontLogin set.
    /// </summary>
    private void onBackClick()
    {
        onCancelClick();
        model.logout();
        if (Config.OS == "steam" || Config.OS == "desktop")
        {
            Scenes.Load("InitScene");
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Scenes.Load("InitScene");
        }
        else
        {
            Scenes.Load("OnlineScene", "dontLogin", "true");
        }
    }

    /// <summary>
    /// Ends the analytics session before asking the application to quit.
    /// </summary>
    private void onExitClick()
    {
        Debug.Log("onExitClick");
        model.endFlurrySession();
        Application.Quit();
    }

    override protected void OblalinUpdate()
    {
        base.OblalinUpdate();
        // nextUpdate is a whole second, so the tick runs at most once per frame. If a frame jumps
        // from 3.2 to 5.9, only one tick runs and nextUpdate becomes 6, so elapsedSecs counts
        // ticks, not real seconds.
        if (UnityEngine.Time.time >= nextUpdate)
        {
            // Change the next update (current second+1)
            nextUpdate = Mathf.FloorToInt(UnityEngine.Time.time) + 1;
            UpdateEverySecond();
        }
        // The pending state is kept until the lobby is the current scene, and only then applied
        // and cleared.
        if (pendingState != string.Empty && Scenes.currentSceneName == "LoggedLobbyScene")
        {
            showState(pendingState);
            pendingState = string.Empty;
        }
        // Cleared first, so the popup, cancel and logout run once per override even though
        // OblalinUpdate runs every frame.
        if (pendingOverride)
        {
            pendingOverride = false;
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("You were logged in from another computer. Disconnecting"));
            onCancelClick();
            model.logout();
            pendingInSecondOverride = true;
        }
        // Shown once and cleared. An empty string means no message is waiting.
        if (pendingAdminMessage != string.Empty)
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(pendingAdminMessage);
            pendingAdminMessage = string.Empty;
        }
        if (pendingCoinsUpdate)
        {
            pendingCoinsUpdate = false;
            setNumCoins(model.numCoins);
        }
        // The id is copied and cleared before the scene load so the load is requested only once.
        if (pendingJoinedRoomID > 0)
        {
            int joinedRoomID = pendingJoinedRoomID;
            pendingJoinedRoomID = 0;
            Debug.Log("ON AUTO JOIN RESPONSE " + joinedRoomID);
            Scenes.Load("WaitingOpenScene", "roomID", "" + joinedRoomID);
        }
        // An invite room id left by InitScene is consumed once. If there is no connection, it is
        // cleared without sending the join.
        if (InitScene.loginToRoomID > 0)
        {
            int inviteRoomID = InitScene.loginToRoomID;
            InitScene.loginToRoomID = 0;
            if (model.connection != null)
            {
                model.connection.Send("join table", new JoinTable(inviteRoomID, "join", "[invite]"));
            }
        }
        // Escape does the same as the back button, including logout.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackClick();
        }
    }

    /// <summary>
    /// Runs once per whole-second tick from OblalinUpdate. It advances the search timer, finishes a
    /// pending override, and refreshes the remove-ads button.
    /// </summary>
    private void UpdateEverySecond()
    {
        if (seekingRoom)
        {
            elapsedSecs++;
            // With a timeout of 30, the 30th tick resets and stops the search and shows the
            // buttons again; the slider is not updated on that tick.
            if (elapsedSecs >= SEEK_ROOM_TIMEOUT_S)
            {
                elapsedSecs = 0;
                seekingRoom = false;
                showState("logged");
            }
            else
            {
                // Integer percentage: tick 1 gives 100/30 = 3, and tick 15 gives 50.
                progressSlider.value = ((elapsedSecs * 100) / SEEK_ROOM_TIMEOUT_S);
            }
        }
        // Set by the override handling in OblalinUpdate, so the scene change waits for the next
        // whole-second tick and the override popup is raised before the load.
        if (pendingInSecondOverride)
        {
            pendingInSecondOverride = false;
            Scenes.Load("OnlineScene", "dontLogin", "true");
        }
        // Re-run every tick so the button reflects billing changes made after Start.
        updateNoADSButton();
    }
}
