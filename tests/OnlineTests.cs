/*
 * Drives the client through Player commands and the text dumps from Show, and checks the game
 * server's sessions, seekers and tables after each step. Those server lists are read only inside a
 * lock on GameServer.instance.sync and copied or tested while it is held. Each test starts with
 * Login, and most then clear the server's tables so that only the rooms the test opens can be
 * matched or listed. Waits on the server or the socket go through Real; moves between scenes go
 * through At and Go. Several tests swap in a fixed dice source and always put a new System.Random
 * back in a finally block.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// The online jobs through the player: a guest logs in on the web stand-in, the lobby talks to the game stand-in;
/// other players are bare sockets (Raw).
public class OnlineTests
{
	/// <summary>
	/// Read on every use, so each access sees whatever the locator holds at that moment, even after
	/// a test replaces its fields.
	/// </summary>
	static ModelLocator model { get { return ModelLocator.getInstance(); } }

	[Fact]
	public void LobbyConnectsShowsAdminMessagesReconnectsAndIsOverridden()
	{
		Login();
		// The session the server keeps for this client must carry the nickname the lobby holds for
		// the signed-in guest.
		Assert.Equal(model.selfPlayerInfo.nickname, Me().nickname);
		string screen = Show();
		Assert.Contains("/NicknameText: " + model.selfPlayerInfo.nickname, screen);
		Assert.Contains("/StartButton [button]", screen);
		Assert.Contains("/CoinsButton: 0", screen);

		Me().Send("message", new { message = "Server restarts soon" });
		// The admin text arrives over the socket, so the check is repeated through Real rather
		// than made against one dump.
		Assert.True(Real(() => Show().Contains("Server restarts soon")));

		GameServer.Session first = Me();
		first.client.Close(); // a dropped connection: the lobby reconnects with "reconnect player"
		// The client must have opened a new session that is a different object from the closed
		// one, and be connected again.
		Assert.True(Real(() => Me() != null && Me() != first && model.connection.isConnected));

		// A second socket logs in with the same nickname and id; the client that was already
		// connected then goes back to OnlineScene and its connection becomes null.
		new Raw("twin").Send("new player", new { nickname = model.selfPlayerInfo.nickname, id = model.selfPlayerInfo.id });
		At("OnlineScene");
		Assert.Null(model.connection);
	}

	/// <summary>
	/// ToArray copies the list while the lock is held, so callers can test it after the server
	/// thread changes it.
	/// </summary>
	static GameServer.Session[] Sessions() { lock (GameServer.instance.sync) return GameServer.instance.sessions.ToArray(); }

	/// <summary>
	/// True while this client's own session is on the server's quick-match waiting list.
	/// </summary>
	static bool Seeking() { lock (GameServer.instance.sync) return GameServer.instance.seekers.Contains(Me()); }

	static void ClearTables() { lock (GameServer.instance.sync) GameServer.instance.tables.Clear(); }

	[Fact]
	public void QuickMatchSeeksCancelsAndAFoundTableOpensTheWaitingRoom()
	{
		Login();
		// With no tables, the StartButton click cannot be matched and the client stays on the
		// seekers list until it cancels.
		ClearTables();
		Player.Command("click StartButton");
		Assert.Contains("/UI Canvas/StartGameCanvas/CancelButton [button]", Show());
		Assert.True(Real(Seeking));
		Player.Command("click CancelButton");
		Assert.True(Real(() => !Seeking()));
		Assert.Contains("/StartButton [button]", Show());

		var host = new Raw("host");
		// Once a 4-seat table is open, the next StartButton click is matched to it and this client
		// takes the second seat, after the host.
		int room = host.NewTable(4);
		Player.Command("click StartButton");
		At("WaitingOpenScene");
		Assert.True(Real(() => Show().Contains("Player 2: " + model.selfPlayerInfo.nickname)));
		Assert.Equal(room, Utils.parseInt(Scenes.getParam("roomID")));
	}

	[Fact]
	public void CreateTableWaitAddRobotInviteLeaveAndStartWhenFull_AtOnceByAQuickMatchPlayer()
	{
		Login();
		Go("CreateRoomButton", "CreateRoomScene");
		Player.Command("click 3Players");
		Player.Command("slide MoneySlider 3000");
		Player.Command("slide SpeedDiceToggle 1");
		Player.Command("click CreateButton");
		At("WaitingOpenScene");
		// justCreated is "true" only on the path that goes through CreateRoomScene.
		Assert.Equal("true", Scenes.getParam("justCreated"));
		Assert.True(Real(() => Show().Contains("Money: $3000")));
		Assert.Contains("Player 3: WAITING", Show());
		// The room id is kept so the test can later check that the server drops the room.
		int room = Utils.parseInt(Scenes.getParam("roomID"));

		Player.Command("click AddRobotButton");
		// The robot fills the second seat; this wait is given a longer limit of 10000.
		Assert.True(Real(() => Show().Contains("Player 2: Robot"), 10000));
		Player.Command("click InviteFriendsButton");
		Assert.Contains("InvitePanel", Show());
		Player.Command("click BackButton");
		At("LoggedLobbyScene");
		// Going back to the lobby from the waiting room removes the room that was created from the
		// server's tables.
		Assert.True(Real(() => { lock (GameServer.instance.sync) return !GameServer.instance.tables.ContainsKey(room); }));

		Go("CreateRoomButton", "CreateRoomScene");
		Player.Command("click 2Players");
		Player.Command("click CreateButton");
		At("WaitingOpenScene");
		// A 2-seat table fills as soon as the Raw joiner takes the other seat, and Join's answer
		// here is expected to be 0; the board then opens without a ready step from this client.
		Assert.Equal(0, new Raw("joiner").Join(Utils.parseInt(Scenes.getParam("roomID"))));
		At("MonopolyScene");

		Player.Command("click ExitButton");
		Player.Command("click PopupButton0");
		At("LoggedLobbyScene");
		ClearTables();
		var seeker = new Raw("seeker");
		seeker.Send("find room", null);
		// The create is sent only after the server lists the seeker, so the new 2-seat table is
		// filled by that seeker at once.
		Assert.True(Real(() => { lock (GameServer.instance.sync) return GameServer.instance.seekers.Any(o => o.nickname == "seeker"); }));
		Go("CreateRoomButton", "CreateRoomScene");
		Player.Command("click 2Players");
		GameObject.Find("CreateButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); // no frame until both answers are in
		// The pause gives the server time to send both answers before the next frame handles them.
		System.Threading.Thread.Sleep(300);
		At("MonopolyScene");
		// The seeker reads the room id from its own "game starting" message and answers ready with
		// it.
		seeker.Send("ready", new { to_room_id = (int)seeker.Next("game starting")["roomID"], extras = new { } });
		Assert.True(Real(() => Show().Contains("/UsernameText: seeker")));
		// The client must still be on the board after the seeker is seated.
		Assert.Equal("MonopolyScene", Scenes.currentSceneName);
	}

	/// <summary>
	/// One JoinButton per listed room, so this counts the rows the list shows.
	/// </summary>
	static int Rows() { return Show().Split('\n').Count(l => l.EndsWith("/JoinButton [button]")); }

	[Fact]
	public void RoomListShowsFiltersJoinsAsksPasswordsAndRejoinsARunningGame()
	{
		Login();
		ClearTables();
		var host = new Raw("host");
		int open = host.NewTable(3);
		// A second host opens a 3-seat table locked by the password "pw"; it is the room joined
		// with that password below.
		int locked = new Raw("host2").NewTable(3, "pw", false);
		Scenes.Load("ShowRoomsScene");                      // the mobile list: open rooms, then all by its slider
		At("ShowRoomsScene");
		// Only one of the two tables is listed at first; the toggle below lists both.
		Assert.True(Real(() => Rows() == 1));
		Assert.DoesNotContain("no free rooms", Show());
		Player.Command("click RentImprovedToggle");
		Player.Command("wait 0.1");
		Assert.Equal(2, Rows());
		Go("BackButton", "LoggedLobbyScene");
		Go("ShowRoomsButton", "DesktopRoomsScene");
		Assert.True(Real(() => Rows() == 2));
		// The auction switch hides one of the two tables; a second click brings it back.
		Player.Command("click AuctionSwitch");
		Assert.Equal(1, Rows());
		Player.Command("click AuctionSwitch");
		Assert.Equal(2, Rows());

		Player.Command("click /UI Canvas/PasswordComboBox/ComboboxIconsBackground/ListViewIcons/Item2");
		// The password filter leaves one row; turning on the auction filter as well then leaves
		// none.
		Assert.Equal(1, Rows());
		Player.Command("click AuctionSwitch");              // and auction only: no room is left, so the message shows
		Assert.Contains("/UI Canvas/NoRoomsCanvas/MessageText: There are no free rooms", Show());
		Player.Command("click AuctionSwitch");
		// The one row left is the locked table, so joining asks for a password: the wrong one
		// gives an error popup, and "pw" opens the waiting room.
		Player.Command("click JoinButton");
		Player.Command("type PopupInput wrong");
		Player.Command("click PopupButton0");
		Assert.True(Real(() => Show().Contains("Wrong password")));
		Player.Command("click PopupButton0");
		Player.Command("click JoinButton");
		Player.Command("type PopupInput pw");
		Player.Command("click PopupButton0");
		At("WaitingOpenScene");
		Assert.Equal(locked, Utils.parseInt(Scenes.getParam("roomID")));
		Go("BackButton", "LoggedLobbyScene");
		// Sixty idle frames make sure nothing that arrives late pulls the client out of the lobby.
		Player.Frames(60);
		Assert.Equal("LoggedLobbyScene", Scenes.currentSceneName);

		Go("ShowRoomsButton", "DesktopRoomsScene");
		Assert.True(Real(() => Rows() == 2));
		Player.Command("click AuctionSwitch");
		// With the auction switch on, the row that is joined here is the open table: the host,
		// this client and the robot fill its three seats, and the host's ready lets the game go
		// on.
		Player.Command("click JoinButton");
		At("WaitingOpenScene");
		host.Send("add robot", new { roomID = open });
		At("MonopolyScene");
		host.Send("ready", new { to_room_id = open, extras = new { } });
		Assert.True(Real(() => Show().Contains("/UsernameText: host")));
		LeaveAndRejoin();
		// A rejoin loads the board with isRestore set to "true", and this client's seat is shown
		// again.
		Assert.Equal("true", Scenes.getParam("isRestore"));
		Assert.True(Real(() => Show().Contains("/UsernameText: " + model.selfPlayerInfo.nickname)));
		Player.Command("wait 500"); // seated out, robots play every seat round the board
		// No command typed during the long wait may be answered with "CMD NOT FOUND".
		Assert.DoesNotContain("CMD NOT FOUND", Player.Output);

		// Leaving and rejoining while the robots play: this process's boards drop none of the table's timers.
		LeaveAndRejoin();
		// Only output written after this point is searched, so a roll from before the second
		// rejoin does not count.
		int seen = Player.Output.Length;
		Player.Command("wait 200"); // my seat goes back to the robots once idle
		Assert.Contains("player_rolled", Player.Output.Substring(seen));
	}

	/// <summary>
	/// Exits a running game through the confirm popup, finds that game listed with a REJOIN button,
	/// and returns to its board.
	/// </summary>
	static void LeaveAndRejoin()
	{
		Player.Command("click ExitButton");
		Player.Command("click PopupButton0");
		At("LoggedLobbyScene");
		Go("ShowRoomsButton", "DesktopRoomsScene");
		Assert.True(Real(() => Show().Contains("JoinButton: REJOIN")));
		Player.Command("click JoinButton");
		At("MonopolyScene");
	}

	/// Dice that always show 2 and 4.
	class Dice : System.Random
	{
		int n;
		/// <summary>
		/// n alternates between 2 and 4, clamped into [min, max - 1]; for Next(1, 7) the first call
		/// gives 2, the second 4, the third 2 again.
		/// </summary>
		public override int Next(int min, int max) { return System.Math.Max(min, System.Math.Min(max - 1, n++ % 2 == 0 ? 2 : 4)); }
	}

	/// The rival's turn: roll, buy what it lands on, then end it (declaring bankruptcy when told to).
	static void RivalTurn(Raw rival, int room, bool bankrupt)
	{
		// Reads and drops messages until a turn is given to the rival; it blocks as long as the
		// server has not sent one.
		while ((int)rival.Next("current_player_turn")["currentPlayerID"] != rival.id) { }
		rival.Game(room, "roll_dices_request", null);
		// The pattern accepts either message, and last tells which one came: a land for sale is
		// bought first, and only then is finish_round_please awaited.
		if (rival.Next("buy_auction_please|finish_round_please") != null && rival.last == "buy_auction_please")
		{
			rival.Game(room, "buy_land", null);
			rival.Next("finish_round_please");
		}
		// success is false when bankrupt is true, so the same helper ends the game on the rival's
		// last turn.
		rival.Game(room, "complete_round", new { success = !bankrupt });
	}

	[Fact]
	public void OnlineGameTurnsRollBuyRentChatSeatOutAndTheEnd()
	{
		Login();
		ClearTables();
		// The fixed dice make the path and the money below exact; the finally puts a new
		// System.Random back for the next tests.
		RollGenerator.random = new Dice();
		try { PlayUntilTheEnd(); } finally { RollGenerator.random = new System.Random(); }
	}

	static void PlayUntilTheEnd()
	{
		var rival = new Raw("rival");
		// The rival sends its own client and lang; the "de" here is read back as "DE" at the end.
		rival.Send("new player", new { nickname = "rival", id = rival.id, client = "apple", lang = "de" });
		int room = rival.NewTable(2, "", false);
		Player.Command("click StartButton");
		At("MonopolyScene");
		rival.Send("ready", new { to_room_id = room, extras = new { } });
		int me = model.selfPlayerInfo.id;
		MonopolyScene view = model.view;
		// The test goes on only once it is this client's turn and the roll button can be clicked.
		Assert.True(Real(() => view.currentPlayerID == me && view.rollButtonImage.activeSelf));
		string screen = Show();
		Assert.Contains("/UsernameText: rival", screen);
		Assert.Contains("/UsernameText: " + model.selfPlayerInfo.nickname, screen);

		// My turn: 2+4 takes me to the first brown land ($80 of $1500), which I buy; then the rival pays me its rent.
		Player.Command("click RollButtonImage");
		Assert.True(Real(() => view.forSalePanel.activeSelf));
		Player.Command("click ForSalePanel/Panel/BuyButton");
		Assert.True(Real(() => Show().Contains("MoneyText: 1420") && view.finishTurnButton.activeSelf));
		Player.Command("click FinishTurnButton");
		RivalTurn(rival, room, false);
		// 1424 is 1420 plus a rent of 4, and 1496 is the rival's 1500 less that rent.
		Assert.True(Real(() => Show().Contains("MoneyText: 1424") && Show().Contains("MoneyText: 1496")));

		Player.Command("click ChatButton");
		Player.Command("type ChatPanel/YellowPanel/InputField hello");
		Player.Command("click ChatPanel/YellowPanel/SendButton");
		// The typed line reaches the rival socket as a "chat room msg".
		Assert.Equal("hello", (string)rival.Next("chat room msg")["message"]);
		rival.Game(room, "room_message", new { message = "hi there" });
		Assert.True(Real(() => view.chatMessages.Any(m => m.Contains("hi there"))));

		// I do nothing on my turn: seated out, a robot plays it; the rejoin button seats me in.
		Assert.True(Real(() => Show().Contains("SeatOut/Panel/RejoinButton [button]"), 30000));
		Player.Command("click SeatOut/Panel/RejoinButton");
		Assert.False(model.seatedOut);
		// The rival ends its turn with success false, which ends the game and shows the game-over
		// panel.
		RivalTurn(rival, room, true);
		Assert.True(Real(() => view.gameOverPanel.activeSelf));
		Player.Command("click GameOverPanel/Panel/LobbyButton");
		At("LoggedLobbyScene");
		// Once the game is over, the room is no longer in the server's tables.
		Assert.False(GameServer.instance.tables.ContainsKey(room));
		Assert.Equal("DE", view.getPlayerByID(rival.id).language.ToUpper());
		Assert.DoesNotContain("platform icon", Player.Output);
	}

	[Fact]
	public void WatchTheCastPanelCodeInCastSceneShowsTheGameAsItIsPlayed()
	{
		Login();
		ClearTables();
		var rival = new Raw("watched");
		int room = rival.NewTable(2, "", false);
		Player.Command("click StartButton");
		At("MonopolyScene");
		rival.Send("ready", new { to_room_id = room, extras = new { } });
		Assert.True(Real(() => model.view.currentPlayerID != 0));
		Player.Command("click OptionsButton");
		Player.Command("click CastButton");
		// The code is "1" followed by the room id: room 37 gives "137".
		string code = "1" + room; // board "regular" is game type 1
		Assert.Contains("CodeText: " + code, Show());

		// The TV: a device with nobody logged in opens CastScene (Back closes its socket, found by the game server), and types the code.
		model.selfPlayerInfo = new SelfPlayerInfo();
		model.player = new Oblalin.Model.PlayerVO();
		// Sessions open before CastScene are kept, so the one new session counted after the load
		// is the TV's.
		GameServer.Session[] others = Sessions(), tv = null;
		Scenes.Load("CastScene");
		At("CastScene");
		Assert.True(Real(() => Show().Contains("WatchButton [button]") && (tv = Sessions().Except(others).ToArray()).Length == 1));
		Go("BackButton", "InitScene");
		// The TV's socket is closed once Back is pressed, and the server drops its session.
		Assert.True(Real(() => !Sessions().Contains(tv[0])));
		Scenes.Load("CastScene");
		At("CastScene");
		Assert.True(Real(() => Show().Contains("WatchButton [button]") && (tv = Sessions().Except(others).ToArray()).Length == 1));
		Player.Command("type CodeInputField " + code);
		Player.Command("click WatchButton");
		At("MonopolyScene");
		MonopolyScene board = model.view;
		Assert.True(Real(() => Show().Contains("/UsernameText: watched")));
		// My seat is played by a robot once idle, then the rival rolls: the TV follows.
		while ((int)rival.Next("current_player_turn")["currentPlayerID"] != rival.id) { }
		rival.Game(room, "roll_dices_request", null);
		// The rival takes the first die from the "player_rolled" message sent to its own socket.
		int dice = (int)rival.Next("player_rolled")["dice1Value"];
		// The TV board has to show the same current player and the same first die.
		Assert.True(Real(() => board.currentPlayerID == rival.id && board.lastDice1Value == dice));
		Go("ExitButton", "InitScene");   // leaving the watched board closes its socket
		Assert.True(Real(() => !Sessions().Contains(tv[0])));
	}
}
