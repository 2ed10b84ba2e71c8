/*
 * Outgoing leave packet; the room ID is sent under the to_room_id name.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class Leave : OutPacketMessage
	{
		public Leave(int roomID){
			this.to_room_id = roomID;
		}
		
		public int to_room_id
		{
			get; set;
		}
	}
}
