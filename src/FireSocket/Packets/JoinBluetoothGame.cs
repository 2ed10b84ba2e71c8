/*
 * Message named "join_bt_game" for a player joining over Bluetooth: a nick, a numeric player ID,
 * and pawn and dice IDs as strings. It derives from Message, not OutPacketMessage.
 */
using UnityEngine;

namespace FireSocket.Packets {
	public class JoinBluetoothGame : Message {
		public static string name = "join_bt_game";
		
		public JoinBluetoothGame() {}
		
		public JoinBluetoothGame(string nick, int playerID, string pawnID, string diceID) {
			this.nick = nick;
			this.playerID = playerID;
			this.pawnID = pawnID;
			this.diceID = diceID;
		}
		
		public int playerID {
			get; set;
		}
		
		public string nick {
			get; set;
		}
		
		public string pawnID {
			get; set;
		}
		
		public string diceID {
			get; set;
		}
	}
}
