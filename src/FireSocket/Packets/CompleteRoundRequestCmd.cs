/*
 * Outgoing "complete_round" command reporting whether the round succeeded; the parameterless
 * constructor leaves success false.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class CompleteRoundRequestCmd:OutPacketMessage
	{
		
		public static string name="complete_round";
		
		public CompleteRoundRequestCmd(){}
		
		public CompleteRoundRequestCmd(bool success){
			this.success = success;
		}
		
		public bool success
		{
			get; set;
		}
	}
}
