/*
 * Carries a single player id plus timeout and errorCode. Deserialize reads the three values from a
 * JSON node, and the int constructor sets only the id.
 */
using Newtonsoft.Json;
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerBuiltCmd : Message
    {
        public PlayerBuiltCmd(int playerId)
        {
            playerID = playerId;
        }

        public PlayerBuiltCmd()
        {

        }

        public int playerID
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerBuiltCmd pbc = new PlayerBuiltCmd();
            pbc.timeout = N["timeout"].AsInt;
            pbc.errorCode = N["errorCode"].AsInt;
            pbc.playerID = N["playerID"].AsInt;
            return pbc;
        }
    }
}
