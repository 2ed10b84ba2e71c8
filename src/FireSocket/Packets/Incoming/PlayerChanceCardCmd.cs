/*
 * Carries a player id and a card id plus timeout and errorCode. The card id is kept as a string
 * read with Value, while the player id is read with AsInt.
 */
using Newtonsoft.Json;
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerChanceCardCmd : Message
    {
        public PlayerChanceCardCmd(int playerId, string cardId)
        {
            playerID = playerId;
            cardID = cardId;
        }

        public PlayerChanceCardCmd()
        {

        }

        public int playerID
        {
            get; set;
        }

        public string cardID
        {
            get;set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerChanceCardCmd pcc = new PlayerChanceCardCmd();

            pcc.timeout = N["timeout"].AsInt;
            pcc.errorCode = N["errorCode"].AsInt;
            // cardID is taken as the node's text, so its exact form is whatever the JSON supplies.
            pcc.cardID = N["cardID"].Value;
            pcc.playerID = N["playerID"].AsInt;
            return pcc;
        }
    }
}
