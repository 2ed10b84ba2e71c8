/*
 * Payload for "play_strategy_card": a string cardID plus an int selectionID, set by the
 * constructor or by setters.
 */
namespace FireSocket{
	namespace Packets{
		public class PlayStrategyCardRequestCmd : OutPacketMessage
		{
			public static string name = "play_strategy_card";
			public string cardID { get; set; }
			public int selectionID { get; set; }
			public PlayStrategyCardRequestCmd(){}
			public PlayStrategyCardRequestCmd(string cardID, int selectionID) {
				this.cardID = cardID;
				this.selectionID = selectionID;
			}
		}
	}
}
