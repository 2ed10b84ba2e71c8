using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Oblalin.server;
using UnityEngine;
using Xunit;

/// Bluetooth games between two players on this machine: this test's player and a second player program (OtherPlayer),
/// sharing a radio "air" folder of their own.
public class BluetoothTests : IDisposable
{
	const string UUID = "0a1a27e0-0e06-4f73-a43b-0b2a745985a8";

	public BluetoothTests()
	{
		Environment.SetEnvironmentVariable("GAME_BT_DIR", Directory.CreateTempSubdirectory("bt-air").FullName);
	}

	public void Dispose()
	{
		ModelLocator.getInstance().bluetoothManager.destroy();
	}

	/// The second player: `dotnet Game.dll BluetoothScene` with its own data folder, fed typed commands.
	sealed class OtherPlayer : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();

		public OtherPlayer(string prefs = "{}")
		{
			string data = Directory.CreateTempSubdirectory("bt-other").FullName;
			File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs);
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\" BluetoothScene")
				{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			start.Environment["GAME_DATA_DIR"] = data;
			start.Environment["GAME_WEB_URL"] = "http://127.0.0.1:" + Harness.FreePort();
			start.Environment["GAME_SERVER_PORT"] = Harness.FreePort().ToString();
			process = Process.Start(start);
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
		}

		public string Output { get { lock (output) return output.ToString(); } }

		public void Type(params string[] lines)
		{
			foreach (string line in lines) process.StandardInput.WriteLine(line);
		}

		/// Types `show` each second until the screen holds the text.
		public bool Shows(string text)
		{
			int from = Output.Length;
			var clock = Stopwatch.StartNew();
			return Until(() => {
				if (clock.ElapsedMilliseconds > 1000) { clock.Restart(); Type("show"); }
				return Output.IndexOf(text, from) >= 0;
			});
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.Dispose();
		}
	}

	/// Runs this player's frames at the pace of the real clock (so both players' game clocks agree) until done.
	static bool Until(Func<bool> done, float seconds = 30)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			Player.Frames(1);
			Thread.Sleep(30);
		}
		return true;
	}

	static ModelLocator Model { get { return ModelLocator.getInstance(); } }

	/// This player joins a host as Bob, once the radio has found it.
	static void JoinAsBob()
	{
		Harness.Start("BluetoothScene");
		Player.Command("click PopupButton1");
		Assert.True(Until(() => Model.bluetoothManager.server != null));
		Player.Command("type NameInputField Bob");
		Player.Command("click JoinButton");
	}

	/// The other player hosts; this one joins, then the host starts once it lists Bob.
	static OtherPlayer HostWithBob(params string[] options)
	{
		var host = new OtherPlayer("{\"HelloweenBoard\":1}");
		host.Type("wait 1", "click PopupButton0");
		JoinAsBob();
		Assert.True(host.Shows("ScrollHolderImagePlayers/player_2/NicknameText: Bob"));
		host.Type("type NameInputField Alice");
		host.Type(options);
		host.Type("click StartButton");
		Assert.True(Until(() => Player.Output.Contains("current_player_turn") && host.Output.Contains("current_player_turn")));
		return host;
	}

	[Fact]
	public void HostListsTheJoinerAndStartsWithRobotsOptionsAndItsBoardOnBothDevices()
	{
		using (OtherPlayer host = HostWithBob("slide RobotsSlider 1", "slide FastToggle 1",
			"click BoardButton", "click HelloweenBoard"))
		{
			Assert.Equal("HelloweenBoard", Model.gameType);
			Assert.True(GameObject.Find("/Board/BoardCanvas_HelloweenBoard").activeSelf);
			Assert.Contains("isFastGame: True", Player.Output);
			string screen = Player.Command("show");
			Assert.Contains("UsernameText: Alice", screen);
			Assert.Contains("UsernameText: Robot 1", screen);
			Assert.Equal(2, Model.selfPlayerInfo.id);
			Assert.Contains("Players Info type: HelloweenBoard", host.Output);
			Assert.True(host.Shows("UsernameText: Bob"));
		}
	}

	[Fact]
	public void EachDevicesCommandsReachTheHostsGameWhoseMessagesReachEveryBoard()
	{
		using (OtherPlayer host = HostWithBob())
		{
			// The host rolls: its game moves Alice's pawn on this board too.
			host.Type("click RollButtonImage");
			Assert.True(Until(() => Player.Output.Contains("\"playerID\":1,\"dice1Value\"")));

			// Bob chats: the host's game hands the message to both boards.
			Player.Command("click ChatButton");
			Player.Command("type /2DCanvas/ChatPanel/YellowPanel/InputField hello from Bob");
			Player.Command("click ChatPanel/YellowPanel/SendButton");
			Assert.True(Until(() => Player.Output.Contains("\"sender\":2,\"message\":\"hello from Bob\"")));
			Assert.True(host.Shows("ChatBaloon: hello from Bob"));
		}
	}

	[Fact]
	public void AJoinerWithNoHostIsSentBackAndGoingBackEndsTheHostsService()
	{
		Harness.Start("BluetoothScene");
		Player.Command("click PopupButton1");
		Player.Command("type NameInputField Bob");
		Player.Command("click JoinButton");
		Player.Frames(2);
		Assert.Contains("[ERROR][BT] Bluetooth is null", Player.Output);
		Assert.Equal("InitScene", Scenes.currentSceneName);

		// A host alone can't start; a joiner found by the service id is listed.
		Harness.Start("BluetoothScene");
		Player.Command("click PopupButton0");
		Player.Command("type NameInputField Alice");
		Player.Command("click StartButton");
		Assert.Contains("Joined players must be 1, 2 or 3", Player.Command("show"));
		Player.Command("click PopupButton0");
		var joiner = new BluetoothManager();
		joiner.init(false, UUID, null, null);
		Assert.NotNull(joiner.server);
		joiner.joinGame("Bob");
		Assert.True(Until(() => { joiner.update(); return Player.Command("show").Contains("player_2/NicknameText: Bob"); }));
		Player.Command("type NameInputField");
		Player.Command("click StartButton");
		Assert.Contains("Select username", Player.Command("show"));
		Player.Command("click PopupButton0");

		// The joiner leaves: the host's list drops it. The host goes back: its service is gone.
		joiner.destroy();
		Assert.True(Until(() => !Player.Command("show").Contains("player_2")));
		Player.Command("click BackButton");
		Player.Frames(2);
		Assert.Equal("InitScene", Scenes.currentSceneName);
		var late = new BluetoothManager();
		late.init(false, UUID, null, null);
		Assert.Null(late.server);
	}

	/// Dice that never double: each roll is 2 and 3, so the host's first roll ends on the first station ($200).
	sealed class LoadedDice : System.Random
	{
		int n;
		public override int Next(int min, int max) { return Math.Min(min + 1 + n++ % 2, max - 1); }
	}

	/// This player hosts as Alice; the other player joins as Bob.
	static OtherPlayer HostForBob()
	{
		Player.Command("click PopupButton0");
		var joiner = new OtherPlayer();
		joiner.Type("click PopupButton1", "type NameInputField Bob", "wait 1", "click JoinButton");
		Assert.True(Until(() => Player.Command("show").Contains("player_2/NicknameText: Bob")));
		return joiner;
	}

	[Fact]
	public void ADroppedConnectionSavesTheHostsGameWhichResumesWithTheSamePlayers()
	{
		Harness.Start("BluetoothScene");
		RollGenerator.random = new LoadedDice();
		using (OtherPlayer joiner = HostForBob())
		{
			Player.Command("type NameInputField Alice");
			Player.Command("click StartButton");
			Assert.True(Until(() => Player.Output.Contains("current_player_turn") && joiner.Output.Contains("current_player_turn")));
			Player.Command("click RollButtonImage");
			Assert.True(Until(() => Player.Command("click /2DCanvas/ForSalePanel/Panel/BuyButton") != null && Player.Output.Contains("Receiving: player_owned_land")));
			Assert.True(joiner.Shows("MoneyText: 1800"));
		}

		// The joiner's program ends: the host saves its game and says so.
		Assert.True(Until(() => Player.Command("show").Contains("Bluetooth connection dropped. The game was saved")));
		Assert.Contains("\"mapName\"", PlayerPrefs.GetString("savedBTGame1"));
		Player.Command("click PopupButton0");
		Player.Frames(2);
		Assert.Equal("InitScene", Scenes.currentSceneName);

		Player.LoadScene("BluetoothScene");
		using (OtherPlayer joiner = HostForBob())
		{
			// A robot more makes other players than the saved ones.
			Player.Command("slide RobotsSlider 1");
			Player.Command("click ResumeButton");
			Assert.Contains("Players are not the same", Player.Command("show"));
			Player.Command("click PopupButton0");
			Player.Command("slide RobotsSlider 0");
			Player.Command("click ResumeButton");
			Assert.True(Until(() => Player.Output.Contains("Receiving: restore_player")));
			Assert.Contains("\"playersInfo\":[{\"id\":1,\"nickname\":\"Alice\"", Player.Output.Substring(Player.Output.LastIndexOf("Receiving: players_info")));
			Assert.Contains("MoneyText: 1800", Player.Command("show"));
			Assert.True(joiner.Shows("MoneyText: 1800"));
			Assert.True(joiner.Shows("UsernameText: Alice"));
		}
	}
}
