/*
 * Incoming tornado event naming one affected land; Deserialize reads landID along with the shared
 * timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class Tornado: Message
	{
		public Tornado(){}
		
		public Tornado(int landID){
			this.landID = landID;
		}

		public int landID
		{
			get; set;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			Tornado packet = new Tornado();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			packet.landID = N["landID"].AsInt;
			return packet;
		}
		
		
	}
}
