/*
 * Keeps the client's shared state in one lazily created instance reached through getInstance:
 * server connections, the chosen game and board, cosmetic price tables and the local player's
 * profile. Socket handlers such as onConnect, onDisconnected and onGameStarting either load a
 * scene or, when the target scene is already open, set static pending fields on LoggedLobbyScene
 * or MonopolyScene instead of reloading it. Some packets are only forwarded to
 * OblalinMonoBehaviour.globalCommandsQueue. Coin refreshes and problem reports go out as HTTP
 * requests through WWWClient, hosted by currentMonoScene.
 */
using FireSocket;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.Model;
using Oblalin.server;
using UnityEngine;
using System;
using System.Collections.Generic;


public class ModelLocator
{
    /// <summary>
    /// Cached by getInstance; stays null until the first call.
    /// </summary>
    private static ModelLocator instance;
    /// <summary>
    /// Main socket used by onConnect and seatIn; logout disconnects it and sets it back to null.
    /// </summary>
    public UnitySocketClient connection;
    public UnitySocketClient watchConnection;
    public string[] gameTypes;
    /// <summary>
    /// Starts as "regular" and is overwritten by onGameStarting with the server's game type.
    /// </summary>
    public string gameType;
    /// <summary>
    /// Key into namePrices; "world" is the default and costs 0.
    /// </summary>
    public string nameType;
    public string mode;
    public bool DEBUG;
    /// <summary>
    /// Cleared when a game starts and on logout.
    /// </summary>
    public bool facebookWaiting;
    public bool fbInited;
    public bool googleInited;
    public int minPlayers;
    public int maxPlayers;
    public int roomID;
    /// <summary>
    /// Reset to false by onConnect and logout; nothing in this class sets it to true.
    /// </summary>
    public bool clientDropped;
    public SelfPlayerInfo selfPlayerInfo;
    public bool loggedWithFacebook;
    public bool loggedWithGoogle;
    /// <summary>
    /// Overwritten by refreshCoins with the integer parsed from the server's reply.
    /// </summary>
    public int numCoins;
    public OblalinMonoBehaviour currentMonoScene;
    /// <summary>
    /// Values for mode, which starts as an empty string rather than any of these.
    /// </summary>
    public static string PASS_TO_PLAYER = "pass_to_player";
    public static string SINGLE_PLAYER = "single_player";
    public static string MULTIPLAYER = "multiplayer";
    public static string BLUETOOTH = "bluetooth";

    public static string JOIN_WAITING = "waiting";
    public static string JOIN_PLAYING = "playing";
    public static string JOIN_NONE = "none";

    public static int ROLE_GUEST = 1;
    public static int ROLE_REGISTERED = 2;

    public BluetoothManager bluetoothManager;

    public UTNotifications.PushNotifications pushNotifications;
    
    public MonopolyScene view;
    
    public PlayerVO player;
    
    public PlayerVO currentPlayer;
    public string bidCurrentTimeString;
    /// <summary>
    /// Replaced by each onRoomLog packet and appended to the reports sent by reportProblem.
    /// </summary>
    public string roomLog;
    public bool playedAd;
    public double lastAdPlayTime;
    public bool adReady;
    public bool enableAdsServerFlag;
    public bool enableLoginServerFlag;
    public bool showGenderSelector;
    /// <summary>
    /// Set by onSeatOut and cleared by seatIn.
    /// </summary>
    public bool seatedOut;
	public int SPEED_MOVE_AFTER_X;
	
	public string selectedPawn;
	public List<string> selectedPawnsPNP;
	/// <summary>
	/// Sixteen pawn names. The first four have no key in pawnsPrices, and "default_yellow" in
	/// pawnsPrices is not in this list, so indexing pawnsPrices with an entry from here can throw
	/// KeyNotFoundException.
	/// </summary>
	public string[] smallPawnsOrder;
	public Dictionary<string, int> pawnsPrices;
	public string selectedDice;
	public Dictionary<string, int> dicesPrices;
	/// <summary>
	/// Has the same eight keys as gameTypes, with "regular" priced at 0.
	/// </summary>
	public Dictionary<string, int> boardPrices;
	public Dictionary<string, int> namePrices;
	/// <summary>
	/// Maps each of the eight board keys to a distinct number from 0 to 7 that does not follow
	/// gameTypes order: "regular", first in gameTypes, maps to 1, and "ChristmasBoard" maps to 0.
	/// </summary>
	public Dictionary<string, int> boardNumbers;
	/// <summary>
	/// Every colour is fully opaque, with alpha 0xff.
	/// </summary>
	public Dictionary<string, Color32> colors;


