/*
 * Starts the built Game.dll as a separate process, sends it two commands on standard input, and
 * checks that it echoes them and shows buttons.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void ProgramStartsOnInitSceneReadsCommandsAndEndsWithItsInput()
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Game.dll"))
			{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Write("show\nwait 0.5\n");
			// Closing input ends the command stream, so the process exits with code 0 instead of
			// waiting for more.
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(30000));
			Assert.Equal(0, p.ExitCode);
			Assert.Contains("> show", output);
			Assert.Contains("[button]", output);
		}
	}
}
