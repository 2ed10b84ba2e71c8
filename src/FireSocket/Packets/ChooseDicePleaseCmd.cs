/*
 * Incoming "choose_dice_please" message; its Deserialize fills only the shared timeout and
 * errorCode fields from the JSON node.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class ChooseDicePleaseCmd: Message
	{
		public static string name="choose_dice_please";
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			ChooseDicePleaseCmd packet = new ChooseDicePleaseCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			return packet;
		}
		
		
	}
}