	public ModelLocator()
	{
        gameTypes = new[] {"regular" , "HelloweenBoard" , "ChristmasBoard" , "MonopolyBoard" ,"FancyBoard", "MessyBoard" , "SpilledBoard" , "CrossBoard"};
		gameType = "regular";
		nameType = "world";
        DEBUG = true;
        mode = string.Empty;
		minPlayers = 2;
		maxPlayers = 4;
        roomLog = string.Empty;
        // selfPlayerInfo and player start as non-null objects, though onConnect and refreshCoins
        // still check selfPlayerInfo for null.
        selfPlayerInfo = new SelfPlayerInfo();
        bluetoothManager = new BluetoothManager();
        bidCurrentTimeString = string.Empty;
        player = new PlayerVO();
		enableAdsServerFlag = true;
		enableLoginServerFlag = true;

		SPEED_MOVE_AFTER_X = 7;
		
		selectedPawn = string.Empty;
		selectedPawnsPNP = new List<string>();
		smallPawnsOrder = new[] {"blue","yellow","green","pink","devil","beer" ,"skull","heels","chip","horse", "ball","pisa","palm","eifell", "football","smile"};

		pawnsPrices = new Dictionary<string, int>()
        {
            {"default_yellow",0},
            {"ball",3},
            {"beer",3},
            {"heels",2},
            {"football",3},
            {"eifell",2},
            {"pisa",1},
            {"skull",3},
            {"devil",2},
            {"smile",2},
            {"palm",3},
            {"chip",2},
            {"horse",1}
        };
		
		selectedDice = string.Empty;
		dicesPrices = new Dictionary<string, int>()
        {
            {"default",0},
            {"DiceBlack",2},
            {"DiceBlue",3},
            {"DiceGreen",3},
            {"DicePink",3},
            {"DicePurple",3},
            {"DiceOrange",3},
            {"DiceRed",3},
            {"DiceYellow",2}
        };
		
		boardPrices = new Dictionary<string, int>()
        {
          { "regular",0},
          { "HelloweenBoard",35},
          { "ChristmasBoard",39},
          { "MonopolyBoard",20},
          { "FancyBoard",15},
          { "MessyBoard",13},
          { "SpilledBoard",17},
          { "CrossBoard",15},
		};
		
		namePrices = new Dictionary<string, int>()
        {
            { "world",0},
            { "europe",25},
            { "usa",29},
            { "russia",19},
            { "germany",29},
            { "india",17},
            { "china",24},
            { "indonesia",19}
		};
		
		boardNumbers = new Dictionary<string, int>()
        {
            { "ChristmasBoard",0},
            { "regular",1},
            { "MonopolyBoard",3},
            { "FancyBoard",2},
            {"MessyBoard",4},
            { "SpilledBoard",5},
            { "CrossBoard",6},
            { "HelloweenBoard",7}
		};


        colors = new Dictionary<string, Color32>()
        {
            {"brown", new Color32(0x66, 0x33, 0x00 , 0xff)},
            {"blue", new Color32(0x33,0xcc,0xff , 0xff)},
            {"pink", new Color32(0xcc,0x33,0x99 , 0xff)},
            {"orange", new Color32(0xff, 0x66 , 0x00 , 0xff)},
            {"red", new Color32(0xff, 0x00 , 0x00 , 0xff)},
            {"yellow", new Color32(0xff, 0xff , 0x00 , 0xff)},
            {"green", new Color32(0x00, 0x99 , 0x00 , 0xff)},
            {"darkblue", new Color32(0x33, 0x00 , 0xff , 0xff)},
            {"grey", new Color32(0xaa, 0xaa , 0xaa , 0xff)}
        };


    }

    /// <summary>
    /// Creates the instance on the first call and runs init once; every later call returns the same
    /// object.
    /// </summary>
    public static ModelLocator getInstance()
    {
        if (instance == null)
        {
            instance = new ModelLocator();
            instance.init();
        }
        return instance;
    }

    public void init()
    {
    }

