/*
 * Message carrying a single data string, with no Deserialize of its own.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class TestGameCmd:Message
	{
		public TestGameCmd()
		{
		}
		
		public string data{
			get; set;
		}
	}
}
