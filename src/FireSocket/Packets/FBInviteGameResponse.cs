/*
 * Outgoing reply to a game invitation: whether it is accepted, and the creator's ID as a string.
 */
using UnityEngine;

namespace FireSocket.Packets
{
	public class FBInviteGameResponse : OutPacketMessage
	{
		public FBInviteGameResponse(){
			
		}
		
		public FBInviteGameResponse(bool accept, string creatorID){
			this.accept = accept;
			this.creatorID = creatorID;
		}
		
		public bool accept
		{
			get;set;
		}
		
		public string creatorID
		{
			get;set;
		}
	}
}
