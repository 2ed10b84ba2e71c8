/*
 * Carries the id of one player plus timeout and errorCode. Deserialize reads all three from a JSON
 * node, and the int constructor sets only the player id.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerBankrupcyCmd : Message
    {
        public PlayerBankrupcyCmd()
        {

        }

        public PlayerBankrupcyCmd(int playerId)
        {
            playerID = playerId;
        }

        public int playerID
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerBankrupcyCmd pbc = new PlayerBankrupcyCmd();

            pbc.timeout = N["timeout"].AsInt;
            pbc.errorCode = N["errorCode"].AsInt;
            pbc.playerID = N["playerID"].AsInt;
            return pbc;
        }
    }
}
