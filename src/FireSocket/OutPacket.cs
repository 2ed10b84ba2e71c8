namespace FireSocket{
	namespace Packets{
//		The format for a packet: { name: 'type of packet', message: ... }
		public class OutPacket : OutPacketMessage {
			/// <summary>
			/// Because this derives from OutPacketMessage, an OutPacket can be the message of
			/// another OutPacket, as SendGame does.
			/// </summary>
			public string name;
			public OutPacketMessage message { get; set; }		
			public int to_room_id{ get; set; }

			public OutPacket(){}
			public OutPacket ( string name, OutPacketMessage message, int toRoomID) {
				this.name = name;
				this.message = message;
				this.to_room_id = toRoomID;
			}
		}
	}
}
