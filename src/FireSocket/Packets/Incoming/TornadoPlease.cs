/*
 * Incoming prompt listing the lands a tornado may be aimed at. Deserialize copies the JSON "lands"
 * array into an int array of the same length, so [3, 7] gives {3, 7}.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class TornadoPlease: Message
	{
		public TornadoPlease(){}
		
		public TornadoPlease(int[] lands){
			this.lands = lands;
		}
		
		public int[] lands
		{
			get; set;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			TornadoPlease packet = new TornadoPlease();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			
			//lands
			SimpleLongJSON.JSONArray Lands = N["lands"].AsArray;
			int numLands = Lands.Count;
			int[] lands = new int[numLands];
			for(int i=0; i<numLands; i++){
				lands[i] = Lands[i].AsInt;
			}
			
			packet.lands = lands;
			
			return packet;
		}
		
		
	}
}
