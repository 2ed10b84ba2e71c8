/*
 * Carries a player id, a land id and a price, plus timeout and errorCode. Deserialize reads all
 * five values from a JSON node, and the constructor sets the first three.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerOwnedLandCmd : Message
    {
        public PlayerOwnedLandCmd(int playerId, int landId, int price)
        {
            playerID = playerId;
            landID = landId;
            this.price = price;
        }

        public PlayerOwnedLandCmd()
        {

        }

        public int playerID
        {
            get; set;
        }

        public int landID
        {
            get; set;
        }

        public int price
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerOwnedLandCmd polc = new PlayerOwnedLandCmd();
            polc.timeout = N["timeout"].AsInt;
            polc.errorCode = N["errorCode"].AsInt;
            // Keys are read in landID-then-playerID order, unlike the constructor's order. That
            // makes no difference, because each value is looked up by its own key name.
            polc.landID = N["landID"].AsInt;
            polc.playerID = N["playerID"].AsInt;
            polc.price = N["price"].AsInt;
            return polc;
        }
    }
}
