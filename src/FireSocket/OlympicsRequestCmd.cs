/*
 * Payload for the "olympics_request" command, carrying only a landID.
 */
namespace FireSocket{
	namespace Packets{
		public class OlympicsRequestCmd : OutPacketMessage
		{
			public static string name = "olympics_request";
			public int landID{ get; set; }
		
			public OlympicsRequestCmd(){}

			public OlympicsRequestCmd(int landID) {
				this.landID = landID;
			}
		}
	}
}
