
/*
 * Empty base for the payload types, so Send and SendGame accept any subclass.
 */
namespace FireSocket{
	namespace Packets{
		public class OutPacketMessage {
			public OutPacketMessage(){}
		}
	}
}
