/*
 * Outgoing command carrying the index of the chosen die; it declares no static name.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class ChooseDiceRequestCmd:OutPacketMessage
	{
		public ChooseDiceRequestCmd(){}
		
		public ChooseDiceRequestCmd(int diceIndex){
			this.diceIndex = diceIndex;
		}
		
		public int diceIndex
		{
			get; set;
		}
	}
}
