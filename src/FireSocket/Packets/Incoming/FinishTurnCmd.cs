 /*
  * Holds a single canEnd flag, set by the one-argument constructor or read from "canEnd" by
  * Deserialize together with timeout and errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class FinishTurnCmd : Message
     {
         public bool canEnd { get; set; }
         
         public FinishTurnCmd()
         {
         }

         /// <summary>
         /// timeout and errorCode stay at their defaults here.
         /// </summary>
         public FinishTurnCmd(bool canEnd)
         {
            this.canEnd = canEnd;
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             FinishTurnCmd msg = new FinishTurnCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.canEnd  = N["canEnd"].AsBool;
             return msg;
         }
     }
     
     
 }
