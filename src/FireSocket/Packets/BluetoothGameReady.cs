/*
 * Outgoing "bt_game_ready" packet naming a game type; the parameterless constructor leaves
 * gameType null.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class BluetoothGameReady: OutPacketMessage {
		public static string name = "bt_game_ready";
		
		public BluetoothGameReady() {}
		
		public BluetoothGameReady(string gameType) {
			this.gameType = gameType;
		}
		
		public string gameType {
			get; set;
		}
	}
}
