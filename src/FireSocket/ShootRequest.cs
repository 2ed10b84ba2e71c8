/*
 * Payload for "shoot": an isShoot flag and numBullets, which is held as a string rather than a
 * number.
 */
namespace FireSocket{
	namespace Packets{
		public class ShootRequest : OutPacketMessage
		{
			public static string name = "shoot";
			public bool isShoot{ get; set; }
			public string numBullets{ get; set; }
		
			public ShootRequest(){}
			public ShootRequest(bool isShoot, string numBullets){
				this.isShoot = isShoot;
				this.numBullets = numBullets;
			}
		}
	}
}