	/// <summary>
	/// Runs when the socket connects. It clears clientDropped, announces the player to the server
	/// with a NewPlayer packet and moves the UI to the lobby.
	/// </summary>
	public void onConnect(bool isReconnect)
	{
		Utils.trace("[INFO] onConnect isReconnect:" + isReconnect);
		clientDropped = false;

		// With no connection or no profile there is nothing to announce, so the client returns to
		// InitScene and sends nothing.
		if (connection == null || selfPlayerInfo == null)
		{
			Scenes.Load("InitScene");
			return;
		}

		// A first connect sends "new player" and a reconnect sends "reconnect player", with the
		// same payload. The version has its dots removed, so "1.4.2" becomes "142", and xp is read
		// from PlayerPrefs, with 0 when it is absent.
		if (!isReconnect)
			connection.Send("new player" , new NewPlayer(selfPlayerInfo.nickname, selfPlayerInfo.id, selfPlayerInfo.avatar, selfPlayerInfo.eloPoints, selfPlayerInfo.externalID, selfPlayerInfo.gender, getAppVersion().Replace("." , string.Empty), selfPlayerInfo.credits, Config.OS, Texts.inst.lang, selfPlayerInfo.vip , PlayerPrefs.GetInt("xp" , 0)));
		else
			connection.Send("reconnect player" , new NewPlayer(selfPlayerInfo.nickname, selfPlayerInfo.id, selfPlayerInfo.avatar, selfPlayerInfo.eloPoints, selfPlayerInfo.externalID, selfPlayerInfo.gender, getAppVersion().Replace("." , string.Empty),selfPlayerInfo.credits, Config.OS, Texts.inst.lang, selfPlayerInfo.vip, PlayerPrefs.GetInt("xp" , 0)));

		// An open lobby is not reloaded; its pendingState is set to "logged" instead.
		if (Scenes.currentSceneName != "LoggedLobbyScene")
		{
			Scenes.Load("LoggedLobbyScene");
		}
		else
		{
			LoggedLobbyScene.pendingState = "logged";
		}
	}

    /// <summary>
    /// A failed connect is handled exactly like a disconnect.
    /// </summary>
    public void onFailed(bool isReconnect)
    {
        Utils.trace("[INFO] onConnectFailed->>calling onDisconnect");
        onDisconnected(isReconnect);
    }

    /// <summary>
    /// Outside the lobby, the lobby is loaded. Inside it, the seek timer is cancelled and
    /// pendingState becomes "reconnect".
    /// </summary>
    public void onDisconnected(bool isReconnect)
    {
        Utils.trace("[INFO] onDisconnected");
        if (Scenes.currentSceneName != "LoggedLobbyScene")
        {
            Scenes.Load("LoggedLobbyScene");
        }
		else
		{
			LoggedLobbyScene.cancelSeekTimer();
			LoggedLobbyScene.pendingState = "reconnect";
		}
    }

    /// <summary>
    /// In any scene but the lobby, the client logs out and the flag is set on MonopolyScene, even
    /// when another scene is current. In the lobby only the lobby's flag is set, and the connection
    /// is left as it is.
    /// </summary>
    public void onConnectionOverriden(Packet packet)
    {
        Utils.trace("[INFO] onConnectionOverriden");
        if (Scenes.currentSceneName != "LoggedLobbyScene")
        {
            logout();
            MonopolyScene.pendingOverride = true;
        }
        else
        {
            LoggedLobbyScene.pendingOverride = true;
        }
    }

	/// <summary>
	/// The packet is cast to GameStartingCmd, so a packet carrying another message type throws
	/// InvalidCastException. The handler stops lobby seeking, records roomID and gameType, and
	/// loads MonopolyScene with the room id as the "roomID" string parameter.
	/// </summary>
	public void onGameStarting(Packet packet)
	{
		GameStartingCmd game = (GameStartingCmd)packet.message;
		
		Debug.Log("onGameStarting roomID: " + game.roomID);
		this.facebookWaiting = false;
		LoggedLobbyScene.cancelSeekTimer();
		
		Utils.trace("game starting: roomID: " + game.roomID);
		this.roomID = game.roomID;
		this.gameType = game.gameType;
		Scenes.Load("MonopolyScene" , "roomID" , game.roomID.ToString());
	}

	/// <summary>
	/// Marks the player as seated out here and on MonopolyScene; seatIn clears only the flag kept
	/// here.
	/// </summary>
	public void onSeatOut(Packet packet)
	{
		Utils.trace("[INFO] SEAT OUT");
		this.seatedOut = true;
		MonopolyScene.seatOutPending = true;
	}

    /// <summary>
    /// Not handled here; the packet is only added to the shared globalCommandsQueue, as in
    /// onFBGameAborted.
    /// </summary>
    public void onAcceptNewFBGame(Packet packet)
    {
        Utils.trace("[INFO] onAcceptNewFBGame");
        OblalinMonoBehaviour.globalCommandsQueue.Add(packet);
    }

    public void onFBGameAborted(Packet packet)
    {
        Utils.trace("[INFO] onFBGameAborted");
        OblalinMonoBehaviour.globalCommandsQueue.Add(packet);
    }

	/// <summary>
	/// The admin text is kept only when the lobby or MonopolyScene is current; in any other scene
	/// it is dropped.
	/// </summary>
	public void onAdminMessage(Packet packet)
	{

        Debug.Log("onAdminMessage");
		AdminMessage msg = (AdminMessage)packet.message;
        if (Scenes.currentSceneName == "LoggedLobbyScene")
        {
            LoggedLobbyScene.pendingAdminMessage = msg.message;
        }
        else
        if (Scenes.currentSceneName == "MonopolyScene")
        {
            MonopolyScene.pendingAdminMessage = msg.message;
        }

	}

