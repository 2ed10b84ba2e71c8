 /*
  * Holds one log string that Deserialize reads from the "log" key, alongside the timeout and
  * errorCode inherited from Message.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class RoomLogMessage : Message
     {
         public string log { get; set; }
         
         public RoomLogMessage()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             RoomLogMessage msg = new RoomLogMessage();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.log  = N["log"].Value;
             return msg;
         }
     }
     
     
 }
