using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// The game-server stand-in's handling of each lobby command, through raw sockets.
public class GameServerTests
{
	static int nextID = 7000;

	/// A bare client: zero-terminated JSON frames, as the game's socket client writes them.
	public class Raw
	{
		public readonly int id;
		public string last;
		readonly NetworkStream s;

		public Raw(string nick)
		{
			GameServer.Start();
			id = ++nextID;
			s = new TcpClient("127.0.0.1", Config.GAME_PORT).GetStream();
			s.ReadTimeout = 5000;
			Send("new player", new { nickname = nick, id = id });
		}

		public void Send(string name, object msg)
		{
			byte[] b = Encoding.UTF8.GetBytes(new JObject { ["name"] = name, ["message"] = JObject.FromObject(msg ?? new object()), ["to_room_id"] = 0 }.ToString());
			s.Write(b, 0, b.Length);
			s.WriteByte(0);
		}

		public void Game(int roomID, string name, object msg)
		{
			Send("game", new { name = name, message = msg ?? new object(), to_room_id = roomID });
		}

		/// The next frame of that name or of one of the names a|b (others skipped); a game packet by its inner name. Runs engine frames meanwhile.
		public JObject Next(string name)
		{
			var sw = Stopwatch.StartNew();
			while (true)
			{
				while (!s.DataAvailable)
				{
					if (sw.ElapsedMilliseconds > 15000) throw new TimeoutException(name);
					Player.Frames(1);
				}
				var bytes = new List<byte>();
				int b;
				while ((b = s.ReadByte()) > 0) bytes.Add((byte)b);
				JObject f = JObject.Parse(Encoding.UTF8.GetString(bytes.ToArray()));
				if ((string)f["name"] == "game") f = (JObject)f["message"];
				if (name.Split('|').Contains((string)f["name"]))
				{
					last = (string)f["name"];
					return (JObject)f["message"];
				}
			}
		}

		public int NewTable(int players, string password = "", bool auction = true)
		{
			Send("new table", new { gameType = "regular", numPlayers = players, password = password, customData = new { startMoney = 1500, auctionMode = auction } });
			return (int)Next("new table response")["roomID"];
		}

		public JObject Table(int roomID)
		{
			Send("get tables", null);
			foreach (JObject t in Next("tables")["tables"])
				if ((int)t["id"] == roomID) return t;
			return null;
		}

		public void Sync()
		{
			Send("ping", null);
			Next("pong");
		}

		public int Join(int roomID, string password = "", string action = "join")
		{
			Send("join table", new { action = action, roomID = roomID, password = password });
			return (int)Next("join table response")["errorCode"];
		}
	}

	[Fact]
	public void PlayersPingAndSecondLogInOverridesTheFirst()
	{
		var a = new Raw("ann");
		a.Send("ping", null);
		Assert.NotNull(a.Next("pong"));
		new Raw("other").Send("reconnect player", new { nickname = "ann", id = a.id });
		Assert.NotNull(a.Next("overriden"));
	}

	[Fact]
	public void TablesJoinUnjoinRobotsAndTheirErrorCodes()
	{
		var a = new Raw("creator");
		var b = new Raw("guest");
		int open = a.NewTable(3), locked = a.NewTable(3, "pw");
		JObject t = a.Table(locked);
		Assert.Null(a.Table(open)); // creating another table left the first one, which had no one else
		Assert.Equal(new object[] { 1, 3, "creator", true, 1500, true, "waiting" },
			new object[] { (int)t["numPlayers"], (int)t["maxPlayers"], (string)t["creatorUsername"], (bool)t["hasPassword"], (int)t["startMoney"], (bool)t["auctionMode"], (string)t["roomStatus"] });

		Assert.Equal(11, b.Join(999999));
		Assert.Equal(9, b.Join(locked, "wrong"));
		Assert.Equal(6, a.Join(locked, "pw"));
		Assert.Equal(10, b.Join(locked, "", "unjoin"));
		b.Send("add robot", new { roomID = locked }); // only the creator adds robots
		b.Sync();
		Assert.Equal(1, (int)b.Table(locked)["numPlayers"]);

		Assert.Equal(0, b.Join(locked, "pw"));
		Assert.Equal(0, b.Join(locked, "", "unjoin"));
		Assert.Equal(new[] { "creator" }, b.Table(locked)["participantUsernames"].ToObject<string[]>());

		int three = a.NewTable(3);
		a.Send("add robot", new { roomID = three });
		Assert.Equal(0, b.Join(three));
		Assert.Equal(three, (int)a.Next("game starting")["roomID"]);
		Assert.Equal(three, (int)b.Next("game starting")["roomID"]);
		t = b.Table(three);
		Assert.True((bool)t["gameStarted"]);
		Assert.Equal(3, t["participantUsernames"].ToObject<string[]>().Length);
		var c = new Raw("late");
		Assert.Equal(12, c.Join(three));
		Assert.Equal(7, a.Join(three, "", "unjoin"));
	}

