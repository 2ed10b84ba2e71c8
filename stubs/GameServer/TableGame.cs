// Stands in for the game server's table games: a started table plays on the project's own SinglePlayerController.
using System;
using System.Collections.Generic;
using System.Linq;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Newtonsoft.Json.Linq;
using Oblalin.Server;
using Oblalin.server;

public partial class GameServer
{
	const int IDLE_MS = 60000;

	public partial class Table
	{
		public TableGame game;
		public Dictionary<int, BTDevice> ready = new Dictionary<int, BTDevice>();
		public HashSet<int> gone = new HashSet<int>();
	}

	/// The table games run in the frame loop, as the robots' and the rules' timers do, in a view of their own
	/// (EasyTimer), so that what the client of this process does with its boards never drops their timers.
	const int TABLES = -2;

	void OnMain(Action a)
	{
		EasyTimer.SetTimeout(() => {
			int board = EasyTimer.CurrentViewIndex;
			EasyTimer.CurrentViewIndex = TABLES;
			try { lock (sync) a(); }
			finally { EasyTimer.CurrentViewIndex = board; }
		}, 0, false);
	}

	partial void OnTableStarted(Table t)
	{
		StartWhenReady(t);
	}

	void StartWhenReady(Table t)
	{
		if (t.seats.Any(o => o.id > 0 && !t.ready.ContainsKey(o.id) && !t.gone.Contains(o.id)))
			return;
		OnMain(() => {
			if (t.game != null || t.ready.Count == 0)
				return;
			t.game = new TableGame(this, t);
			t.game.startGame();
		});
	}

	partial void OnReady(Table t, Session s, JObject msg)
	{
		if (t.game != null)
		{
			OnMain(() => t.game.Rejoin(s));
			return;
		}
		JObject extras = msg["extras"] as JObject ?? new JObject();
		t.ready[s.id] = new BTDevice(0, 0, 0, s.nickname, (string)extras["pawn"], (string)extras["dice"]);
		StartWhenReady(t);
	}

	partial void OnGameCommand(Table t, Session s, string name, JObject msg)
	{
		Type type;
		if (t.game != null && name == "seat_in")
			OnMain(() => t.game.SeatIn(s.id));
		else if (t.game != null && Commands.OpRequestCodeToPacketType.TryGetValue(name, out type))
		{
			OutPacketMessage cmd = (OutPacketMessage)msg.ToObject(type);
			OnMain(() => t.game.Command(s.id, name, cmd));
		}
	}

	partial void OnWatch(Table t, Session s)
	{
		if (t.game != null)
			OnMain(() => t.game.SendState(s, 0));
	}

	partial void OnLeave(Table t, Session s)
	{
		t.gone.Add(s.id);
		if (t.game != null)
			OnMain(() => t.game.Away(s.id, "left"));
		else
			StartWhenReady(t);
	}

	partial void OnSessionClosed(Session s)
	{
		foreach (Table t in tables.Values.Where(o => o.game != null && o.SeatOf(s.id) != null).ToList())
			if (SessionOf(s.id) == null)
				OnMain(() => t.game.Away(s.id, "socket end"));
	}

	/// One table's game: humans are the table's players (account ids), robots fill the other seats.
	public class TableGame : SinglePlayerController
	{
		readonly GameServer server;
		readonly Table table;
		readonly HashSet<int> away = new HashSet<int>();
		Session only;
		int idle, waitingOn;
		string lastCmd;
		Message lastMsg;

		public TableGame(GameServer server, Table t)
			: base(false, true, null, t.ready.Count, t.seats.Count - t.ready.Count, (int)t.settings["startMoney"],
				(bool)t.settings["receiveRentInJail"], (bool)t.settings["profitFreeParking"], (bool)t.settings["preboughtLands"],
				(bool)t.settings["isFastGame"], (bool)t.settings["speedDice"], (bool)t.settings["auctionMode"], (bool)t.settings["strategyCards"],
				(int)t.settings["capitalWin"], (int)t.settings["rentalWin"])
		{
			this.server = server;
			table = t;
			mapName = t.gameType;
			setBluetoothPlayers(t.ready);
			foreach (int id in t.gone)
				away.Add(id);
		}

		protected override bool isRobot(int playerID)
		{
			return playerID < 0 || away.Contains(playerID);
		}

