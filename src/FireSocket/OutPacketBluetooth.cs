namespace FireSocket{
	namespace Packets{
//		The format for a packet: { name: 'type of packet', message: ... }
		public class OutPacketBluetooth {
			/// <summary>
			/// Same shape as OutPacket, but message is any object and the class does not derive
			/// from OutPacketMessage. It therefore cannot go to Send.
			/// </summary>
			public string name;
			public object message { get; set; }		
			public int to_room_id{ get; set; }
			
			public OutPacketBluetooth(){}
			public OutPacketBluetooth ( string name, object message, int toRoomID) {
				this.name = name;
				this.message = message;
				this.to_room_id = toRoomID;
			}
		}
	}
}
