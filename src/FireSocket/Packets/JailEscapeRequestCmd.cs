/*
 * Outgoing "escape_jail" command carrying a single type string chosen by the caller.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class JailEscapeRequestCmd:OutPacketMessage
	{
		public static string name="escape_jail";
		
		public JailEscapeRequestCmd(){}
		
		public JailEscapeRequestCmd(string type){
			this.type = type;
		}
		
		public string type
		{
			get; set;
		}
	}
}
