/*
 * Runs the screen for watching a game on a TV: it connects a socket client to the game server,
 * then lets the user type a code that picks the game and room to watch. Start builds the UI before
 * it creates the client, stores it on the shared model, registers its handlers and connects. A
 * successful connect replaces the connecting canvas with the watch panel. A failure or disconnect
 * shows a popup whose OK button returns to InitScene. A valid code stores the room and game type
 * on the model and loads MonopolyScene in watch mode, while the back button or Escape closes the
 * connection and returns to InitScene.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using FireSocket;
using FireSocket.Packets.Incoming;
using FireSocket.Packets;
using Oblalin.Client;
using Elnovex;

public class CastScene : OblalinMonoBehaviour {

    private ModelLocator model = ModelLocator.getInstance();
    private Button backButton;

    private Button exitButton;

    /// <summary>
    /// Whole-second time of the next once-per-second tick; starting at 1 makes the first tick fire
    /// once Time.time reaches one second.
    /// </summary>
    private int nextUpdate = 1;

    private GameObject connectCanvas;
    private GameObject uiCanvas;
    private GameObject watchPanel;

    private bool clientDropped = false;

    static UnityEngine.Events.UnityAction<int> mw;

    public CastScene()
    {

    }

    protected override void Awake()
    {
        base.Awake();

    }

    // Use this for initialization
    void Start()
    {
        model = ModelLocator.getInstance();
        // Must run before Connect, because the connect and disconnect callbacks use connectCanvas,
        // watchPanel and the popup manager that this sets up.
        setupUI();

        model.watchConnection = new UnitySocketClient(Config.BGO_HOST, Config.GAME_PORT);
        // The handler and callbacks are attached before Connect, so every connection event reaches
        // this scene.
        model.watchConnection.RegisterPacketHandler(Commands.WATCH_RESPONSE, onWatchResponse);
        model.watchConnection.onConnectCallback = onConnect;
        model.watchConnection.onFailedCallback = onFailed;
        model.watchConnection.onDisconnectCallback = onDisconnected;
        model.watchConnection.Connect();
    }

    #region Setup
    private void setupUI()
    {
        uiCanvas = GameObject.Find("UI Canvas");
        // Panels that may be inactive are looked up with FindInactiveGameObject, because
        // GameObject.Find only returns active objects.
        watchPanel = Utils.FindInactiveGameObject(uiCanvas, "WatchPanel");

        GameObject popupManagerObject = Utils.FindInactiveGameObject(uiCanvas, "PopupManager");
        popupManagerObject.SetActive(true);
        backButton = GameObject.Find("BackButton").GetComponent<Button>();
        backButton.onClick.AddListener(() => { onBackClick(); });


        Text titleTxt = GameObject.Find("UI Canvas/TitleText").GetComponent<Text>();
        // The title's text in the scene is used as the lookup key and is replaced by its
        // uppercased translation.
        titleTxt.text = Texts.inst.get(titleTxt.text).ToUpper();

        GameObject yellowPanel = Utils.FindInactiveGameObject(watchPanel, "YellowPanel");
        yellowPanel.transform.Find("TitleText").GetComponent<Text>().text = Texts.inst.get("WATCH ON TV");
        yellowPanel.transform.Find("MessageText").GetComponent<Text>().text = Texts.inst.get("Once you start a game with your friends or family, simply show this screen on your TV and enter the pass code from your game's options menu");
        yellowPanel.transform.Find("CodeText").GetComponent<Text>().text = Texts.inst.get("Enter code below");
        yellowPanel.transform.Find("WatchButton/Text").GetComponent<Text>().text = Texts.inst.get("JOIN GAME");
        yellowPanel.transform.Find("WatchButton").GetComponent<Button>().onClick.AddListener(() => { joinWatchRoom(); });

        // The panel stays hidden until onConnect reveals it.
        watchPanel.SetActive(false);


        connectCanvas = Utils.FindInactiveGameObject(uiCanvas, "ConnectCanvas");
        connectCanvas.GetComponentInChildren<Text>().text = Texts.inst.get("Connecting..");
    }
    #endregion


    private void onConnect(bool isReconnect)
    {
        Utils.trace("[INFO] onConnect isReconnect:" + isReconnect);
        clientDropped = false;

        connectCanvas.SetActive(false);

        watchPanel.SetActive(true);
    }

    private void onWatchResponse(Packet packet)
    {
        WatchResponseCmd resp = (WatchResponseCmd)packet.message;
        // Only a non-zero error code is kept in MonopolyScene.pendingWatchResult; a response with
        // code zero changes nothing.
        if (resp.errorCode != 0)
        {
            MonopolyScene.pendingWatchResult = resp.errorCode;
        }
    }

    private void onFailed(bool isReconnect)
    {
        Utils.trace("[INFO] onConnectFailed->>calling onDisconnect");
        // A failed attempt takes the same path as a dropped connection, so both show the same
        // popup.
        onDisconnected(isReconnect);
    }

    private void onDisconnected(bool isReconnect)
    {
        Utils.trace("[INFO] onDisconnected");
        PopupManager.instance.ShowPopup(Texts.inst.get("Connection failed. Please try again"), Texts.inst.get("OK"), (int buttonIndex) =>
        {
            Scenes.Load("InitScene", (Dictionary<string, string>)null);
        });
    }

    /// <summary>
    /// Watch room code:
    /// First digit is for Game Type (1,2,3)
    /// Remaining digits are the Room ID
    /// </summary>
    public void joinWatchRoom()
    {
        string codeFull = GameObject.Find("CodeInputField").GetComponent<InputField>().text;
        // Rejects an empty code and any code that parses to zero.
        if (codeFull.Length == 0 || Utils.parseInt(codeFull) == 0 || codeFull == string.Empty)
        {
            PopupManager.instance.ShowPopup(Texts.inst.get("Invalid code or the game room does not exist!"));
            return;
        }

        string gameTypeDigit = codeFull.Substring(0, 1);
        // For the code "2345", gameTypeDigit is "2", gameTypeIndex is 1 and roomID is "345".
        int gameTypeIndex = Utils.parseInt(gameTypeDigit) - 1;

        // A one-digit code leaves roomID empty.
        string roomID = codeFull.Substring(1);
        
        // Keeps the index inside model.gameTypes before it is read below, and a code needs a room.
        if (gameTypeIndex < 0 || gameTypeIndex >= model.gameTypes.Length || roomID.Length == 0)
        {
            PopupManager.instance.ShowPopup(Texts.inst.get("Invalid code or the game room does not exist!"));
            return;
        }

        // The room is stored on the model as a number and also passed to the next scene as the
        // original string.
        model.roomID = Utils.parseInt(roomID);
        model.gameType = model.gameTypes[gameTypeIndex];
        Scenes.Load("MonopolyScene", "roomID", roomID, "isWatch", "true");
    }

    public void OnSceneExit()
    {
        Debug.Log("ON SCENE EXIT !!!");
    }

    //Back button click
    private void onBackClick()
    {
        endConnection();
        Scenes.Load("InitScene", (Dictionary<string, string>)null);
    }

    private void endConnection()
    {
        if (model.watchConnection != null)
        {
            // The disconnect callback is cleared first, so this deliberate close does not trigger
            // the failure popup and a second load of InitScene.
            model.watchConnection.onDisconnectCallback = null;
            model.watchConnection.Disconnect(false, false);
        }

        clientDropped = false;
        // Clearing the model's reference lets the guard above skip a second call.
        model.watchConnection = null;
    }

    protected override void OblalinUpdate()
    {
        base.OblalinUpdate();

        if (Time.time >= nextUpdate)
        {
            // Change the next update (current second+1)
            nextUpdate = Mathf.FloorToInt(Time.time) + 1;
            // Call your fonction
            UpdateEverySecond();
        }

        // listen to back button on Android
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is the Android back button, so it follows the same path as the on-screen back
            // button.
            onBackClick();
        }
    }
    /// <summary>
    /// Called at most once per second from OblalinUpdate.
    /// </summary>
    void UpdateEverySecond()
    {

    }
}
