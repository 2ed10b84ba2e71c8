// Stands in for the Unity player: the program's start, reading the player's typed commands, and the tests' handle on it.
using System;
using System.Text;

namespace UnityEngine
{
	public static class Player
	{
		internal static bool quitRequested;
		static readonly StringBuilder output = new StringBuilder();

		public static string Output { get { lock (output) return output.ToString(); } }

		internal static void Print(string line)
		{
			lock (output) output.Append(line).Append('\n');
			Console.WriteLine(line);
		}

		public static void Main(string[] args)
		{
		}
	}
}
