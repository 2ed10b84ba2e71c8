 /*
  * Holds a room id, a game type string, a tournament flag and a tourStartsIn integer. Deserialize
  * is the only setter shown, reading each from its same-named JSON key along with timeout and
  * errorCode.
  */
 using UnityEngine;

 namespace FireSocket.Packets.Incoming
 {
     public class GameStartingCmd : Message
     {
         public int roomID { get; set; }
         public string gameType { get; set; }
         public bool isTournament { get; set; }
         public int tourStartsIn { get; set; }
         
         public GameStartingCmd()
         {
         }

         public static Message Deserialize(SimpleLongJSON.JSONNode N)
         {
             GameStartingCmd msg = new GameStartingCmd();
             msg.timeout  = N["timeout"].AsInt;
			msg.errorCode  = N["errorCode"].AsInt;
			msg.roomID  = N["roomID"].AsInt;
			msg.gameType  = N["gameType"].Value;
			msg.isTournament  = N["isTournament"].AsBool;
			msg.tourStartsIn  = N["tourStartsIn"].AsInt;
             return msg;
         }
     }
     
     
 }