	[Fact]
	public void QuickMatchFindsAWaitingTableOrWaitsAndCancelKeepsTheTable()
	{
		var a = new Raw("seeker");
		var b = new Raw("host");
		lock (GameServer.instance.sync) GameServer.instance.tables.Clear();
		var c = new Raw("canceller");
		a.Send("find room", null);
		c.Send("find room", null);
		c.Send("dont find room", null);
		a.Sync();
		c.Sync();
		int room = b.NewTable(4);
		Assert.Equal(room, (int)a.Next("join table response")["roomID"]);
		a.Send("dont find room", null);
		Assert.Equal(new[] { "host", "seeker" }, a.Table(room)["participantUsernames"].ToObject<string[]>());

		c.Send("find room", null);
		Assert.Equal("waiting", (string)c.Next("join table response")["joined"]);
		Assert.Equal(3, (int)c.Table(room)["numPlayers"]);
	}

	[Fact]
	public void WatchAndRoomLog()
	{
		var a = new Raw("watched");
		var w = new Raw("watcher");
		w.Send("add_watcher", new { to_room_id = 999999, roomID = 999999 });
		Assert.Equal(17, (int)w.Next("watch_response")["errorCode"]);
		int room = a.NewTable(2);
		w.Send("add_watcher", new { to_room_id = room, roomID = room });
		Assert.Equal(18, (int)w.Next("watch_response")["errorCode"]);
		a.Send("add robot", new { roomID = room });
		a.Next("game starting");
		w.Send("add_watcher", new { to_room_id = room, roomID = room });
		Assert.Equal(0, (int)w.Next("watch_response")["errorCode"]);
		w.Send("add_watcher", new { to_room_id = room, roomID = room });
		Assert.Equal(19, (int)w.Next("watch_response")["errorCode"]);
		a.Game(room, "get_log", null);
		Assert.Contains("game starting", (string)a.Next("room_log")["log"]);
	}

	[Fact]
	public void TableGamePlaysOnTheProjectsRulesSeatsOutRejoinsAndIsWatched()
	{
		Player.Reset();
		var a = new Raw("gamer");
		var b = new Raw("gamer2");
		int room = a.NewTable(3);
		a.Send("add robot", new { roomID = room });
		Assert.Equal(0, b.Join(room));
		a.Next("game starting");
		a.Send("ready", new { to_room_id = room, extras = new { pawn = "devil", dice = "DiceRed" } });
		b.Send("ready", new { to_room_id = room, extras = new { pawn = "", dice = "" } });
		JObject info = a.Next("players_info");
		Assert.Equal(new[] { a.id, b.id, -1 }, info["playersInfo"].Select(p => (int)p["id"]).ToArray());
		Assert.Equal("devil", (string)info["playersInfo"][0]["extras"]["pawn"]);
		Assert.Equal(room, (int)info["targetRoomID"]);
		Assert.Equal(1500, (int)a.Next("start")["startMoney"]);
		Assert.Equal(a.id, (int)a.Next("current_player_turn")["currentPlayerID"]);

		b.Game(room, "roll_dices_request", null); // not b's turn
		Assert.Equal(1, (int)b.Next("roll_dices_response")["errorCode"]);
		a.Game(room, "roll_dices_request", null);
		Assert.Equal(a.id, (int)b.Next("player_rolled")["playerID"]);
		b.Game(room, "room_message", new { message = "hi" });
		JObject chat = a.Next("chat room msg");
		Assert.Equal(new object[] { b.id, "hi" }, new object[] { (int)chat["sender"], (string)chat["message"] });

		// a does nothing more: seated out, a robot ends a's turn; b's turn comes.
		a.Next("seat_out");
		Assert.Equal(b.id, (int)a.Next("current_player_turn")["currentPlayerID"]);
		a.Game(room, "seat_in", null);

		// Rejoin and watch: the game as it is, to that socket only.
		a.Send("ready", new { to_room_id = room, roomID = room, extras = new { } });
		Assert.NotNull(a.Next("players_info"));
		Assert.Equal(3, a.Next("start")["pawns"].Count());
		Assert.Equal(b.id, (int)a.Next("current_player_turn")["currentPlayerID"]);
		Assert.NotNull(a.Next("restore_player"));
		var w = new Raw("viewer");
		w.Send("add_watcher", new { to_room_id = room, roomID = room });
		Assert.Equal(0, (int)w.Next("watch_response")["errorCode"]);
		Assert.Equal(3, w.Next("players_info")["playersInfo"].Count());

		b.Send("leave", new { to_room_id = room });
		JObject left = a.Next("user_left");
		Assert.Equal(new object[] { b.id, "left" }, new object[] { (int)left["playerID"], (string)left["reason"] });
		a.Send("leave", new { to_room_id = room });
		Assert.True(Player.RunUntil(() => { lock (GameServer.instance.sync) return !GameServer.instance.tables.ContainsKey(room); }, 5));
	}
}
