/*
 * Outgoing "immune_request" command carrying no fields besides its static name.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class ImmuneRequestCmd:OutPacketMessage
	{
		public static string name="immune_request";
		
		public ImmuneRequestCmd(){}
	}
}
