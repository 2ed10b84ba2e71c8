/*
 * Outgoing bid command, tagged with the static name "bid_land", that carries a bid price and the
 * ID of the land it targets.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class BidLandRequestCmd:OutPacketMessage
	{
		
		public static string name="bid_land";
		
		public BidLandRequestCmd(){}
		
		public BidLandRequestCmd(int bidPrice, int landID){
			this.bidPrice = bidPrice;
			this.landID = landID;
		}
		
		public int landID
		{
			get;set;
		}
		
		public int bidPrice
		{
			get;set;
		}
		
	}
}
