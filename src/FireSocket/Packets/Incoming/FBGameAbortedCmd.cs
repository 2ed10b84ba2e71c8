 /*
  * Carries the id and nickname of an abandoner. Deserialize reads both as strings through Value,
  * so abandonerID stays text rather than a number, beside the inherited timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class FBGameAbortedCmd : Message
     {
         public string abandonerID { get; set; }
         public string abandonerNickname { get; set; }
         
         public FBGameAbortedCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             FBGameAbortedCmd msg = new FBGameAbortedCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.abandonerID  = N["abandonerID"].Value;
			msg.abandonerNickname  = N["abandonerNickname"].Value;
             return msg;
         }
     }
     
     
 }
