// Stands in for the game's TCP game server: zero-terminated JSON on 127.0.0.1; players, tables, quick match, watchers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public static GameServer instance;
	public readonly object sync = new object();
	public readonly List<Session> sessions = new List<Session>();
	public readonly Dictionary<int, Table> tables = new Dictionary<int, Table>();
	public readonly List<Session> seekers = new List<Session>();
	TcpListener listener;
	int nextRoomID = 1;
	int nextRobotID = -1;

	public static void Start()
	{
		if (instance != null || (Config.BGO_HOST != "127.0.0.1" && Config.BGO_HOST != "localhost"))
			return;
		GameServer server = new GameServer { listener = new TcpListener(IPAddress.Loopback, Config.GAME_PORT) };
		try {
			server.listener.Start();
		} catch (SocketException) {
			return;
		}
		instance = server;
		new Thread(server.AcceptLoop) { IsBackground = true }.Start();
	}

	void AcceptLoop()
	{
		while (true)
		{
			Session s = new Session { client = listener.AcceptTcpClient() };
			lock (sync) sessions.Add(s);
			new Thread(() => ReadLoop(s)) { IsBackground = true }.Start();
		}
	}

	void ReadLoop(Session s)
	{
		NetworkStream stream = s.client.GetStream();
		List<byte> frame = new List<byte>();
		try
		{
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				if (b != 0) { frame.Add((byte)b); continue; }
				string text = Encoding.UTF8.GetString(frame.ToArray());
				frame.Clear();
				if (text.Length > 0)
					Handle(s, JObject.Parse(text));
			}
		}
		catch (Exception) { }
		lock (sync)
		{
			sessions.Remove(s);
			seekers.Remove(s);
			foreach (Table t in tables.Values) t.watchers.Remove(s);
			OnSessionClosed(s);
		}
		s.client.Close();
	}

	void Handle(Session s, JObject packet)
	{
		string name = (string)packet["name"];
		JObject msg = packet["message"] as JObject ?? new JObject();
		lock (sync)
		{
			if (name == "ping") s.Send("pong", null);
			else if (name == "new player" || name == "reconnect player") NewPlayer(s, msg);
			else if (name == "get tables") s.Send("tables", new { tables = tables.Values.Select(t => t.ToJson(s)).ToArray() });
			else if (name == "find room") FindRoom(s);
			else if (name == "dont find room") seekers.Remove(s);
			else if (name == "join table") JoinTable(s, msg);
			else if (name == "add robot") AddRobot(s, (int)msg["roomID"]);
			else if (name == "new table") NewTable(s, msg);
			else if (name == "game") GameCommand(s, (int)msg["to_room_id"], (string)msg["name"], msg["message"] as JObject ?? new JObject());
			else if (name == "ready") Ready(s, (int)msg["to_room_id"], msg);
			else if (name == "add_watcher") AddWatcher(s, (int)msg["to_room_id"]);
			else if (name == "leave") LeaveGame(s, (int)msg["to_room_id"]);
		}
	}

	void NewPlayer(Session s, JObject msg)
	{
		s.id = (int)msg["id"];
		s.nickname = (string)msg["nickname"];
		s.clientType = (string)msg["client"];
		s.language = (string)msg["lang"];
		foreach (Session old in sessions.Where(o => o != s && o.id == s.id).ToList())
		{
			old.Send("overriden", null);
			old.id = 0;
			seekers.Remove(old);
		}
	}

	public Session SessionOf(int playerID)
	{
		return sessions.FirstOrDefault(o => o.id == playerID && playerID != 0);
	}

	void FindRoom(Session s)
	{
		Table open = tables.Values.FirstOrDefault(t => !t.started && t.password.Length == 0 && t.seats.Count < t.maxPlayers && t.SeatOf(s.id) == null);
		if (open != null)
			Join(s, open);
		else if (!seekers.Contains(s))
			seekers.Add(s);
	}

	void JoinTable(Session s, JObject msg)
	{
		Table t;
		tables.TryGetValue((int)msg["roomID"], out t);
		int roomID = (int)msg["roomID"];
		if ((string)msg["action"] == "unjoin")
		{
			int err = t == null || t.SeatOf(s.id) == null ? 10 : t.started ? 7 : 0;
			if (err == 0)
				Unjoin(s, t);
			s.Send("join table response", new { errorCode = err, joined = "none", roomID = roomID });
			return;
		}
		int code = t == null ? 11 : t.SeatOf(s.id) != null ? 6 : t.started ? 12 : t.seats.Count >= t.maxPlayers ? 8 : t.password != ((string)msg["password"] ?? "") ? 9 : 0;
		if (code != 0)
			s.Send("join table response", new { errorCode = code, joined = "none", roomID = roomID });
		else
			Join(s, t);
	}

	void Join(Session s, Table t, bool reply = true)
	{
		foreach (Table old in tables.Values.Where(o => !o.started && o.SeatOf(s.id) != null).ToList())
			Unjoin(s, old);
		seekers.Remove(s);
		t.seats.Add(new Seat { id = s.id, nickname = s.nickname, clientType = s.clientType, language = s.language });
		t.Log(s.nickname + " joined");
		if (reply)
			s.Send("join table response", new { errorCode = 0, joined = t.seats.Count < t.maxPlayers ? "waiting" : "playing", roomID = t.id });
		StartIfFull(t);
	}

	void Unjoin(Session s, Table t)
	{
		t.seats.Remove(t.SeatOf(s.id));
		t.Log(s.nickname + " left");
		Seat human = t.seats.FirstOrDefault(o => o.id > 0);
		if (human == null)
			tables.Remove(t.id);
		else if (t.creator.id == s.id)
			t.creator = human;
	}

	void AddRobot(Session s, int roomID)
	{
		Table t;
		if (tables.TryGetValue(roomID, out t) && t.creator.id == s.id && !t.started && t.seats.Count < t.maxPlayers)
		{
			t.seats.Add(new Seat { id = nextRobotID, nickname = "Robot " + -nextRobotID });
			nextRobotID--;
			StartIfFull(t);
		}
	}

	void NewTable(Session s, JObject msg)
	{
		Table t = new Table
		{
			id = nextRoomID++,
			gameType = (string)msg["gameType"] ?? "regular",
			maxPlayers = Math.Max(2, Math.Min(6, (int?)msg["numPlayers"] ?? 4)),
			password = (string)msg["password"] ?? "",
			settings = JObject.FromObject(new { startMoney = 2000, receiveRentInJail = false, isFastGame = false, preboughtLands = false, profitFreeParking = true, speedDice = false, auctionMode = false, strategyCards = false, capitalWin = 0, rentalWin = 0 }),
			dateCreated = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
		};
		t.settings.Merge(msg["customData"] as JObject ?? new JObject());
		tables[t.id] = t;
		bool starting = t.password.Length == 0 && seekers.Count(o => o != s) >= t.maxPlayers - 1;
		s.Send("new table response", new { errorCode = 0, roomID = t.id, isStarting = starting });
		Join(s, t, false);
		t.creator = t.SeatOf(s.id);
		if (t.password.Length == 0)
			foreach (Session seeker in seekers.ToList())
				if (!t.started)
					Join(seeker, t);
	}

	void StartIfFull(Table t)
	{
		if (t.seats.Count < t.maxPlayers)
			return;
		t.started = true;
		t.Log("game starting");
		foreach (Seat seat in t.seats)
		{
			Session player = SessionOf(seat.id);
			if (player != null)
				player.Send("game starting", new { roomID = t.id, gameType = t.gameType, isTournament = false, tourStartsIn = 0 });
		}
		OnTableStarted(t);
	}

	void GameCommand(Session s, int roomID, string name, JObject msg)
	{
		Table t;
		if (!tables.TryGetValue(roomID, out t))
			return;
		t.Log(s.nickname + ": " + name);
		if (name == "get_log")
			s.Send("room_log", new { log = t.log.ToString() });
		else
			OnGameCommand(t, s, name, msg);
	}

	void Ready(Session s, int roomID, JObject msg)
	{
		Table t;
		if (tables.TryGetValue(roomID, out t) && t.started && t.SeatOf(s.id) != null)
			OnReady(t, s, msg);
	}

	void AddWatcher(Session s, int roomID)
	{
		Table t;
		tables.TryGetValue(roomID, out t);
		int code = t == null ? 17 : !t.started ? 18 : t.watchers.Contains(s) ? 19 : 0;
		s.Send("watch_response", new { errorCode = code, id = roomID, gameType = t == null ? "" : t.gameType });
		if (code == 0)
		{
			t.watchers.Add(s);
			OnWatch(t, s);
		}
	}

	void LeaveGame(Session s, int roomID)
	{
		Table t;
		if (tables.TryGetValue(roomID, out t) && t.started && t.SeatOf(s.id) != null)
		{
			t.Log(s.nickname + " left the game");
			OnLeave(t, s);
		}
	}

	partial void OnTableStarted(Table t);
	partial void OnReady(Table t, Session s, JObject msg);
	partial void OnGameCommand(Table t, Session s, string name, JObject msg);
	partial void OnWatch(Table t, Session s);
	partial void OnLeave(Table t, Session s);
	partial void OnSessionClosed(Session s);

	public class Session
	{
		public TcpClient client;
		public int id;
		public string nickname = "", clientType, language;

		public void Send(string name, object msg)
		{
			Write(new JObject { ["name"] = name, ["message"] = msg == null ? new JObject() : JObject.FromObject(msg) });
		}

		public void SendGame(int roomID, string name, object msg)
		{
			JObject inner = msg == null ? new JObject() : JObject.FromObject(msg);
			inner["targetRoomID"] = roomID;
			Write(new JObject { ["name"] = "game", ["message"] = new JObject { ["name"] = name, ["message"] = inner } });
		}

		void Write(JObject packet)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(packet.ToString(Newtonsoft.Json.Formatting.None) + "\0");
			try
			{
				lock (this) client.GetStream().Write(bytes, 0, bytes.Length);
			}
			catch (Exception) { }
		}
	}

	public class Seat
	{
		public int id;
		public string nickname, clientType, language;
	}

	public partial class Table
	{
		public int id;
		public Seat creator;
		public string gameType;
		public int maxPlayers;
		public string password;
		public JObject settings;
		public long dateCreated;
		public bool started;
		public List<Seat> seats = new List<Seat>();
		public List<Session> watchers = new List<Session>();
		public StringBuilder log = new StringBuilder();

		public Seat SeatOf(int playerID)
		{
			return seats.FirstOrDefault(o => o.id == playerID);
		}

		public void Log(string line)
		{
			log.AppendLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
		}

		public JObject ToJson(Session asker)
		{
			JObject j = new JObject
			{
				["id"] = id, ["numPlayers"] = seats.Count, ["maxPlayers"] = maxPlayers,
				["creatorUsername"] = creator.nickname,
				["dateCreated"] = dateCreated, ["gameStarted"] = started, ["hasPassword"] = password.Length > 0,
				["joined"] = SeatOf(asker.id) != null, ["participantUsernames"] = new JArray(seats.Select(o => o.nickname)),
				["roomGameTypeID"] = gameType, ["roomStatus"] = started ? "playing" : "waiting", ["rentInJail"] = settings["receiveRentInJail"]
			};
			j.Merge(settings);
			return j;
		}
	}
}
