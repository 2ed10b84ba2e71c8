/*
 * Payload for "trap_bed_request" with a landID and an isTrap flag. The constructor takes landID
 * first.
 */
namespace FireSocket{
	namespace Packets{
		public class TrapBedRequestCmd : OutPacketMessage
		{
			public static string name = "trap_bed_request";
			public int landID { get; set; }
			public bool isTrap { get; set; }

			public TrapBedRequestCmd(){}

			public TrapBedRequestCmd(int landID, bool isTrap) {
				this.isTrap = isTrap;
				this.landID = landID;
			}
		};
	};
};
