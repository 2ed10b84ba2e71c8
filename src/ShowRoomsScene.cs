/*
 * Shows the server's list of game rooms, lets the player hide password-protected rooms, and joins
 * or rejoins a chosen room. Start registers handlers for table lists and join responses and
 * requests the list, and a repeating timer asks again. The handlers only queue packets, and
 * OblalinUpdate hands one packet per frame to handleCommand. handleCommand either rebuilds the
 * kept, sorted list and redraws it through invalidateTables, or answers a join result with a popup
 * or a scene load. Join buttons find their Table through the TableMono on the button's parent, and
 * OnSceneExit deregisters the handlers and stops the timer.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Oblalin.Client;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Elnovex;

public class ShowRoomsScene : OblalinMonoBehaviour
{
	/// <summary>
	/// Shared model that supplies the connection, board numbers, owned game types and the player's
	/// nickname.
	/// </summary>
	ModelLocator _model = ModelLocator.getInstance();
	
	/// <summary>
	/// The kept subset that invalidateTables draws; handleCommand and Filter each replace it with a
	/// new list.
	/// </summary>
	List<Table> tablesCollection = new List<Table>();
	/// <summary>
	/// Packet handlers add to this queue off the main thread; OblalinUpdate drains it on the main
	/// thread, where Unity objects can be touched.
	/// </summary>
	ThreadSafeList<Packet> _commandsQueue = new ThreadSafeList<Packet>();

	Button backButton;
	Button newRoomButton;
	Button refreshButton;
	/// <summary>
	/// Built with a period of 1000*7, and each tick resends the "get tables" request.
	/// </summary>
	OblalinTimer intervalTimer = new OblalinTimer(1000*7);
	GameObject tablesCanvas;
	GameObject noRoomsCanvas;
	GameObject tablesGameObject;
	Text noTablesText;
	/// <summary>
	/// Used as a two-position switch: 1 shows every room, 0 hides rooms with a password.
	/// </summary>
	Slider noProtectedRooms;
	Text titleText;
	/// <summary>
	/// The last unfiltered list from the server, so Filter can reapply the switch without a new
	/// request. It starts empty, so Filter before the first response draws nothing.
	/// </summary>
	Table[] tables = new Table[0];
	
	void Start ()
	{
		// Must run first, because it assigns noRoomsCanvas and tablesCanvas, which the lines below
		// use.
		setupUI();
		
		intervalTimer.addListener(onTimerTick, false);
		noRoomsCanvas.SetActive(false);
		
		// With no connection, nothing is requested and the timer's ticks also send nothing.
		if (_model.connection != null)
		{
			_model.connection.RegisterPacketHandler(Commands.TABLES_RESPONSE, onTables);
			_model.connection.RegisterPacketHandler(Commands.JOIN_TABLE_RESPONSE, onJoinTableResponse);
			_model.connection.Send("get tables", 0);
		}
		
		intervalTimer.Start();
		
		// Removes any items already under the tables container before the first list is drawn.
		foreach (Transform child in tablesCanvas.transform)
		{
			Destroy(child.gameObject);
		}
	}

	void setupUI()
	{
		GameObject uiCanvasGameObject = GameObject.Find("UI Canvas");

		// FindInactiveGameObject is needed because GameObject.Find does not return inactive
		// objects; the popup manager must be active for the join popups.
		Utils.FindInactiveGameObject(uiCanvasGameObject, "PopupManager").SetActive(true);
		noTablesText = GameObject.Find("MessageText").GetComponent<Text>();
		noTablesText.text = Texts.inst.get("There are no free rooms at the moment. Please create your own room");
		titleText = GameObject.Find("TitleText").GetComponent<Text>();
		// The label's current text is used as the translation key.
		titleText.text = Texts.inst.get (titleText.text);
		
		// Finds the same TitleText object again, so the title ends as the uppercased translation
		// of "Game rooms".
		Text gameRoomsTitle = GameObject.Find("TitleText").GetComponent<Text>();
		gameRoomsTitle.text = Texts.inst.get("Game rooms").ToUpper();
		
		newRoomButton = GameObject.Find("NewRoomButton").GetComponent<Button>();
		newRoomButton.GetComponentInChildren<Text>().text = Texts.inst.get(newRoomButton.GetComponentInChildren<Text>().text);
		
		refreshButton = GameObject.Find("RefreshButton").GetComponent<Button>();
		refreshButton.GetComponentInChildren<Text>().text = Texts.inst.get(refreshButton.GetComponentInChildren<Text>().text);
		
		noProtectedRooms = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
		// Relies on the slider having at least two Text children, with the first for Yes and the
		// second for No.
		noProtectedRooms.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Yes").ToUpper();
		noProtectedRooms.GetComponentsInChildren<Text>()[1].text = Texts.inst.get ("No").ToUpper();
		
		noRoomsCanvas = Utils.FindInactiveGameObject(uiCanvasGameObject, "NoRoomsCanvas");
		tablesCanvas = GameObject.Find("TablesCanvas");
		tablesGameObject = GameObject.Find("VListHolderCanvas");
		backButton = GameObject.Find("BackButton").GetComponent<Button>();
		backButton.onClick.AddListener(()=>{ onBackClick(); });
		newRoomButton.onClick.AddListener(()=>{ onNewRoomClick(); });
		refreshButton.onClick.AddListener(()=>{ onRefreshClick(); });
	}
	
	public void onTables(Packet packet)
	{
		// May be called off the main thread, so the packet is only queued here.
		_commandsQueue.Add(packet);
	}
	
	public void onJoinTableResponse(Packet packet)
	{
		_commandsQueue.Add(packet);
	}
	
	void onTimerTick()
	{
		if (_model.connection != null)
			_model.connection.Send("get tables", 0);
	}
	
	bool tablesFilterFunction(Table tbl)
	{
		if (noProtectedRooms.value == 1) //slide right - show all
			return true;
		else
			return tbl.hasPassword == false;
	}
	
	public void Filter()
	{
		// A value between the two positions, such as 0.5, leaves the current list unchanged.
		if (noProtectedRooms.value!=0 && noProtectedRooms.value!=1)
			return;
		
		Utils.trace("Filter"+tables.Length);
		// Rebuilds from the raw list using only the password rule, so the seat check and the sort
		// from handleCommand are not applied here, and rooms keep the server's order.
		this.tablesCollection =  new List<Table>();
		foreach (var tbl in tables)
		{
			// Null entries in the server list are skipped.
			if (tbl == null)
				continue;
			if (tablesFilterFunction(tbl) == true)
				tablesCollection.Add(tbl);
		}
		
		
		noRoomsCanvas.SetActive(tablesCollection.Count == 0);
		tablesGameObject.SetActive(tablesCollection.Count > 0);
		
		invalidateTables();
	}
	
	public void OnSceneExit()
	{
		Utils.trace("ON ShowRooms SCENE EXIT !!!");
		if (_model.connection != null)
		{
			_model.connection.DeregisterPacketHandler(Commands.TABLES_RESPONSE);
			_model.connection.DeregisterPacketHandler(Commands.JOIN_TABLE_RESPONSE);
		}
		intervalTimer.Stop();
	}

	void onNewRoomClick()
	{
		Scenes.Load("CreateRoomScene");
	}
	
	void onRefreshClick()
	{
		Utils.trace ("onRefreshClick");
		if(_model.connection != null) {
			_model.connection.Send("get tables", 0);
			// Stays disabled until the next table list arrives and handleCommand enables it again.
			refreshButton.interactable = false;
		}
	}
	
	void onBackClick()
	{
		Scenes.Load("LoggedLobbyScene");
	}
	
	protected override void OblalinUpdate ()
	{
		base.OblalinUpdate ();
		
		// Only one packet is handled per frame; any others wait for later frames.
		if (_commandsQueue.Count > 0)
		{
			Packet packet = _commandsQueue[0];
			_commandsQueue.RemoveAt(0);
			handleCommand(packet.name, packet.message);
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			onBackClick();
		}
	}

	void invalidateTables()
	{
		Utils.trace ("Invalidating tables");
		// Old items are removed before new ones are built, so each redraw fully replaces the list.
		foreach (Transform child in tablesCanvas.transform)
		{
			Destroy(child.gameObject);
		}
		
        foreach (Table table in tablesCollection)
		{
			GameObject tableItemGameObject;
			try
			{
				// If the prefab fails to load or instantiate, only this table is skipped.
				tableItemGameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/TableItem"));
			}
			catch (Exception e)
			{
				Utils.trace("[ERROR] Invalidating tables exception: "+e.Message);
				continue;
			}

			Text gameNameText = tableItemGameObject.transform.Find("GameNameText").GetComponent<Text>();
			gameNameText.text = table.creatorUsername+" - "+Texts.inst.get("game");
			
			Text boardText = tableItemGameObject.transform.Find("BoardNum").GetComponent<Text>();
			// A missing or zero board number shows no label; for example, 3 shows "B3".
			int boardNum = _model.boardNumbers.ContainsKey(table.roomGameTypeID) ? _model.boardNumbers[table.roomGameTypeID] : 0;
			boardText.text = boardNum != 0 ? "B"+boardNum : string.Empty;
			
			Text moneyText = tableItemGameObject.transform.Find("MoneyText").GetComponent<Text>();
			moneyText.text = table.startMoney+"";
			
			GameObject lockedImage = tableItemGameObject.transform.Find("LockedImage").gameObject;
			lockedImage.SetActive(table.hasPassword);
			
			GameObject vipImage = tableItemGameObject.transform.Find("VipImage").gameObject;
			vipImage.SetActive(table.vip);
			
			GameObject preboughtLandsImage = tableItemGameObject.transform.Find("PreboughtLandsImage").gameObject;
			preboughtLandsImage.SetActive(table.preboughtLands);
			
			GameObject fastGameImage = tableItemGameObject.transform.Find("FastGameImage").gameObject;
			fastGameImage.SetActive(table.isFastGame);
			
			GameObject speedDiceImage = tableItemGameObject.transform.Find("SpeedDiceImage").gameObject;
			speedDiceImage.SetActive(table.speedDice);

			GameObject jailRentImage = tableItemGameObject.transform.Find("JailRentImage").gameObject;
			jailRentImage.SetActive(table.rentInJail);
			
			Image boardImage = tableItemGameObject.transform.Find("BoardImage").GetComponent<Image>();
			// The sprite path uses the game type id; for example, id 2 loads "Images/boards/2".
			boardImage.sprite = Resources.Load<Sprite>("Images/boards/"+table.roomGameTypeID);

			// Fills min(maxPlayers, 6) rows. For example, with maxPlayers 4 and two participants,
			// rows 1–2 show names cut to 15 characters, rows 3–4 show WAITING in orange-red, and
			// the next loop hides rows 5–6.
			for (int i = 0; i < table.maxPlayers && i < 6; i++) {
				Text playerText = tableItemGameObject.transform.Find("Player"+(i+1)+"Text").GetComponent<Text>();
				string playerName = i < table.participantUsernames.Length ? Utils.truncateText(table.participantUsernames[i], 15) : Texts.inst.get("WAITING");
				playerText.text = Texts.inst.get ("Player")+" "+(i+1)+": "+playerName;
				if (i >= table.participantUsernames.Length) {
					playerText.color = new Color32(195, 55, 5, 255);
				}
			}
			// Each item has six player rows; rows past maxPlayers are hidden, and seats past the
			// sixth have no row.
			for (int i = table.maxPlayers; i < 6; i++) {
				GameObject playerText = tableItemGameObject.transform.Find("Player"+(i+1)+"Text").gameObject;
				playerText.SetActive(false);
			}

			// A room that lists the player's own nickname gets REJOIN instead of JOIN.
			bool iAmListedInTheTable = Array.IndexOf(table.participantUsernames, _model.selfPlayerInfo.nickname) > -1;
			
			Button joinButton = tableItemGameObject.transform.Find("JoinButton").GetComponent<Button>();
			joinButton.GetComponentInChildren<Text>().text = !iAmListedInTheTable ? Texts.inst.get("JOIN") : Texts.inst.get("REJOIN");
			
			if (iAmListedInTheTable == true)
			{
				// The listeners do not capture the table; the click handlers look it up from the
				// selected button.
				joinButton.onClick.AddListener(()=>{ 
                    onReJoinClick();
                });
			}
			else
			{
				joinButton.onClick.AddListener(()=>{ 
                    onJoinClick();
                });
			}	
			TableMono tableItem = tableItemGameObject.GetComponent<TableMono>();
			tableItem.table = table;
			// The item is attached to the list only after all of its fields are filled.
			tableItemGameObject.transform.SetParent(tablesCanvas.transform);
		}
	}
	
	void onJoinClick()
	{
		// The clicked button is taken from the EventSystem's current selection, and its parent
		// must be the item that carries TableMono.
		GameObject clickedObject = EventSystem.current.currentSelectedGameObject;
		if (clickedObject == null || clickedObject.transform == null || clickedObject.transform.parent == null)
			return;
		GameObject tableItemGameObject = clickedObject.transform.parent.gameObject;
		if (tableItemGameObject == null)
			return;
		Table room = tableItemGameObject.GetComponent<TableMono>().table;
        if (room == null)
            return;
        Utils.trace("[SHOW ROOMS]OnJoinClick");
		// A room whose board type is not in the model's owned game types cannot be joined and
		// shows an update popup.
		if (Array.IndexOf(_model.gameTypes, room.roomGameTypeID) == -1)
		{
			PopupManager.instance.ShowPopup(Texts.inst.get ("You do not have this game board. PLEASE UPDATE THE GAME FROM THE STORE"));
            return;
		}

		if (!room.hasPassword)
		{
			if (_model.connection != null)
			{
			    // An open room is joined with an empty password. The outcome comes back later as a
			    // join-table response packet.
			    _model.connection.Send("join table", new FireSocket.Packets.JoinTable(room.id, "join", string.Empty));
			}

			// Disables the button so the same request cannot be sent twice while waiting for the
			// reply.
			clickedObject.GetComponent<Button>().interactable = false;
		}
		else
		{
			// For a protected room, a password prompt opens; only button index 0 (JOIN) sends the
			// typed password, and Cancel sends nothing.
			PopupManager.instance.ShowInputPopup2(Texts.inst.get ("This room is password protected. If you dont know the password, please join another room")+"\n\n"+Texts.inst.get("Password")+":", string.Empty, string.Empty, Texts.inst.get("JOIN"), Texts.inst.get("Cancel"), (responseStr, buttonIndex)=>{
				if (buttonIndex == 0 && _model.connection != null) {
					_model.connection.Send("join table", new JoinTable(room.id, "join", responseStr));
				}
            });
		}
	}
	
	void onReJoinClick()
	{
		GameObject clickedObject = EventSystem.current.currentSelectedGameObject;
		if (clickedObject == null)
			return;
		GameObject tableItemGameObject = clickedObject.transform.parent.gameObject;
		if (tableItemGameObject == null)
			return;
		Table room = tableItemGameObject.GetComponent<TableMono>().table;
        if (room == null)
            return;
        // The game type is set on the model before the game scene is loaded in restore mode for
        // this room id.
        _model.gameType = room.roomGameTypeID;
		Scenes.Load("MonopolyScene","roomID",room.id+"", "isRestore", "true");
	}
	
	void handleCommand (string name, Message message)
	{
		if (name == "tables") {
			tablesCollection = new List<Table>();

			// Assumes a "tables" packet always carries a TablesCmd.
			var tablesCommand = (TablesCmd)message;
			tables = tablesCommand.tables;
			foreach (Table table in tables)
			{
                // A room is kept if it has a free seat or already lists the player, and only then
                // if it passes the switch. For example, maxPlayers 4 with numPlayers 1 gives
                // needed 3.
                if (table.numPlayers < table.maxPlayers || (table.participantUsernames != null && Array.IndexOf(table.participantUsernames, _model.selfPlayerInfo.nickname) > -1))
                {
					if (tablesFilterFunction(table) == true)
					{
                    	table.needed = table.maxPlayers - table.numPlayers;
                    	tablesCollection.Add(table);
					}
				}
			}

			noRoomsCanvas.SetActive(tablesCollection.Count == 0);
			tablesGameObject.SetActive(tablesCollection.Count > 0);
			
			// Each list that arrives enables the refresh button again.
			refreshButton.interactable = true;
			
			// Sorts VIP rooms first, then by fewest seats still needed, then newest dateCreated
			// first. For example, with two non-VIP rooms needing 1 and 3, the comparison returns 1
			// - 3 = -2, so the room needing 1 comes first.
			tablesCollection.Sort((Table a, Table b) => {
                if (a.vip && !b.vip)
                {
                    return -1;
                }
                else if (!a.vip && b.vip)
                {
                    return 1;
                }
                else if (a.needed != b.needed)
                {
                    return a.needed - b.needed;
                }
                else if (b.dateCreated > a.dateCreated) {
                    return 1;
                }
				else if (b.dateCreated < a.dateCreated)
				{
					return -1;
				}
                else
                {
                    return 0;
                }
            });

			invalidateTables();
		} else if (name == "join table response") {
			var joinTableResponse = (JoinTableResponseCmd)message;
			// Each known error code shows its own popup; the checks are separate, but one code
			// matches at most one of them.
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_ROOM_DOES_NO_EXIST){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Room does not exist. Cant join"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_ROOM_FULL){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Room is full. Probably somebody joined just before you"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_WRONG_ROOM_PASSWORD){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Wrong password"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_ROOM_IS_PLAYING){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Room is now playing. Please pick another one"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_USER_ALREADY_JOINED){
				PopupManager.instance.ShowPopup(Texts.inst.get ("You are already joined here"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_IP_EXIST){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Cannot join this room. Your IP address is already joined in this room. This is considered CHEATING. To play on the same network - make 2 players game or play in facebook/Steam game"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_ROOM_CREATOR_BLOCKED_YOU){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Cant join this room because the room creator has blocked you"));
			}
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_NOT_ENOUGH_CREDITS){
				PopupManager.instance.ShowPopup(Texts.inst.get ("Cant join this room because it has bet and you do not have credits"));
			}
			// Only a response with no error and joined == "waiting" moves on to the waiting scene;
			// any other joined value does nothing here.
			if (joinTableResponse.errorCode == BaseErrorCodes.ERRCODE_NO_ERROR && joinTableResponse.joined == "waiting") {
				Debug.Log("ON JOIN RESPONSE "+joinTableResponse.joined);
				Scenes.Load("WaitingOpenScene","roomID",joinTableResponse.roomID+"");
			}
		}
	}
}
