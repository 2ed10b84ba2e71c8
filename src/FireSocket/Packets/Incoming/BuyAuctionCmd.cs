 /*
  * Carries one land id, which is given to the constructor or read by Deserialize from the "landID"
  * key beside timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class BuyAuctionCmd : Message
     {
         public int landID { get; set; }
         
         public BuyAuctionCmd()
         {
         }
         
         /// <summary>
         /// The timeout argument is optional and defaults to 0, while errorCode keeps its default.
         /// </summary>
         public BuyAuctionCmd(int landId, int timeout = 0)
         {
             landID = landId;
             this.timeout = timeout;
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             BuyAuctionCmd msg = new BuyAuctionCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.landID  = N["landID"].AsInt;
             return msg;
         }
     }
     
     
 }
