 /*
  * Holds a player id, a land id and a number of places. They are set either by the constructor or
  * by Deserialize, which reads "landID", "playerID" and "numPlaces" plus the inherited timeout and
  * errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class GoBackCmd : Message
     {
         public int playerID { get; set; }
         public int landID { get; set; }
         public int numPlaces { get; set; }
         
         /// <summary>
         /// timeout defaults to 0, and errorCode keeps its default value.
         /// </summary>
         public GoBackCmd(int playerId, int landId, int numPlaces, int timeout = 0)
         {
            playerID = playerId;
            landID = landId;
            this.numPlaces = numPlaces;
            this.timeout = timeout;
         }

         public GoBackCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             GoBackCmd msg = new GoBackCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.landID  = N["landID"].AsInt;
			msg.playerID  = N["playerID"].AsInt;
			msg.numPlaces  = N["numPlaces"].AsInt;
             return msg;
         }
     }
     
     
 }
