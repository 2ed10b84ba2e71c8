/*
 * Payload holding a room and extras. The constructor stores roomID in to_room_id and leaves the
 * roomID field at 0.
 */
namespace FireSocket{
	namespace Packets{
		public class Ready : OutPacketMessage
		{
			public int to_room_id{ get; set; }
			public Oblalin.Server.Extras extras { get; set; }
			public int roomID;

			public Ready(){}
			public Ready(int roomID, Oblalin.Server.Extras extras) {
				to_room_id = roomID;
				this.extras = extras;
			}
		};
	}
}
