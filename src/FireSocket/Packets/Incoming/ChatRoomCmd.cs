 /*
  * Holds a numeric sender id and a text message. Deserialize reads sender as an int and message as
  * a string, along with the inherited timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class ChatRoomCmd : Message
     {
         
         public int sender { get; set; }
         public string message { get; set; }
         
         public ChatRoomCmd()
         {
         }
         
         /// <summary>
         /// Neither timeout nor errorCode is set here, so both keep the defaults Message gives
         /// them.
         /// </summary>
         public ChatRoomCmd(int sender, string message)
         {
             this.sender = sender;
             this.message = message;
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             ChatRoomCmd msg = new ChatRoomCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.sender  = N["sender"].AsInt;
			msg.message  = N["message"].Value;
             return msg;
         }
     }
     
     
 }
