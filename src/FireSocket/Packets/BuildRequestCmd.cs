/*
 * Outgoing "build" command that names the ID of the land to build on.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class BuildRequestCmd:OutPacketMessage
	{
			
		public static string name="build";
		
		public BuildRequestCmd(){}
		
		public BuildRequestCmd(int landID){
			this.landID = landID;
		}
		
		public int landID
		{
			get; set;
		}
	}
}
