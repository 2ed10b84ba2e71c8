/*
 * Outgoing "hit" command aimed at a single land, identified by its ID.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class HitRequestCmd:OutPacketMessage
	{
		public static string name="hit";
		
		public HitRequestCmd(){}
		
		public HitRequestCmd(int landID){
			this.landID = landID;
		}
		
		public int landID
		{
			get; set;
		}
	}
}
