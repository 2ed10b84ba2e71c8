 /*
  * Holds one player id. It can be passed to the constructor or read from a JSON node's "playerID"
  * key together with timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class ImmunityCmd : Message
     {
         public int playerID { get; set; }

         public ImmunityCmd()
         {
         }

         /// <summary>
         /// timeout defaults to 0, and errorCode is left unset.
         /// </summary>
         public ImmunityCmd(int playerID, int timeout = 0)
         {
             this.playerID = playerID;
             this.timeout = timeout;
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             ImmunityCmd msg = new ImmunityCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.playerID  = N["playerID"].AsInt;
             return msg;
         }
     }
     
     
 }
