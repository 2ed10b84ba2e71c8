/*
 * Outgoing "give_land" command naming the one land ID being given.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class GiveLandRequestCmd : OutPacketMessage
	{
			
		public static string name="give_land";
		
		public GiveLandRequestCmd(){}
		
		public GiveLandRequestCmd(int landID){
			this.landID = landID;
		}
		
		public int landID
		{
			get; set;
		}
	}
}
