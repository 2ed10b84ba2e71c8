/*
 * Carries a player id and a card id with the inherited timeout and errorCode. Deserialize reads
 * the card id as a string through Value and the player id through AsInt.
 */
using Newtonsoft.Json;
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerChestCardCmd : Message
    {
        public PlayerChestCardCmd(int playerId, string cardId)
        {
            playerID = playerId;
            cardID = cardId;
        }

        public PlayerChestCardCmd()
        {

        }

        public int playerID
        {
            get;set;
        }

        public string cardID
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerChestCardCmd pcc = new PlayerChestCardCmd();

            pcc.timeout = N["timeout"].AsInt;
            pcc.errorCode = N["errorCode"].AsInt;
            pcc.cardID = N["cardID"].Value;
            pcc.playerID = N["playerID"].AsInt;
            return pcc;
        }
    }
}
