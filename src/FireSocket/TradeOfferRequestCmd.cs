/*
 * Payload for "offer_trade": a target playerID, pay and receive amounts, and give and get int
 * arrays. The arrays are stored as passed, so later changes by the caller show up in this object.
 */
namespace FireSocket{
	namespace Packets{
		public class TradeOfferRequestCmd : OutPacketMessage
		{
			public static string name = "offer_trade";
			public int playerID { get; set; }
			public int pay { get; set; }
			public int receive { get; set; }
			public int[] give { get; set; }
			public int[] get{ get; set; }

			public TradeOfferRequestCmd(){}
			
			public TradeOfferRequestCmd(int playerID, int pay, int receive, int[] give, int[] get) {
				this.playerID = playerID;
				this.pay = pay;
				this.receive = receive;
				this.give = give;
				this.get = get;
			}			
		};
	};
};
