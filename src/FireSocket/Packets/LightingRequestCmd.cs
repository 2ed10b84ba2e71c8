/*
 * Outgoing "lighting_request" command targeting one land by its ID.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class LightingRequestCmd:OutPacketMessage
	{
		
		public static string name="lighting_request";
		
		public LightingRequestCmd(){}
		
		public LightingRequestCmd(int landID){
			this.landID = landID;
		}
		
		public int landID
		{
			get; set;
		}
	}
}
