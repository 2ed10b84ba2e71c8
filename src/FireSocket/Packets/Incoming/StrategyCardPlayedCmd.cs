/*
 * Incoming notice that a player played a strategy card, holding the player ID and the card ID as
 * public fields.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class StrategyCardPlayedCmd: Message
	{
		public int playerID;
		/// <summary>
		/// Starts empty rather than null; Deserialize overwrites it with the node's string Value.
		/// </summary>
		public string cardID = string.Empty;
		public StrategyCardPlayedCmd(){}
		
		/// <summary>
		/// timeout defaults to 0 when the packet is built locally instead of from JSON.
		/// </summary>
		public StrategyCardPlayedCmd(int playerID, string cardID, int timeout=0){
			this.playerID=playerID;
			this.cardID= cardID;
			this.timeout = timeout;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			StrategyCardPlayedCmd packet = new StrategyCardPlayedCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			packet.playerID = N["playerID"].AsInt;
			packet.cardID = N["cardID"].Value;
			return packet;
		}	
	}
}
