/*
 * Incoming notice that a player joined, carrying the player ID; Deserialize also fills the shared
 * timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class UserJoinedCmd: Message
	{
		
		public UserJoinedCmd(int playerId){
			this.playerID = playerId;
		}
		
		public UserJoinedCmd(){}
		
		public int playerID
		{
			get; set;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			UserJoinedCmd packet = new UserJoinedCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			packet.playerID = N["playerID"].AsInt;
			return packet;
		}
		
	}
}
