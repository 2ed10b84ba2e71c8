 /*
  * Holds a single land id. It is set either through the constructor or by Deserialize, which reads
  * "landID", "timeout" and "errorCode" from a JSON node.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class BidLandResponseCmd : Message
     {
         public int landID { get; set; }
         
         /// <summary>
         /// timeout is 0 when omitted, and errorCode is not touched by this constructor.
         /// </summary>
         public BidLandResponseCmd(int landID, int timeout = 0)
         {
             this.landID = landID;
             this.timeout = timeout;
         }
         
         public BidLandResponseCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             BidLandResponseCmd msg = new BidLandResponseCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.landID  = N["landID"].AsInt;
             return msg;
         }
     }
     
     
 }