		/// Only what the clients know goes on the wire; players_info carries each human's client and language as they sent them.
		protected override void deliver(int toID, int exceptID, string cmd, Message msg)
		{
			if (cmd == "players_info")
				foreach (PlayerInfo i in ((PlayersInfoCmd)msg).playersInfo.Where(i => i.id > 0 && table.SeatOf(i.id) != null))
				{
					i.client = table.SeatOf(i.id).clientType;
					i.language = table.SeatOf(i.id).language;
				}
			if (Commands.OpCodeToPacketType.ContainsKey(cmd))
				lock (server.sync) send(toID, exceptID, cmd, msg);
		}

		void send(int toID, int exceptID, string cmd, Message msg)
		{
			if (only != null)
			{
				only.SendGame(table.id, cmd, msg);
				return;
			}
			foreach (Seat seat in table.seats)
			{
				Session s = seat.id > 0 && seat.id != exceptID && (toID == 0 || toID == seat.id) ? server.SessionOf(seat.id) : null;
				if (s != null)
					s.SendGame(table.id, cmd, msg);
			}
			foreach (Session w in toID == 0 ? table.watchers : new List<Session>())
				w.SendGame(table.id, cmd, msg);
			if (Array.IndexOf(ROBOT_CMDS, cmd) >= 0)
			{
				lastCmd = cmd;
				lastMsg = msg;
				watchIdle(cmd == "current_player_turn" ? ((CurrentPlayerCmd)msg).currentPlayerID : cmd == "player_bid" ? ((PlayerBidCmd)msg).currentBidderID
					: cmd == "offer" ? ((OfferCmd)msg).toPlayer : toID);
			}
			if (cmd == "game_over")
				finished((GameOverCmd)msg);
		}

		public void Command(int playerID, string name, OutPacketMessage cmd)
		{
			if (playerID == waitingOn)
				watchIdle(playerID);
			handleCommand(playerID, name, cmd);
		}

		/// A human the game waits on who does nothing for IDLE_MS is seated out; a robot plays the seat until seat_in.
		void watchIdle(int playerID)
		{
			int mine = ++idle;
			waitingOn = playerID;
			if (playerID <= 0 || away.Contains(playerID))
				return;
			EasyTimer.SetTimeout(() => {
				lock (server.sync)
				{
					if (idle == mine && !gameIsOver && !away.Contains(playerID))
					{
						Session s = server.SessionOf(playerID);
						if (s != null)
							s.Send("seat_out", null);
						Away(playerID, null);
					}
				}
			}, IDLE_MS, true);
		}

		/// The seat goes to the robots: seated out, left, or disconnected (reason for the others).
		public void Away(int playerID, string reason)
		{
			if (gameIsOver || !away.Add(playerID) && reason == null)
				return;
			if (reason != null)
				sendToOtherParticipants("user_left", playerID, new UserLeftCmd(playerID, reason));
			if (table.seats.All(o => o.id < 0 || table.gone.Contains(o.id)))
			{
				leave();
				server.tables.Remove(table.id);
				return;
			}
			if (lastCmd != null)
			{
				only = new Session();
				sendTo(playerID, lastCmd, lastMsg);
				only = null;
			}
		}

		public void SeatIn(int playerID)
		{
			if (!table.gone.Contains(playerID))
				away.Remove(playerID);
		}

		public void Rejoin(Session s)
		{
			table.gone.Remove(s.id);
			SeatIn(s.id);
			SendState(s, s.id);
			sendToOtherParticipants("user_joined", s.id, new UserJoinedCmd(s.id));
		}

		/// The game as it is now, to one socket: a rejoining player or a watcher (playerID 0).
		public void SendState(Session s, int playerID)
		{
			only = s;
			sendOpening(players.Select(p => new PawnCmd(p.id, p.data.placeIndex)).ToArray());
			PlrData d = getPlrData(currentPlayerID);
			if (d != null)
				sendToParticipants("current_player_turn", new CurrentPlayerCmd(currentPlayerID, !d.rolled, !d.rolled && d.jailNumTurnsSkip > 0, d.hasJailCard));
			PlrData mine = getPlrData(playerID);
			if (mine != null)
				sendTo(playerID, "restore_player", new RestorePlayerCmd(0, mine.hasImmunity, somebodyInJail()));
			only = null;
		}

		void finished(GameOverCmd cmd)
		{
			server.tables.Remove(table.id);
			string[] names = players.Where(p => p.id > 0).Select(p => p.nickname).ToArray();
			ServerPlayer winner = _getPlayerByID(cmd.gameOverOrder.Last());
			WebServer.RecordGame(names, winner.nickname, cmd.playTimeSecs / 60, true);
		}
	}
}
