
/*
 * A received message with its name, its deserialized Message body and a toRoomID field that the
 * constructors leave at 0.
 */
namespace FireSocket{
	namespace Packets{
		public class Packet{
			public string name { get; set; }		
			public Message message { get; set; }

			public int toRoomID;

			public Packet(){}
			public Packet(string name, Message msg){
				this.name = name;
				this.message = msg;
			}
		}
	}
}