    /// <summary>
    /// Each packet replaces the previous log rather than appending to it.
    /// </summary>
    public void onRoomLog(Packet packet)
    {
        RoomLogMessage msg = (RoomLogMessage)packet.message;
        roomLog = msg.log;
    }

    /// <summary>
    /// Requests the balance for selfPlayerInfo.id. On success, numCoins is set from the reply, the
    /// lobby is flagged for a coins update and callback, if given, gets the new value. If
    /// selfPlayerInfo is null, it returns at once and callback is never called.
    /// </summary>
    public void refreshCoins(Action<int> callback = null)
	{
        if (selfPlayerInfo == null)
            return;
        
		WWWClient wwwClient = new WWWClient(ModelLocator.getInstance().currentMonoScene, Config.RELOAD_COINS_URL);
		wwwClient.AddData("userID", selfPlayerInfo.id + string.Empty);

		wwwClient.OnDone = delegate(WWW www) {
			Utils.trace("Coins Reloaded " + www.text);
			this.numCoins = Utils.parseInt(www.text);
			LoggedLobbyScene.pendingCoinsUpdate = true;
            if(callback != null)
                callback(this.numCoins);
		};

		wwwClient.Timeout = 5f;
		wwwClient.Request();

		// On failure only a trace is written; numCoins and callback are left untouched.
		wwwClient.OnFail = delegate(WWW www) {
			Utils.trace("Coins Reload fail " + www.text);
		};
	}


    

    /// <summary>
    /// Sends a problem report with the version, nickname, device, OS, player id, recent traces and
    /// the last room log. Any exception while building or sending it is swallowed, so the caller
    /// gets no sign of failure.
    /// </summary>
    public void reportProblem(string msg)
	{
        try
        {
            WWWClient wwwClient = new WWWClient(this.currentMonoScene, Config.SUGGEST_URL);
            wwwClient.AddData("version", getAppVersion());
            wwwClient.AddData("username", ModelLocator.getInstance().selfPlayerInfo.nickname);
            // Only the last 15000 trace characters are sent. With 20000 characters the start index
            // is 5000; with 9000, Math.Max gives 0 and everything is sent.
            wwwClient.AddData("msg", "[OBLALIN UNITY PROBLEM]" + msg + "\n \n VERSION [" + getAppVersion() + "]\n DEVICE [" + UnityEngine.SystemInfo.deviceModel + "]\n OS [" + UnityEngine.SystemInfo.operatingSystem + "] plrID:" + ModelLocator.getInstance().selfPlayerInfo.id + "\n TRACES:\n" + (Utils.traceTexts.Substring(Math.Max(0, Utils.traceTexts.Length - 15000))) + "\n SERVER LOG:\n" + roomLog);
            wwwClient.Request();
            wwwClient.Timeout = 8f;
        }
        catch (Exception)
        {
        }
		
	}

	public void seatIn()
	{
		Utils.trace("[INFO] SEAT IN");
		
		// Cleared before the connection check, so seatedOut ends false even when no seat_in is
		// sent.
		this.seatedOut = false;
		if (connection != null)
		{
			connection.SendGame("seat_in" , this.roomID);
		}
		else
		{
			Utils.trace("[WARNING] Unable to SeatIn - no connection");
		}
	}
	
	/// <summary>
	/// Drops the main connection. The disconnect callback is cleared before Disconnect is called.
	/// Afterwards connection is null, so seatIn only logs a warning until a new connection is
	/// assigned.
	/// </summary>
	public void logout()
	{
		Utils.trace("[INFO] LOGOUT conn null: " + (connection == null));

		this.facebookWaiting = false;
		if (connection == null)
			return;
		
		connection.onDisconnectCallback = null;
		connection.Disconnect(false, false);
		this.clientDropped = false;
		
		connection = null;
	}
	
	/// <summary>
	/// Returns Unity's Application.version; onConnect strips its dots, while reportProblem sends it
	/// unchanged.
	/// </summary>
	public string getAppVersion()
	{
        return Application.version;
    }


    #region flurry
    public void endFlurrySession()
    {
        try
        {
        }
        catch (Exception)
        {
        }//do nothing.
    }

    public void logFlurryEvent(string name, System.Object props = null)
    {
        try
        {
        }
        catch (Exception)
        {
        }//do nothing.
    }

    public void logFlurryError(string name, string message = null)
    {
        try
        {
        }
        catch (Exception)
        {
        }//do nothing.
    }

	#endregion
}
