/*
 * Incoming result of a finished trade between an offering player and an offered player: the money
 * each one pays and the land IDs each one gives. Deserialize fills it from JSON. clone returns a
 * copy whose give arrays are new, so either copy can be changed without affecting the other.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class TradeOverCmd: Message
	{
		
		/// <summary>
		/// Parameter names use Id while the properties use ID; arguments run offerer then offered,
		/// first the two IDs, then the two pays, then the two gives.
		/// </summary>
		public TradeOverCmd(int offererId, int offeredId, int offererPay, int offeredPay, int[] offererGive, int[] offeredGive){
			this.offererID = offererId;
			this.offeredID = offeredId;
			this.offererPay = offererPay;
			this.offeredPay = offeredPay;
			this.offererGive = offererGive;
			this.offeredGive = offeredGive;
		}
		
		public TradeOverCmd(){}
		
		public int offererID{
			get; set;
		}
		
		public int offeredID{
			get; set;
		}
		
		public int offererPay{
			get; set;
		}
		
		public int offeredPay {
			get; set;
		}
		
		public int[] offererGive{
			get; set;
		}
		
		public int[] offeredGive{
			get; set;
		}
		
		public TradeOverCmd clone(){
			//offererGive
			int[] offererGive = null;
			// A null give list stays null in the copy, and a non-null one, even an empty one,
			// becomes a new array of equal length.
			if(this.offererGive != null){
				offererGive = new int[this.offererGive.Length];
				for(int i=0; i<this.offererGive.Length; i++){
					offererGive[i] = this.offererGive[i];
				}
			}
			
			//offeredGive
			int[] offeredGive = null;
			if(this.offeredGive != null){
				offeredGive = new int[this.offeredGive.Length];
				for(int i=0; i<this.offeredGive.Length; i++){
					offeredGive[i] = this.offeredGive[i];
				}
			}
			
			TradeOverCmd res = new TradeOverCmd(
				this.offererID, this.offeredID, this.offererPay,
				this.offeredPay, offererGive, offeredGive
			);
			
			// errorCode and timeout are not constructor parameters, so they are copied separately.
			res.errorCode = this.errorCode;
			res.timeout = this.timeout;
			
			return res;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			TradeOverCmd packet = new TradeOverCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			
			packet.offererID = N["offererID"].AsInt;
			packet.offeredID = N["offeredID"].AsInt;
			packet.offererPay = N["offererPay"].AsInt;
			packet.offeredPay = N["offeredPay"].AsInt;
			
			//offererGive
			SimpleLongJSON.JSONArray OffererGive = N["offererGive"].AsArray;
			// Each give array takes its length from the JSON count, so offererGive [4, 9] becomes
			// an int[2] holding {4, 9}.
			int numOffererGive = OffererGive.Count;
			int[] offererGive = new int[numOffererGive];
			for(int i=0; i<numOffererGive; i++){
				offererGive[i] = OffererGive[i].AsInt;
			}
			packet.offererGive = offererGive;
			
			//offeredGive
			SimpleLongJSON.JSONArray OfferedGive = N["offeredGive"].AsArray;
			int numOfferedGive = OfferedGive.Count;
			int[] offeredGive = new int[numOfferedGive];
			for(int i=0; i<numOfferedGive; i++){
				offeredGive[i] = OfferedGive[i].AsInt;
			}
			packet.offeredGive = offeredGive;
			
			return packet;
		}
		
	}
	
}
