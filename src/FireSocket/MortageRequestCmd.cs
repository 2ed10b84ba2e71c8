/*
 * Carries a landID and the mortaging flag for the "mortage_unmortage" command, filled by the
 * constructor or by setters.
 */
namespace FireSocket{
	namespace Packets{
		public class MortageRequestCmd : OutPacketMessage
		{
			public static string name = "mortage_unmortage";
			public int landID{ get; set; }
			public bool mortaging{ get; set; }

			public MortageRequestCmd(){}

			public MortageRequestCmd(int landID, bool mortaging) {
				this.landID = landID;
				this.mortaging = mortaging;
			}
		}
	}
}
