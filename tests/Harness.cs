using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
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

	/// Until done, in real time (the socket client's own timers run on the wall clock).
	public static bool Real(Func<bool> done, int ms)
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
}
