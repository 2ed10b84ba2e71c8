using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void PlayerRunsTheSceneScriptTakesTypedCommandsShowsTextsAndQuits()
	{
		Player.Reset();
		PlayerPrefs.SetString("selLang", "en");
		PlayerPrefs.SetInt("numGameOpens", 3);
		PlayerPrefs.SetString("Christmas", "hidden");
		PlayerPrefs.SetString("Helloween", "hidden");
		Player.LoadScene("InitScene");
		Assert.Contains("App version:", Player.Output);

		// Start built the menu in the chosen language and asked for a rating on a popup.
		string screen = Player.Command("show");
		Assert.Contains("PLAY SOLO", screen);
		Assert.Contains("Do you like our game?", screen);

		// "Yes" starts a coroutine that waits 0.7 s on the engine clock before the next popup.
		Player.Command("click PopupButton0");
		Assert.DoesNotContain("Can you rate our game in the store?", Player.Command("show"));
		Player.Command("wait 1");
		Assert.Contains("Can you rate our game in the store?", Player.Command("show"));
		Assert.Contains("[OpenURL] " + Config.GOOGLE_PLAY_URL, Player.Command("click PopupButton0"));

		// Escape on the menu reaches the script's Update, which quits.
		Assert.Contains("[Quit]", Player.Command("key Escape"));
	}

	[Fact]
	public void ProgramStartsOnInitSceneReadsCommandsAndEndsWithItsInput()
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Game.dll"))
			{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Write("show\nwait 0.5\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(30000));
			Assert.Equal(0, p.ExitCode);
			Assert.Contains("> show", output);
			Assert.Contains("[button]", output);
		}
	}
}
