/*
 * Payload for "trade_response", carrying a single accept flag.
 */
namespace FireSocket
{
	namespace Packets
	{
		public class TradeAnswerRequestCmd : OutPacketMessage
		{
			public static string name = "trade_response";
			public bool accept{ get; set; }

			public TradeAnswerRequestCmd ()
			{
			}

			public TradeAnswerRequestCmd ( bool accept) {
				this.accept = accept;
			}
		};
	};
};
