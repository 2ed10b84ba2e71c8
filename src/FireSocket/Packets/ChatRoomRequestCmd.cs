/*
 * Outgoing chat command, named "chat room msg", that carries one text message for the room.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class ChatRoomRequestCmd:OutPacketMessage
	{
		public static string name="chat room msg";
		
		public ChatRoomRequestCmd(){}
		
		public ChatRoomRequestCmd(string message){
			this.message = message;
		}
		
		public string message
		{
			get; set;
		}
	}
}
