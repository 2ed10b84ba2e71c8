/*
 * Incoming notice that a player left, with the player ID and a reason string taken from the node's
 * Value; Deserialize also reads timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class UserLeftCmd: Message
	{
		public UserLeftCmd(int playerId, string reason){
			this.playerID = playerId;
			this.reason = reason;
		}
		
		public UserLeftCmd() {}
		
		public int playerID
		{
			get; set;
		}
		
		public string reason
		{
			get; set;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			UserLeftCmd packet = new UserLeftCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			packet.playerID = N["playerID"].AsInt;
			packet.reason = N["reason"].Value;
			return packet;
		}
	}
}
