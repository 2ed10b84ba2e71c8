 /*
  * Deserialize reads a room id and a "joined" value into a JoinTableResponseCmd. joined is kept as
  * a string via Value, not converted to a bool.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class JoinTableResponseCmd : Message
     {
         public string joined { get; set; }
         public int roomID { get; set; }
         
         public JoinTableResponseCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             JoinTableResponseCmd msg = new JoinTableResponseCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.joined  = N["joined"].Value;
			msg.roomID  = N["roomID"].AsInt;
             return msg;
         }
     }
     
     
 }
