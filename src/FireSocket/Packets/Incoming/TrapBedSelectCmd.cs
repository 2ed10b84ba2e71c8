/*
 * Incoming prompt offering a set of lands to choose from, plus an isTrap flag. Deserialize copies
 * "lands" into an int array of the same length and then reads isTrap. The lands-only constructor
 * leaves isTrap false.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class TrapBedSelectCmd: Message
	{
		public TrapBedSelectCmd(){}
		
		public TrapBedSelectCmd(int[] lands){
			this.lands = lands;
		}
		
		public int[] lands
		{
			get; set;
		}
		
		public bool isTrap
		{
			get; set;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			TrapBedSelectCmd packet = new TrapBedSelectCmd();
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
			packet.isTrap = N["isTrap"].AsBool;
			return packet;
		}
		
		
	}
}
