 /*
  * Reads the JSON "friends" array into FriendObjectCmd entries, each with a long id, an int online
  * value and a client string, and stores them on an FBOnlineFriendsCmd.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     /// <summary>
     /// This is a plain holder, not a Message, and it exists only as an element of the friends
     /// array.
     /// </summary>
     public class FriendObjectCmd
     {
         public long id { get; set; }
         public int online { get; set; }
         public string client { get; set; }
         
         public FriendObjectCmd(long id , int online, string client)
         {
             this.id = id;
             this.online = online;
             this.client = client;
             
         
        }

         public FriendObjectCmd()
         {
         }
     }
     
     public class FBOnlineFriendsCmd : Message
     {
         public FriendObjectCmd[] friends { get; set; }
         
         public FBOnlineFriendsCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             FBOnlineFriendsCmd msg = new FBOnlineFriendsCmd();
             msg.timeout  = N["timeout"].AsInt;
			 msg.errorCode  = N["errorCode"].AsInt;
			
			SimpleLongJSON.JSONArray friendsJSON = N["friends"].AsArray;
			
			// The result is sized to the JSON count, so an empty "friends" array yields a
			// zero-length, non-null friends array.
			int cnt = friendsJSON.Count;
			FriendObjectCmd[] arr = new FriendObjectCmd[cnt];
			for(int i=0; i < cnt; i++)
			{
				// id is read with AsLong rather than AsInt, so values wider than 32 bits keep
				// their full range.
				arr[i] = new FriendObjectCmd(friendsJSON[i]["id"].AsLong, friendsJSON[i]["online"].AsInt, friendsJSON[i]["client"].Value);
			}
			
			msg.friends = arr;
             return msg;
         }
     }
     
     
 }
