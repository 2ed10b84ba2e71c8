/*
 * Outgoing query listing the friend IDs whose online state is wanted; each numeric ID is wrapped
 * in an OnlineFriendRequest, and its online and client fields are left unset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FireSocket.Packets
{
	public class OnlineFriendRequest{
		
		public OnlineFriendRequest(string id){
			this.id = id;
		}
		
		public int online
		{
			get; set;
		}
		
		public string client
		{
			get; set;
		}
		
		public string id
		{
			get; set;
		}
	}
	
	public class GetOnlineFacebookFriends : OutPacketMessage
	{
		public GetOnlineFacebookFriends(){}
		
		public GetOnlineFacebookFriends(long[] idsSource){
			this.ids = new List<OnlineFriendRequest>();
			foreach(long id in idsSource){
				// id+"" turns the long into its decimal string, so 42 becomes "42".
				this.ids.Add(new OnlineFriendRequest(id+""));
			}
		}
		
		public List<OnlineFriendRequest> ids
		{
			get; set;
		}
	}
}
