/*
 * Payload for the "wheel" command, carrying an int percents value.
 */
namespace FireSocket{
	namespace Packets{
		public class WheelRequest : OutPacketMessage
		{
			public static string name = "wheel";
			public int percents{ get; set; }

			public WheelRequest(){}
			
			public WheelRequest( int percents){
				this.percents = percents;
			}
		}
	}
}
