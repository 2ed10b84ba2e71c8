/*
 * Shows the server's list of game rooms, lets the user narrow it with filter switches and combo
 * boxes, and joins or rejoins a chosen room. Start calls setupUI, registers handlers for the
 * tables and join responses, and requests the list once; after that, intervalTimer requests it
 * again on each tick. The handlers only queue packets. OblalinUpdate takes them off the queue, and
 * handleCommand rebuilds and sorts tablesCollection, then calls invalidateTables to recreate one
 * row prefab per table. Filter controls reapply the filter to the cached tables array without
 * sending a request, and OnSceneExit removes the handlers and stops the timer.
 */
using System.Collections.Generic;
using UIWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Elnovex;
using Oblalin.Client;

public class ShowRoomsSceneDesktop : OblalinMonoBehaviour
{
	Button backButton;
	Button newRoomButton;
	Button refreshButton;
	Button resetButton;

	Switch strategySwitch;
	Switch auctionSwitch;
	Switch rentSwitch;
	Switch preboughtSwitch;
	Switch speedSwitch;
	Switch specialSwitch;

	/// <summary>
	/// Each flag mirrors a filter switch. A true flag keeps only tables whose matching option is
	/// true, and a false flag adds no constraint.
	/// </summary>
	bool filterStrategy = false;
	bool filterAuction = false;
	bool filterRentInJail = false;
	bool filterPreboughtLands = false;
	bool filterFastGame = false;
	bool filterSpecialDice = false;

	Slider noProtectedRooms;

    ModelLocator _model = ModelLocator.getInstance();

    Text noTablesText;
	Text titleText;
	GameObject tablesCanvas;
	GameObject waitingCanvas;
	GameObject noRoomsCanvas;
    GameObject tablesGameObject;

    /// <summary>
    /// Holds the tables that pass the availability and filter checks, in display order. It is
    /// replaced on every tables packet and every Filter call, and invalidateTables builds its rows
    /// from it.
    /// </summary>
    List<Table> tablesCollection = new List<Table>();
	ListViewIcons boardsCombo;
	ListViewIcons playersCombo;
	ListViewIcons passwordCombo;

	/// <summary>
	/// Packet handlers add to this queue, and OblalinUpdate removes entries in arrival order.
	/// </summary>
	ThreadSafeList<Packet> _commandsQueue = new ThreadSafeList<Packet>();

	/// <summary>
	/// Each tick of this timer calls onTimerTick, which asks the server for the tables again.
	/// </summary>
	private OblalinTimer intervalTimer = new OblalinTimer(7000);

	/// <summary>
	/// Holds the raw array from the last tables packet. It starts empty, so a Filter call before
	/// the first response shows no rows.
	/// </summary>
	Table[] tables = new Table[0];

	// Use this for initialization
	void Start()
	{
		// Must run first, because it assigns noRoomsCanvas, tablesCanvas and the controls used
		// below.
		setupUI();

		intervalTimer.addListener(onTimerTick, false);
		noRoomsCanvas.SetActive(false);

		// Without a connection, no handler is registered and no request is sent, so the waiting
		// overlay that setupUI activated stays visible.
		if (_model.connection != null)
		{
			_model.connection.RegisterPacketHandler(FireSocket.Packets.Commands.TABLES_RESPONSE, onTables);
			_model.connection.RegisterPacketHandler(FireSocket.Packets.Commands.JOIN_TABLE_RESPONSE, onJoinTableResponse);
            _model.connection.Send("get tables");
		}

		intervalTimer.Start();

        // Removes any row objects already placed under tablesCanvas in the scene, so only rows
        // built from server data are shown.
        foreach (Transform child in tablesCanvas.transform)
            Destroy(child.gameObject);
	}

