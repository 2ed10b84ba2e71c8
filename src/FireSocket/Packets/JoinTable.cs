/*
 * Outgoing request to join a room: the room ID, an action string, and a password that defaults to
 * empty.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class JoinTable : OutPacketMessage
	{
		public JoinTable(){}
		public JoinTable(int roomID, string actionType, string password=""){
			this.roomID = roomID;
			this.action = actionType;
			this.password = password;
		}
		
		public string action
		{
			get; set;
		}
		
		public int roomID
		{
			get; set;
		}
		
		public string password
		{
			get; set;
		}
	}
}
