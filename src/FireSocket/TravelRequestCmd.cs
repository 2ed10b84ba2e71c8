/*
 * Payload for the "travel" command, naming one land by landID.
 */
namespace FireSocket{
	namespace Packets{
		public class TravelRequestCmd : OutPacketMessage
		{
			public static string name = "travel";
			public int landID{ get; set; }
		
			public TravelRequestCmd(){}
		
			public TravelRequestCmd(int landID) {
				this.landID = landID;
			}
		};
	};
};