    void setupUI()
    {
        var canvas = GameObject.Find("UI Canvas");
        // FindInactiveGameObject is used for objects that may be inactive, because GameObject.Find
        // only returns active objects.
        canvas.FindInactiveGameObject("PopupManager").SetActive(true);
        waitingCanvas = canvas.FindInactiveGameObject("WaitingCanvas");
        waitingCanvas.SetActive(true);

        noTablesText = GameObject.Find("MessageText").GetComponent<Text>();
        noTablesText.text = Texts.inst.get("There are no free rooms at the moment. Please create your own room");

        titleText = GameObject.Find("TitleText").GetComponent<Text>();
        // The label's current text serves as the translation key and is replaced by its
        // translation.
        titleText.text = Texts.inst.get(titleText.text);

        Text gameRoomsTitle = GameObject.Find("TitleText").GetComponent<Text>();
        gameRoomsTitle.text = Texts.inst.get("Game rooms").ToUpper();

        newRoomButton = GameObject.Find("MainNewRoomButton").GetComponent<Button>();
        newRoomButton.GetComponentInChildren<Text>().text = Texts.inst.get("NEW ROOM");

        var newRoomButton2 = GameObject.Find("NewRoomButton").GetComponent<Button>();
        newRoomButton2.GetComponentInChildren<Text>().text = Texts.inst.get("NEW ROOM");

        refreshButton = GameObject.Find("RefreshButton").GetComponent<Button>();
        // The refresh label is translated the same way, with its existing text as the key.
        refreshButton.GetComponentInChildren<Text>().text = Texts.inst.get(refreshButton.GetComponentInChildren<Text>().text);

        resetButton = GameObject.Find("ResetButton").GetComponent<Button>();
        resetButton.GetComponentInChildren<Text>().text = Texts.inst.get("Reset");

        noRoomsCanvas = canvas.FindInactiveGameObject("NoRoomsCanvas");
        tablesCanvas = GameObject.Find("TablesCanvas");
        tablesGameObject = GameObject.Find("VListHolderCanvas");

        backButton = GameObject.Find("BackButton").GetComponent<Button>();
        backButton.onClick.AddListener(() => { onBackClick(); });

        newRoomButton.onClick.AddListener(() => { onNewRoomClick(); });
        newRoomButton2.onClick.AddListener(() => { onNewRoomClick(); });
        refreshButton.onClick.AddListener(() => { onRefreshClick(); });
        resetButton.onClick.AddListener(() => { onResetClick(); });

        // The players combo translates only its first item; the other item names keep their scene
        // text.
        boardsCombo = populateComboBox("BoardsComboBox", false);
        playersCombo = populateComboBox("PlayersComboBox", true);
        passwordCombo = populateComboBox("PasswordComboBox", false);

        auctionSwitch = GameObject.Find("AuctionSwitch").GetComponent<Switch>();
        auctionSwitch.OnValueChanged.AddListener(delegate (bool selected) { onAuctionSwitch(selected); });
        strategySwitch = GameObject.Find("StrategySwitch").GetComponent<Switch>();
        strategySwitch.OnValueChanged.AddListener(delegate (bool selected) { onStrategySwitch(selected); });
        preboughtSwitch = GameObject.Find("PreboughtSwitch").GetComponent<Switch>();
        preboughtSwitch.OnValueChanged.AddListener(delegate (bool selected) { onPreboughtSwitch(selected); });
        speedSwitch = GameObject.Find("FastSwitch").GetComponent<Switch>();
        speedSwitch.OnValueChanged.AddListener(delegate (bool selected) { onSpeedSwitch(selected); });
        specialSwitch = GameObject.Find("SpecialSwitch").GetComponent<Switch>();
        specialSwitch.OnValueChanged.AddListener(delegate (bool selected) { onSpecialSwitch(selected); });

        // On narrower screens the row cells get a fixed size. For example, 1024x768 gives 1.333,
        // which is at most 1.5, so cells become 1040 by 96.8. 1920x1080 gives 1.78, so the
        // layout's own cell size is kept.
        double aspectRatio = (double)Screen.width / (double)Screen.height;
		if (aspectRatio <= 1.5)
		{
			tablesCanvas.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1040, 96.8f);
		}
	}

	/// <summary>
	/// Each switch handler stores the new flag and calls Filter at once, so the list updates
	/// without waiting for a server response.
	/// </summary>
	void onStrategySwitch(bool selected)
	{
		filterStrategy = selected;
		Filter();
	}
	void onAuctionSwitch(bool selected)
	{
		filterAuction = selected;
		Filter();
	}
	void onRentSwitch(bool selected)
	{
		filterRentInJail = selected;
		Filter();
	}
	void onPreboughtSwitch(bool selected)
	{
		filterPreboughtLands = selected;
		Filter();
	}
	void onSpeedSwitch(bool selected)
	{
		filterFastGame = selected;
		Filter();
	}
	void onSpecialSwitch(bool selected)
	{
		filterSpecialDice = selected;
		Filter();
	}

	/// <summary>
	/// Finds the ListViewIcons under the id's "ComboboxIconsBackground" child, even if it is
	/// inactive, and translates item names using each name as its own key. Setting the index to -1
	/// and then to 0 turns the assignment into a change from no selection to the first item, rather
	/// than a repeat of an index that may already be set.
	/// </summary>
	ListViewIcons populateComboBox(string id, bool populateFirstOnly)
	{
		var comboBox = GameObject.Find(id + "/ComboboxIconsBackground");
		GameObject container = comboBox.FindInactiveGameObject("ListViewIcons");
		ListViewIcons list = container.GetComponent<ListViewIcons>();
		var dataSource = list.DataSource;
		for (int i = 0; i < dataSource.Count; i++)
		{
			var item = dataSource[i];
			item.Name = Texts.inst.get(item.Name);
			if (populateFirstOnly && i == 0)
				break;
		}
		list.SelectedIndex = -1;
		list.SelectedIndex = 0;
		return list;
	}

	/// <summary>
	/// Packet handlers only queue the packet. OblalinUpdate handles it later on the main thread,
	/// where Unity objects may be touched.
	/// </summary>
	public void onTables(Packet packet)
	{
		_commandsQueue.Add(packet);
	}

	public void onJoinTableResponse(Packet packet)
	{
		_commandsQueue.Add(packet);
	}

	/// <summary>
	/// Responses to this periodic request arrive through onTables like any other tables packet.
	/// </summary>
	private void onTimerTick()
	{
		if (_model.connection != null)
		{
            _model.connection.Send("get tables");
		}
	}

	/// <summary>
	/// Reads the combos' current Values on every call. Each active switch flag requires its
	/// matching table bool to be true; note that the fast flag checks isFastGame and the special
	/// flag checks speedDice.
	/// </summary>
	private bool tablesFilterFunction(Table tbl)
	{
		var boardIndex = boardsCombo.SelectedItem.Value;
		var numPlayers = playersCombo.SelectedItem.Value;
		var password = passwordCombo.SelectedItem.Value;

		if (filterStrategy && (tbl.strategyCards != true))
			return false;

		if (filterAuction && (tbl.auctionMode != true))
			return false;

		if (filterRentInJail && (tbl.rentInJail != true))
			return false;

		if (filterPreboughtLands && (tbl.preboughtLands != true))
			return false;

		if (filterFastGame && (tbl.isFastGame != true))
			return false;

		if (filterSpecialDice && (tbl.speedDice != true))
			return false;

		// A board Value above -1 is an index into _model.gameTypes, and the table's roomGameTypeID
		// must equal that entry.
		if (boardIndex > -1 && tbl.roomGameTypeID != _model.gameTypes[boardIndex])
			return false;

		// A players Value of 0 means any size. A Value from 1 to 9 requires an exact maxPlayers. A
		// Value of 10 or more is divided by 10 and becomes a minimum. For example, 40 becomes 4
		// and keeps tables with maxPlayers of 4 or more, while 3 keeps only tables with maxPlayers
		// of 3.
		if (numPlayers > 0)
		{
			var more = numPlayers > 9;
			if (more)
				numPlayers /= 10;

			if (!more && tbl.maxPlayers != numPlayers)
				return false;

			if (more && tbl.maxPlayers < numPlayers)
				return false;
		}

		// A password Value of 1 hides protected rooms, and 2 keeps only protected rooms. Any other
		// value adds no constraint.
		if (password == 1 && tbl.hasPassword)
			return false;

		if (password == 2 && !tbl.hasPassword)
			return false;

		return true;
	}

	/// <summary>
	/// Re-filters the cached tables array without a server request. The result keeps the array's
	/// order, because this method does not apply the sort that handleCommand does.
	/// </summary>
	public void Filter()
	{
		Utils.trace("Filter" + tables.Length);

		tablesCollection = new List<Table>();
		foreach (Table tbl in tables)
		{
			// Skips null entries. Full tables are kept only when the current user's nickname is
			// among their participants, so the user can rejoin them.
			if (tbl != null && (tbl.numPlayers < tbl.maxPlayers || (tbl.participantUsernames != null && System.Array.IndexOf(tbl.participantUsernames, _model.selfPlayerInfo.nickname) > -1) ))
			{
				if (tablesFilterFunction(tbl))
				{
					// needed counts the free seats. For example, maxPlayers 4 with numPlayers 1
					// gives 3.
					tbl.needed = tbl.maxPlayers - tbl.numPlayers;
					tablesCollection.Add(tbl);
				}
			}
		}

		if (tablesCanvas != null)
		{
			foreach (Transform child in tablesCanvas.transform)
				Destroy(child.gameObject);
		}

        if (tablesGameObject != null)
        {
            tablesGameObject.SetActive(tablesCollection.Count > 0);
        }

        if (noRoomsCanvas != null)
		{
			noRoomsCanvas.SetActive(tablesCollection.Count == 0);			
        }

        // The Reset button is shown when any combo is off its first item or any of the checked
        // switches is on.
        bool isDirty = false;
        if(boardsCombo != null && playersCombo != null && passwordCombo != null && auctionSwitch != null && preboughtSwitch != null && speedSwitch != null && specialSwitch != null)
        {
            isDirty = (boardsCombo.SelectedIndex > 0) || (playersCombo.SelectedIndex > 0) ||
                (passwordCombo.SelectedIndex > 0) || auctionSwitch.IsOn || preboughtSwitch.IsOn ||
                speedSwitch.IsOn || specialSwitch.IsOn;                    
        }

        if(resetButton != null && resetButton.gameObject != null)
        {
            resetButton.gameObject.SetActive(isDirty);
        }
        invalidateTables();
	}

	/// <summary>
	/// Deregistering stops these handlers from queuing packets for this object after the scene is
	/// left, and stopping the timer ends the periodic requests.
	/// </summary>
	public void OnSceneExit()
	{
		Utils.trace("ON ShowRooms SCENE EXIT !!!");

		if (_model.connection != null)
		{
			_model.connection.DeregisterPacketHandler(FireSocket.Packets.Commands.TABLES_RESPONSE);
			_model.connection.DeregisterPacketHandler(FireSocket.Packets.Commands.JOIN_TABLE_RESPONSE);
		}
		
		intervalTimer.Stop();
	}

	void onNewRoomClick()
	{
		Scenes.Load("CreateRoomScene");
	}

	void onRefreshClick()
	{
		// Without a connection this method does nothing, and the button stays enabled.
		Utils.trace("onRefreshClick");

		if (_model.connection != null)
		{
			// Returns every filter to its default before the new list is requested.
			onResetClick();
            _model.connection.Send("get tables");
            // The refresh button stays disabled until a tables response arrives.
            refreshButton.interactable = false;
			if (waitingCanvas)
			{
				waitingCanvas.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Puts all combos back to their first item, turns the switches off and hides the Reset button.
	/// </summary>
	void onResetClick()
	{
		boardsCombo.SelectedIndex = 0;
		playersCombo.SelectedIndex = 0;
		passwordCombo.SelectedIndex = 0;
		preboughtSwitch.IsOn = false;
		speedSwitch.IsOn = false;
		specialSwitch.IsOn = false;
		resetButton.gameObject.SetActive(false);
		auctionSwitch.IsOn = false;
		strategySwitch.IsOn = false;
	}
	void onBackClick()
	{
		Scenes.Load("LoggedLobbyScene");
	}

	/// <summary>
	/// Handles at most one queued packet per call, taking it from the front so that packets are
	/// processed in arrival order.
	/// </summary>
	protected override void OblalinUpdate()
	{
		base.OblalinUpdate();

		if (_commandsQueue.Count > 0)
		{
			Packet packet = _commandsQueue[0];
			_commandsQueue.RemoveAt(0);
			handleCommand(packet.name, packet.message);
		}

		// The Escape key acts like the back button and returns to the lobby scene.
		if (Input.GetKeyDown(KeyCode.Escape) == true)
		{
			onBackClick();
		}
	}

	/// <summary>
	/// Destroys the existing rows and builds one row per entry in tablesCollection, then hides the
	/// waiting overlay. Without tablesCanvas, it only hides the overlay.
	/// </summary>
	private void invalidateTables()
	{
		if (tablesCanvas == null)
		{
			Debug.LogWarning("TABLES CANVAS NOT EXIST");

			if (waitingCanvas)
			{
				waitingCanvas.SetActive(false);
			}

			return;
		}

		Utils.trace("Invalidating tables");

		foreach (Transform child in tablesCanvas.transform)
			Destroy(child.gameObject);

		int index = 0;
		foreach (Table tbl in tablesCollection)
		{
			GameObject tableItemGameObject;

			try
			{
				tableItemGameObject = (GameObject)Instantiate(Resources.Load("Prefabs/TableItemDesktop"));
			}
			catch (System.Exception e)
			{
				Utils.trace("[ERROR] Invalidating tables exception: " + e.Message);
				// A failed prefab load skips that table without advancing index, so the row
				// striping still alternates across the rows that are shown.
				continue;
			}

			// Rows alternate between full opacity and full transparency: index 0 gets alpha 255,
			// index 1 gets alpha 0, index 2 gets 255 again.
			byte alpha = (byte)((index % 2) != 0 ? 0 : 255);
			tableItemGameObject.GetComponent<Image>().color = new Color32(0xff, 0xce, 0x49, alpha);

			var gameName = tableItemGameObject.transform.Find("GameNameText").GetComponent<Text>();
			gameName.text = tbl.creatorUsername;

			var playersText = tableItemGameObject.transform.Find("PlayersText").GetComponent<Text>();
			playersText.text = tbl.numPlayers + " / " + tbl.maxPlayers;

			var boardText = tableItemGameObject.transform.Find("BoardNum").GetComponent<Text>();
			boardText.text = Texts.inst.get(tbl.roomGameTypeID);

			var moneyText = tableItemGameObject.transform.Find("MoneyText").GetComponent<Text>();
			moneyText.text = tbl.startMoney + string.Empty;

			GameObject lockedImage = tableItemGameObject.transform.Find("LockedImage").gameObject;
			lockedImage.SetActive(tbl.hasPassword);

			GameObject preboughtLandsImage = tableItemGameObject.transform.Find("PreboughtLandsImage").gameObject;
			preboughtLandsImage.SetActive(tbl.preboughtLands);

			GameObject fastGameImage = tableItemGameObject.transform.Find("FastGameImage").gameObject;
			fastGameImage.SetActive(tbl.isFastGame);

			GameObject speedDiceImage = tableItemGameObject.transform.Find("SpeedDiceImage").gameObject;
			speedDiceImage.SetActive(tbl.speedDice);

			GameObject jailRentImage = tableItemGameObject.transform.Find("JailRentImage").gameObject;
			jailRentImage.SetActive(tbl.rentInJail);

			GameObject auctionModeImage = tableItemGameObject.transform.Find("AuctionModeImage").gameObject;
			auctionModeImage.SetActive(tbl.auctionMode);

			GameObject strategyCardsImage = tableItemGameObject.transform.Find("StrategyCardsImage").gameObject;
			strategyCardsImage.SetActive(tbl.strategyCards);

			GameObject capitalWin = tableItemGameObject.transform.Find("capitalWin").gameObject;
			capitalWin.SetActive(tbl.capitalWin > 0);
			if (tbl.capitalWin > 0)
			{
				capitalWin.GetComponentInChildren<Text>().text = "$" + tbl.capitalWin;
			}

			GameObject rentalWin = tableItemGameObject.transform.Find("rentalWin").gameObject;
			rentalWin.SetActive(tbl.rentalWin > 0);
			if (tbl.rentalWin > 0)
			{
				rentalWin.GetComponentInChildren<Text>().text = "$" + tbl.rentalWin;
			}

			var boardImage = tableItemGameObject.transform.Find("BoardImage").GetComponent<Image>();
			boardImage.sprite = Resources.Load<Sprite>("Images/boards/" + tbl.roomGameTypeID);

			// A table counts as a rejoin when the user's nickname appears in its participants.
			// This is the same test Filter uses to keep full tables.
			bool rejoin = tbl.participantUsernames != null && System.Array.IndexOf(tbl.participantUsernames, _model.selfPlayerInfo.nickname) > -1;
			var joinButton = tableItemGameObject.transform.Find("JoinButton").GetComponent<Button>();
			joinButton.GetComponentInChildren<Text>().text = rejoin == false ? Texts.inst.get("JOIN") : Texts.inst.get("REJOIN");

			// The listeners do not capture tbl. The click handlers find the table through the
			// clicked button's parent row and its TableMono, so JoinButton must be a direct child
			// of the row root.
			if (rejoin) joinButton.onClick.AddListener(() => { onReJoinClick(); });
			else joinButton.onClick.AddListener(() => { onJoinClick(); });

			TableMono tableItem = tableItemGameObject.GetComponent<TableMono>();
			tableItem.table = tbl;

			// The row is parented only after it is fully set up, and it keeps its world position
			// when attached.
			tableItemGameObject.transform.SetParent(tablesCanvas.transform, true);
			index++;
		}
		if (waitingCanvas)
		{
			waitingCanvas.SetActive(false);
		}
	}

	/// <summary>
	/// Finds the room from the selected button's parent row. The room's board must be in
	/// _model.gameTypes; otherwise a popup is shown and nothing is sent.
	/// </summary>
	void onJoinClick()
	{
		if (EventSystem.current == null)
			return;

		GameObject senderObject = EventSystem.current.currentSelectedGameObject;
		if (senderObject == null || senderObject.transform == null || senderObject.transform.parent == null)
			return;

		GameObject tableItemGameObject = senderObject.transform.parent.gameObject;
		if (tableItemGameObject == null)
			return;

		TableMono tableItem = tableItemGameObject.GetComponent<TableMono>();
		if (tableItem == null)
			return;

		Table room = tableItem.table;

		if (room == null)
			return;

		Utils.trace("[SHOW ROOMS]OnJoinClick");

		if (System.Array.IndexOf(_model.gameTypes, room.roomGameTypeID) == -1)
		{
			PopupManager.instance.ShowPopup(Texts.inst.get("You do not have this game board. PLEASE UPDATE THE GAME FROM THE STORE"));
			return;
		}

		// An open room is joined with an empty password, and the button is disabled so that
		// another click cannot send a second request.
		if (!room.hasPassword)
		{
            if (_model.connection != null)
            {
                _model.connection.Send("join table", new JoinTable(room.id, "join", string.Empty));
            }

			if (senderObject.GetComponent<Button>() != null)
			{
                senderObject.GetComponent<Button>().interactable = false;
			}
		}
		else
		{
            ElnovexSingleton<PopupManager>.instance.ShowInputPopup2(Texts.inst.get("This room is password protected. If you dont know the password, please join another room") + "\n\n" + Texts.inst.get("Password") + ":", string.Empty, string.Empty, Texts.inst.get("JOIN"), Texts.inst.get("Cancel"), (string responseStr, int buttonIndex) => {
				// Only button index 0, the JOIN button, sends the typed password; any other button
				// does nothing.
				if (buttonIndex == 0)
                {
                    if (_model.connection != null)
                    {
                        _model.connection.Send("join table", new JoinTable(room.id, "join", responseStr));
                    }
				}
			});
		}
	}

	/// <summary>
	/// Rejoining sends no join request. It sets the model's game type and loads the game scene
	/// directly, passing the room id and a restore flag.
	/// </summary>
	void onReJoinClick()
	{
		GameObject senderObject = EventSystem.current.currentSelectedGameObject;

		if (senderObject == null)
			return;

		var tableItemGameObject = senderObject.transform.parent.gameObject;

		if (tableItemGameObject == null)
			return;

		var tableItem = tableItemGameObject.GetComponent<TableMono>();

		var room = tableItem.table;
		if (room == null)
			return;

		_model.gameType = room.roomGameTypeID;
		Scenes.Load("MonopolyScene", "roomID", room.id.ToString(), "isRestore", "true");
	}

	/// <summary>
	/// Dispatches a queued packet by name. Names other than the two handled here are ignored.
	/// </summary>
	private void handleCommand(string name, Message message)
	{
		if (name == "tables")
		{
			// Applies the same availability and filter checks as Filter to the new array, but
			// without Filter's null check on entries.
			tablesCollection = new List<Table>();

			var msg = (TablesCmd)message;

			tables = msg.tables;

			foreach (Table tbl in tables)
			{
				if (tbl.numPlayers < tbl.maxPlayers || (tbl.participantUsernames != null && System.Array.IndexOf(tbl.participantUsernames, _model.selfPlayerInfo.nickname) > -1) )
				{
					if (tablesFilterFunction(tbl))
					{
						tbl.needed = tbl.maxPlayers - tbl.numPlayers;
						tablesCollection.Add(tbl);
					}
				}
			}

			noRoomsCanvas.SetActive(tablesCollection.Count == 0);
            tablesGameObject.SetActive(tablesCollection.Count > 0);

			// Re-enables the refresh button that onRefreshClick disabled.
			refreshButton.interactable = true;

			// VIP tables come first. After that, tables with fewer free seats come first: for
			// example, needed 1 versus 3 returns -2, so the table needing 1 is placed first. Ties
			// are broken by the larger dateCreated first.
			tablesCollection.Sort(delegate (Table a, Table b)
			{
				if (a.vip == true && b.vip == false) return -1;
				else if (a.vip == false && b.vip == true) return 1;
				else if (a.needed != b.needed) return (a.needed - b.needed);
				return b.dateCreated > a.dateCreated ? 1 : (b.dateCreated < a.dateCreated ? -1 : 0);
			});

			invalidateTables();
		}
		else if (name == "join table response")
		{
			var msg = (JoinTableResponseCmd)message;

			// Each known error code shows its own popup. The checks are independent ifs, but only
			// one code can match a given message.
			if (msg.errorCode == BaseErrorCodes.ERRCODE_ROOM_DOES_NO_EXIST)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Room does not exist. Cant join"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_ROOM_FULL)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Room is full. Probably somebody joined just before you"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_WRONG_ROOM_PASSWORD)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Wrong password"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_ROOM_IS_PLAYING)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Room is now playing. Please pick another one"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_USER_ALREADY_JOINED)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("You are already joined here"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_IP_EXIST)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Cannot join this room. Your IP address is already joined in this room. This is considered CHEATING. To play on the same network - make 2 players game or play in facebook/Steam game"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_ROOM_CREATOR_BLOCKED_YOU)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Cant join this room because the room creator has blocked you"));
			}

			if (msg.errorCode == BaseErrorCodes.ERRCODE_NOT_ENOUGH_CREDITS)
			{
				PopupManager.instance.ShowPopup(Texts.inst.get("Cant join this room because it has bet and you do not have credits"));
			}

			// Only a successful response with joined equal to "waiting" leaves the scene, passing
			// the room id on to the waiting scene.
			if (msg.errorCode == BaseErrorCodes.ERRCODE_NO_ERROR && msg.joined == "waiting")
			{
				Debug.Log("ON JOIN RESPONSE " + msg.joined);
				Scenes.Load("WaitingOpenScene", "roomID", msg.roomID + string.Empty);
			}
		}
	}
}
