 /*
  * Reads a room id and an isStarting flag from a JSON node into a NewTableResponseCmd, along with
  * the inherited timeout and errorCode values.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class NewTableResponseCmd : Message
     {
         public int roomID { get; set; }
         public bool isStarting { get; set; }
         
         public NewTableResponseCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             NewTableResponseCmd msg = new NewTableResponseCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.isStarting  = N["isStarting"].AsBool;
			msg.roomID  = N["roomID"].AsInt;
             return msg;
         }
     }
     
     
 }
