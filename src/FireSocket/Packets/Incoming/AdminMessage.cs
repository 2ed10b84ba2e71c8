 /*
  * Deserialize fills an AdminMessage from a JSON node: the text comes from the "message" key, plus
  * the inherited timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class AdminMessage : Message
     {
         public string message { get; set; }
         
         public AdminMessage()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             AdminMessage msg = new AdminMessage();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.message  = N["message"].Value;
             return msg;
         }
     }
     
     
 }
