/*
 * Outgoing packet that carries a single room ID for adding a robot.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class AddRobotRequest : OutPacketMessage
	{
		public AddRobotRequest(int roomID){
			this.roomID = roomID;
		}
		
		public int roomID
		{
			get; set;
		}
	}
}
