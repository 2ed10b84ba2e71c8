/*
 * Incoming trap result naming a land and whether it is a trap. Deserialize reads both along with
 * timeout and errorCode, and the constructor lets local code build one with timeout defaulting to
 * 0.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class TrapBedCmd: Message
	{
		public TrapBedCmd(){}
		
		public TrapBedCmd(int landID, bool isTrap, int timeout=0){
			this.landID = landID;
			this.isTrap = isTrap;
			this.timeout = timeout;
		}

		public int landID
		{
			get; set;
		}
		
		public bool isTrap
		{
			get; set;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			TrapBedCmd packet = new TrapBedCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			
			packet.landID = N["landID"].AsInt;
			packet.isTrap = N["isTrap"].AsBool;
			return packet;
		}
		
	}
}
