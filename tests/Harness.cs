using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Shared by every test: settings point at this machine before anything reads them, and a scene starts fresh.
public static class Harness
{
	/// Before any test: PlayerPrefs in a fresh temp folder, the web and game stand-ins on free loopback ports.
	[ModuleInitializer]
	internal static void Init()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Environment.SetEnvironmentVariable("GAME_WEB_URL", "http://127.0.0.1:" + FreePort());
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", FreePort().ToString());
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// A fresh engine (objects, clock, PlayerPrefs in memory) on the given scene.
	public static void Start(string scene)
	{
		Player.Reset();
		Player.LoadScene(scene);
	}

	public static void Do(params string[] lines)
	{
		foreach (string l in lines)
			Player.Command(l);
	}

	/// The screen once it shows the text (or after five engine seconds).
	public static string Screen(string text)
	{
		string s = "";
		for (int i = 0; i < 50 && !(s = Player.Command("show")).Contains(text); i++)
			Player.Command("wait 0.1");
		return s;
	}

	public static string Show() { return Player.Command("show"); }

	/// Until done, in real time (the socket client's own timers run on the wall clock).
	public static bool Real(Func<bool> done, int ms = 10000)
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			if (sw.ElapsedMilliseconds > ms) return false;
			Player.Frames(1);
			System.Threading.Thread.Sleep(3);
		}
		return true;
	}

	/// A click that loads a scene, then frames until that scene has started.
	public static void Go(string click, string scene)
	{
		Player.Command("click " + click);
		At(scene);
	}

	public static void At(string scene)
	{
		Assert.True(Real(() => Scenes.currentSceneName == scene && Oblalin.Client.OblalinMonoBehaviour.pendingScene == ""), "no " + scene);
		Player.Frames(2);
	}

	/// This player's session at the game stand-in.
	public static GameServer.Session Me() { lock (GameServer.instance.sync) return GameServer.instance.SessionOf(ModelLocator.getInstance().selfPlayerInfo.id); }

	/// A new guest in the lobby, connected and known to the game server.
	public static void Login()
	{
		WebServer.Start();
		GameServer.Start();
		ModelLocator.getInstance().logout();
		Start("OnlineScene");
		Player.Command("click GuestButton");
		Assert.True(Real(() => Scenes.currentSceneName == "LoggedLobbyScene" && ModelLocator.getInstance().connection != null && Me() != null));
	}

	/// From OnlineScene, a registered player logged in through the form, in the lobby.
	public static void Login(string nick)
	{
		WebSite.Register(nick, "pass1", nick + "@x.org");
		Do("click LoginRegisterButton", "type UsernameInput " + nick, "type PasswordInput pass1", "click LoginButton");
		Assert.Contains("NicknameText: " + nick, Screen("NicknameText"));
	}
}

/// Another player at the game stand-in, as a bare client: zero-terminated JSON frames, as the game's socket client writes them.
public class Raw
{
	static int nextID = 7000;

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

	public int Join(int roomID)
	{
		Send("join table", new { action = "join", roomID = roomID, password = "" });
		return (int)Next("join table response")["errorCode"];
	}
}
