/*
 * Outgoing "joke_sound" command carrying a sound ID and its cost; the constructor takes cost
 * first.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class JokeRequestCmd:OutPacketMessage
	{
		
		public static string name="joke_sound";
		
		public JokeRequestCmd(){}
		
		public JokeRequestCmd(int cost, string soundID){
			this.cost = cost;
			this.soundID = soundID;
		}
		
		public string soundID
		{
			get; set;
		}
		
		public int cost
		{
			get; set;
		}
	}
}
