/*
 * Waiting-room screen for a single table, identified by the roomID scene parameter. Start builds
 * the UI, registers a TABLES_RESPONSE handler and asks for the table list, and a repeating timer
 * asks again on each tick. Responses are queued, and OblalinUpdate handles one per call.
 * handleCommand finds the table whose id equals roomID and passes it to invalidateTable, which
 * redraws the labels, option badges, board and player slots and recomputes the robot limit.
 * OnSceneExit removes the handler and stops the timer, and the back and exit buttons send an
 * unjoin before loading the lobby.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Newtonsoft.Json;

using Oblalin.Client;

public class WaitingOpenScene : OblalinMonoBehaviour
{
    
    /// <summary>
    /// Shared model singleton. It supplies the connection, the local player's nickname and the
    /// board number map.
    /// </summary>
    private ModelLocator _model = ModelLocator.getInstance();

    private Button backButton;
    private Button exitButton;
    private Text titleText;
    private int roomID;
    private bool justCreated;
    private Table currentTable;
    /// <summary>
    /// addedRobots counts add-robot requests sent from this screen. allowedRobots is recomputed on
    /// every table refresh.
    /// </summary>
    private int addedRobots;
    private int allowedRobots;

    /// <summary>
    /// Packets from the connection handler are buffered here and drained one per frame in
    /// OblalinUpdate, so UI work runs in the Unity update loop and not inside the handler.
    /// </summary>
    private List<Packet> _commandsQueue = new List<Packet>();
    /// <summary>
    /// Drives the periodic "get tables" refresh through onTimerTick after Start calls
    /// intervalTimer.Start.
    /// </summary>
    private OblalinTimer intervalTimer = new OblalinTimer(7000);

    //UI
    private Text title;
    private Text money;
    private GameObject uiCanvas; 
    private GameObject locked;
    private GameObject prebought;
    private GameObject fast;
    private GameObject paidparking;
    private GameObject jailRent;
    private GameObject auctionMode;
    private GameObject strategyCards;
    private GameObject capitalWin;
    private GameObject rentalWin;
    private Image boardImage;
    private Button exitBtn;
    private Button addRobot;
    private Button inviteFriends;

    private void Start()
    {
        // justCreated is true only when the parameter is exactly the string "true".
        roomID = Utils.parseInt(Scenes.getParam("roomID"));
        justCreated = Scenes.getParam("justCreated") == "true";

        Utils.trace("Room created. Just now: " + justCreated);

        setupUI();
        intervalTimer.addListener(new System.Action(onTimerTick), false);

        // With no connection, nothing is registered or requested. The timer still runs, but each
        // tick checks the connection again.
        if (_model.connection != null)
        {
            _model.connection.RegisterPacketHandler(Commands.TABLES_RESPONSE, onTables);
            _model.connection.Send("get tables", 0);
        }

        intervalTimer.Start();
    }

    #region UI

    private void setupUI()
    {
        uiCanvas = GameObject.Find("UI Canvas");

        // Open the popup manager used to display popups
        Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);

        //title screen fields
        titleText = GameObject.Find("TitleText").GetComponent<Text>();
        // The text placed in the scene acts as the lookup key for its localized string.
        titleText.text = Texts.inst.get(titleText.text);

        //buttons
        exitButton = GameObject.Find("ExitButton").GetComponent<Button>();
        exitButton.GetComponentInChildren<Text>().text = Texts.inst.get(exitButton.GetComponentInChildren<Text>().text);
        backButton = GameObject.Find("BackButton").GetComponent<Button>();
        backButton.onClick.AddListener(() =>
        {
            onBackClick();
        });

        //UI
        title = GameObject.Find("GameNameText").GetComponent<Text>();
        money = GameObject.Find("MoneyText").GetComponent<Text>();

        locked = GameObject.Find("LockedImage");
        prebought = GameObject.Find("PreboughtLandsImage");
        fast = GameObject.Find("FastGameImage");
        paidparking = GameObject.Find("PaidParkingImage");
        jailRent = GameObject.Find("JailRentImage");
        auctionMode = GameObject.Find("auctionModeImage");
        strategyCards = GameObject.Find("strategyCardsImage");
        capitalWin = GameObject.Find("capitalWinImage");
        rentalWin = GameObject.Find("rentalWinImage");
        boardImage = GameObject.Find("BoardImage").GetComponent<Image>();

        // Refers to the same "ExitButton" object as exitButton. This reference is the one that
        // gets the click listener.
        exitBtn = GameObject.Find("ExitButton").GetComponent<Button>();
        addRobot = GameObject.Find("AddRobotButton").GetComponent<Button>();
        inviteFriends = GameObject.Find("InviteFriendsButton").GetComponent<Button>();

        exitBtn.onClick.AddListener(() =>
        {
            onExitClick();
        });

        addRobot.onClick.AddListener(() =>
        {
            onAddRobotClick();
        });

        addRobot.GetComponentInChildren<Text>().text = Texts.inst.get(addRobot.GetComponentInChildren<Text>().text);

        inviteFriends.onClick.AddListener(() =>
        {
            onAddFriendsClick();
        });
    }

    /// <summary>
    /// Only enqueues; the packet is processed later in OblalinUpdate.
    /// </summary>
    public void onTables(Packet packet) { _commandsQueue.Add(packet); }

    /// <summary>
    /// Polls for the table list so that player joins and setting changes show up while waiting.
    /// </summary>
    private void onTimerTick()
    {
        if (_model.connection != null)
        {
            _model.connection.Send("get tables", 0);
        }
    }

    /// <summary>
    /// Reverses Start's setup by removing the tables handler and stopping the polling timer.
    /// </summary>
    public void OnSceneExit()
    {
        Debug.Log("ON ShowRooms SCENE EXIT !!!");

        if (_model.connection != null)
        {
            _model.connection.DeregisterPacketHandler(Commands.TABLES_RESPONSE);
        }

        intervalTimer.Stop();
    }

    private void onBackClick()
    {
        if (_model.connection != null)
        {
            // Sends an "unjoin" for this room only when connected. The lobby loads either way.
            _model.connection.Send("join table", new JoinTable(roomID, "unjoin", string.Empty), 0);
        }

        Scenes.Load("LoggedLobbyScene");
    }

    /// <summary>
    /// Handles at most one queued packet per call, so a backlog of three packets takes three
    /// updates to clear.
    /// </summary>
    protected override void OblalinUpdate()
    {
        base.OblalinUpdate();

        if (_commandsQueue != null && _commandsQueue.Count > 0)
        {            
            Packet packet = null;

            // If reading or removing the first item throws, packet stays null and the error is
            // logged below.
            try
            {
                packet = _commandsQueue[0];
                _commandsQueue.RemoveAt(0);
            }
            catch (System.Exception err)
            {
                Utils.trace("[ERROR] WaitingOpenScene Exception: " + err.Message);
            }

            if (packet == null)
            {
                Utils.trace("[ERROR] WaitingOpenScene packet is NULL");
            }
            else
            {
                handleCommand(packet.name, packet.message);
            }
        }
    }

    /// <summary>
    /// Redraws the whole screen from one table snapshot. It runs on every matching tables response,
    /// so each value is overwritten, not accumulated.
    /// </summary>
    private void invalidateTable(Table tbl)
    {
        currentTable = tbl;

        title.text = tbl.creatorUsername + " - " + Texts.inst.get("game");
        money.text = Texts.inst.get("Money") + ": $" + tbl.startMoney;

        locked.SetActive(tbl.hasPassword);
        prebought.SetActive(tbl.preboughtLands);
        fast.SetActive(tbl.isFastGame);
        paidparking.SetActive(tbl.speedDice);
        jailRent.SetActive(tbl.rentInJail);
        auctionMode.SetActive(tbl.auctionMode);
        strategyCards.SetActive(tbl.strategyCards);
        capitalWin.SetActive(tbl.capitalWin > 0);
        rentalWin.SetActive(tbl.rentalWin > 0);
        // Win-condition badges appear only for positive amounts and then show them, e.g.
        // capitalWin 5000 shows "$5000".
        if (tbl.capitalWin > 0)
            capitalWin.GetComponentInChildren<Text>().text = "$" + tbl.capitalWin;
        if (tbl.rentalWin > 0)
            rentalWin.GetComponentInChildren<Text>().text = "$" + tbl.rentalWin;

        // The board sprite is loaded from Resources by game type id, e.g. type 3 loads
        // "Images/boards/3".
        boardImage.sprite = Resources.Load<Sprite>("Images/boards/" + tbl.roomGameTypeID);
        var boardText = GameObject.Find("BoardNum").GetComponent<Text>();

        // A board number missing from the model map, or equal to 0, leaves the label empty. A
        // stored 2 shows "B2".
        int boardNum = (_model.boardNumbers.ContainsKey(tbl.roomGameTypeID)) ? _model.boardNumbers[tbl.roomGameTypeID] : 0;
        boardText.text = (boardNum != 0) ? "B" + boardNum : string.Empty;

        // Only the table's creator, matched by nickname, sees the add-robot button.
        this.addRobot.gameObject.SetActive(tbl.creatorUsername == _model.selfPlayerInfo.nickname);
        // Fills at most six slots. Example: maxPlayers 4 with 2 participants shows two names (cut
        // to 15 characters) and two "WAITING" slots in a different color.
        for (int i = 0; i < tbl.maxPlayers && i < 6; i++)
        {
            var playerText = GameObject.Find("Player" + (i + 1) + "Text").GetComponent<Text>();
            var isEmpty = tbl.participantUsernames.Length <= i;
            var playerName = (isEmpty == true) ? Texts.inst.get("WAITING") : Utils.truncateText(tbl.participantUsernames[i], 15);
            playerText.text = Texts.inst.get("Player") + " " + (i + 1) + ": " + playerName;

            if (i >= tbl.participantUsernames.Length)
            {
                playerText.color = new Color32(195, 55, 5, 255);
            }
            else
            {
                playerText.color = new Color32(155, 67, 8, 255);
            }

            // Waiting indicators start at Waiting2, so slot 1 has none. FindInactiveGameObject is
            // used because the indicator may currently be inactive.
            if (i > 0)
            {
                GameObject waitingIndicator = Utils.FindInactiveGameObject(uiCanvas, "Waiting" + (i + 1));
                if (waitingIndicator != null)
                    waitingIndicator.SetActive(isEmpty);
            }
        }
     
        // Hides slots beyond maxPlayers, e.g. maxPlayers 4 hides Player5 and Player6.
        // GameObject.Find only returns active objects, so slots already hidden come back null and
        // are skipped.
        for (int i = tbl.maxPlayers; i < 6; i++)
        {
            var playerText = GameObject.Find("Player" + (i + 1) + "Text");
            if (playerText != null)
                playerText.SetActive(false);
            GameObject waitingIndicator = GameObject.Find("Waiting" + (i + 1));
            if (waitingIndicator != null)
                waitingIndicator.SetActive(false);
        }


        // Allows maxPlayers minus 2 robots for tables of 3 to 8 players and 0 otherwise, e.g. 6
        // players allows 4.
        if (currentTable.maxPlayers == 3)
        {
            allowedRobots = 1;
        }
        else if (currentTable.maxPlayers == 4)
        {
            allowedRobots = 2;
        }
        else if (currentTable.maxPlayers == 5)
        {
            allowedRobots = 3;
        }
        else if (currentTable.maxPlayers == 6)
        {
            allowedRobots = 4;
        }
        else if (currentTable.maxPlayers == 7)
        {
            allowedRobots = 5;
        }
        else if (currentTable.maxPlayers == 8)
        {
            allowedRobots = 6;
        }
        else
        {
            allowedRobots = 0;
        }

        // Three specific nicknames get one extra robot slot on top of the table-size limit.
        if (System.String.Equals(_model.selfPlayerInfo.nickname, "DralaRio") || System.String.Equals(_model.selfPlayerInfo.nickname, "tester_alpha") || System.String.Equals(_model.selfPlayerInfo.nickname, "tester_beta"))
        {
            allowedRobots++;
        }
    }

    /// <summary>
    /// Sends the request and counts it locally before any server reply. The button is turned off as
    /// soon as the count reaches the limit.
    /// </summary>
    private void onAddRobotClick()
    {
        if (_model.connection != null)
        {

            // With allowedRobots 2, the first click sends a request and sets the count to 1. The
            // second sends one, sets it to 2 and disables the button.
            if (addedRobots < allowedRobots)
            {

                _model.connection.Send("add robot", new AddRobotRequest(roomID), 0);
                addedRobots++;

                if (addedRobots >= allowedRobots)
                {
                    addRobot.enabled = false;
                    addRobot.interactable = false;
                }
            }
            else
            {
                addRobot.enabled = false;
                addRobot.interactable = false;
            }
        }
    }


    private void onAddFriendsClick()
    {
        Utils.FindInactiveGameObject(uiCanvas, "InvitePanel").SetActive(true);
        Utils.FindInactiveGameObject(uiCanvas, "InvitePanel").GetComponent<SharePanel>().init(roomID);
        
    }

    private void onExitClick()
    {
        onBackClick();
    }



    /// <summary>
    /// Only the "tables" command is handled, and its message is cast to TablesCmd. Other names are
    /// ignored.
    /// </summary>
    private void handleCommand(string name, Message message)
    {
        if (name == "tables")
        {
            TablesCmd cmd = (TablesCmd)message;

            Table[] tables = cmd.tables;
            Table ourTbl = null;

            foreach (Table tbl in tables)
            {
                // The id != 0 check means a roomID of 0 never matches any table.
                if (tbl.id == roomID && tbl.id != 0)
                {
                    ourTbl = tbl;
                    break;
                }
            }

            // When this room is absent from the list, the screen keeps its previous state.
            if (ourTbl != null)
            {
                this.invalidateTable(ourTbl);
            }

        }
    }

    #endregion UI
}
