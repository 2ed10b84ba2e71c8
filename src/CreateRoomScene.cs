/*
 * Builds the new-table screen and sends the table request. Start looks up the controls by name,
 * wires the player-count, back and create buttons, and registers onNewTableResponse for the
 * server's reply. A create click reads the controls into a NewTable packet and sends it. Replies
 * are queued from the connection handler, and OblalinUpdate handles them on the frame loop.
 * OnSceneExit removes the handler again.
 */
using UnityEngine;
using UnityEngine.UI;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;

/// <summary>
/// New online table: the table's settings, then "new table"; the reply opens its waiting room.
/// </summary>
public class CreateRoomScene : OblalinMonoBehaviour
{
	ModelLocator _model = ModelLocator.getInstance();

	/// <summary>
	/// The reply handler only queues the packet; scene loading happens later in OblalinUpdate on
	/// the frame loop, with the list carrying packets between the two.
	/// </summary>
	ThreadSafeList<Packet> _commandsQueue = new ThreadSafeList<Packet>();

	/// <summary>
	/// Stays at 4 until one of the 2-6 player buttons is clicked.
	/// </summary>
	int selectedNumPlayers = 4;
	Slider moneySlider;
	/// <summary>
	/// The on/off options are Slider components, and only a value of exactly 1 counts as on.
	/// </summary>
	Slider rentToggle;
	Slider preboughtToggle;
	Slider fastToggle;
	Slider speedDiceToggle;
	Slider auctionToggle;
	Slider strategyCardsToggle;
	InputField passwordInput;

	void Start()
	{
		GameObject uiCanvas = GameObject.Find("UI Canvas");
		Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);

		Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
		titleText.text = Texts.inst.get("New room").ToUpper();

		for (int i = 2; i <= 6; i++)
		{
			// A for loop's variable is shared by every closure, so without this copy each button
			// would set the value the loop ended on, 7.
			int numPlayers = i;
			GameObject.Find(i + "Players").GetComponent<Button>().onClick.AddListener(() => { selectedNumPlayers = numPlayers; });
		}

		moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
		rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
		preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
		fastToggle = GameObject.Find("FastToggle").GetComponent<Slider>();
		speedDiceToggle = GameObject.Find("SpeedDiceToggle").GetComponent<Slider>();
		auctionToggle = GameObject.Find("AuctionModeToggle").GetComponent<Slider>();
		strategyCardsToggle = GameObject.Find("StrategyCardsToggle").GetComponent<Slider>();
		passwordInput = GameObject.Find("PasswordInputField").GetComponent<InputField>();

		GameObject.Find("BackButton").GetComponent<Button>().onClick.AddListener(() => { onBackClick(); });
		Button createButton = GameObject.Find("CreateButton").GetComponent<Button>();
		createButton.GetComponentInChildren<Text>().text = Texts.inst.get("CREATE");
		createButton.onClick.AddListener(() => { onCreateClick(); });

		// Without a connection no handler is registered, and onCreateClick returns at once.
		if (_model.connection != null)
			_model.connection.RegisterPacketHandler(Commands.NEW_TABLE_RESPONSE, onNewTableResponse);
	}

	public void onNewTableResponse(Packet packet)
	{
		_commandsQueue.Add(packet);
	}

	void onCreateClick()
	{
		if (_model.connection == null)
			return;
		// Rounds the slider value to a whole hundred: 1549 gives 15.49, which rounds to 15, so the
		// start money is 1500.
		int startMoney = Mathf.RoundToInt(moneySlider.value / 100) * 100;
		NewTableCustomData customData = new NewTableCustomData(startMoney, rentToggle.value == 1, fastToggle.value == 1,
			preboughtToggle.value == 1, true, speedDiceToggle.value == 1, auctionToggle.value == 1, strategyCardsToggle.value == 1, 0, 0);
		_model.connection.Send("new table", new NewTable(_model.gameType, selectedNumPlayers, passwordInput.text, customData));
	}

	void onBackClick()
	{
		Scenes.Load("LoggedLobbyScene");
	}

	public void OnSceneExit()
	{
		if (_model.connection != null)
			_model.connection.DeregisterPacketHandler(Commands.NEW_TABLE_RESPONSE);
	}

	protected override void OblalinUpdate()
	{
		base.OblalinUpdate();
		if (_commandsQueue.Count > 0)
		{
			// Only the oldest reply is taken each frame. The cast holds because this queue is
			// filled only by the new-table handler.
			NewTableResponseCmd response = (NewTableResponseCmd)_commandsQueue[0].message;
			_commandsQueue.RemoveAt(0);
			// On an error code, or for a table that is already starting, the user stays on this
			// screen.
			if (response.errorCode == BaseErrorCodes.ERRCODE_NO_ERROR && !response.isStarting)
				Scenes.Load("WaitingOpenScene", "roomID", response.roomID + "", "justCreated", "true");
		}
		// The Escape key acts like the back button.
		if (Input.GetKeyDown(KeyCode.Escape))
			onBackClick();
	}
}
