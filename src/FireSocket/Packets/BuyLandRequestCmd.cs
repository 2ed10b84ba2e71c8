/*
 * Outgoing "buy_land" command with no payload beyond its static name.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class BuyLandRequestCmd : OutPacketMessage
	{
		public static string name = "buy_land";
		
		public BuyLandRequestCmd(){}
		
	}
}
