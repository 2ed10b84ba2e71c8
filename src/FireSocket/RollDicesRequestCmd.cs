/*
 * A command with no payload fields; only its static name "roll_dices_request" identifies it.
 */
namespace FireSocket{
	namespace Packets{
		public class RollDicesRequestCmd : OutPacketMessage
		{
			public static string name = "roll_dices_request";
		
			public RollDicesRequestCmd(){}
		};
	}
}
