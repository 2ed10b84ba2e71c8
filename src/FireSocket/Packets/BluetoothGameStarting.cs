/*
 * Message named "bt_game_starting" whose public gameType field defaults to "regular" unless the
 * constructor is given another value.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class BluetoothGameStarting : Message {
		public static string name = "bt_game_starting";
		
		public string gameType = "regular";
		
		public BluetoothGameStarting() {}
		
		public BluetoothGameStarting(string gameType){
			this.gameType = gameType;
		}
	}
}
