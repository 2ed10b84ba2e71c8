 /*
  * Carries one land id, which is given to the constructor or read from "landID" by Deserialize
  * along with timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class LightingCmd : Message
     {
         public int landID { get; set; }
         
         public LightingCmd()
         {
         }
         
         /// <summary>
         /// timeout defaults to 0, and errorCode keeps its default.
         /// </summary>
         public LightingCmd(int landID, int timeout = 0)
         {
             this.landID = landID;
             this.timeout = timeout;
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             LightingCmd msg = new LightingCmd();
             msg.timeout  = N["timeout"].AsInt;
			 msg.errorCode  = N["errorCode"].AsInt;
			 msg.landID  = N["landID"].AsInt;
             return msg;
         }
     }
     
     
 }
