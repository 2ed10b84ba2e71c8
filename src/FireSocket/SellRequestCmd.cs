/*
 * Payload for the "sell" command, naming one land by landID.
 */
namespace FireSocket{
	namespace Packets{
		public class SellRequestCmd : OutPacketMessage
		{
			public static string name = "sell";
			public int landID{ get; set; }
			
			public SellRequestCmd(){}
			
			public SellRequestCmd(int landID) {
				this.landID = landID;
			}
		}
	}
}
