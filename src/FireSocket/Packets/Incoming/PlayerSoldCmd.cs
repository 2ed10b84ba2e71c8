/*
 * Carries a single player id plus timeout and errorCode. Deserialize reads all three from a JSON
 * node, and the int constructor sets only the id.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerSoldCmd : Message
    {
        public PlayerSoldCmd(int playerId)
        {
            playerID = playerId;
        }

        public PlayerSoldCmd()
        {

        }

        public int playerID
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerSoldCmd psc = new PlayerSoldCmd();
            psc.timeout = N["timeout"].AsInt;
            psc.errorCode = N["errorCode"].AsInt;
            psc.playerID = N["playerID"].AsInt;
            return psc;
        }
    }
}
