 /*
  * Reads a JSON node into a SearchingCmd, which carries no fields of its own beyond timeout and
  * errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class SearchingCmd : Message
     {
         
         public SearchingCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             SearchingCmd msg = new SearchingCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			
             return msg;
         }
     }
     
     
 }
