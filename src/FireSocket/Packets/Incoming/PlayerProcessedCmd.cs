 /*
  * Deserialize fills a PlayerProcessedCmd with one willStart flag from the JSON node, in addition
  * to the inherited timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class PlayerProcessedCmd : Message
     {
         public bool willStart { get; set; }
         
         public PlayerProcessedCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             PlayerProcessedCmd msg = new PlayerProcessedCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.willStart  = N["willStart"].AsBool;
             return msg;
         }
     }
     
     
 }
