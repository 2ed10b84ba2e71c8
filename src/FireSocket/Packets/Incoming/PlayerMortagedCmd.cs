/*
 * Carries a player id, a land id and a mortaging flag, plus timeout and errorCode. Deserialize
 * reads all five from a JSON node.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerMortagedCmd : Message
    {
        /// <summary>
        /// Sets the player, land and flag only, so timeout and errorCode stay at their defaults.
        /// </summary>
        public PlayerMortagedCmd(int playerId, int landId, bool mortaging)
        {
            playerID = playerId;
            landID = landId;
            this.mortaging = mortaging;
        }

        public PlayerMortagedCmd()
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

        public bool mortaging
        {
            get; set;
        }

        /// <summary>
        /// The flag is read with AsBool and both ids with AsInt, each from a key named like its
        /// property.
        /// </summary>
        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerMortagedCmd pmc = new PlayerMortagedCmd();
            pmc.timeout = N["timeout"].AsInt;
            pmc.errorCode = N["errorCode"].AsInt;
            pmc.playerID = N["playerID"].AsInt;
            pmc.landID = N["landID"].AsInt;
            pmc.mortaging = N["mortaging"].AsBool;
            return pmc;
        }
    }
}
