 /*
  * Holds a creator's id and nickname, both read as strings by Deserialize. creatorID is kept as
  * text, not parsed to a number, alongside the usual timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class FBGameResponseCmd : Message
     {
         public string creatorID { get; set; }
         public string creatorNickname { get; set; }
         
         public FBGameResponseCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             FBGameResponseCmd msg = new FBGameResponseCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.creatorNickname  = N["creatorNickname"].Value;
			msg.creatorID  = N["creatorID"].Value;
             return msg;
         }
     }
     
     
 }
