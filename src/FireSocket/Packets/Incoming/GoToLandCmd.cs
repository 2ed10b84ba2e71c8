/*
 * Carries a player id, a land id and an isJail flag. The constructor sets them directly, and
 * Deserialize reads them from a JSON node beside timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class GoToLandCmd : Message
    {
        public int playerID { get; set; }
        public int landID { get; set; }
        public bool isJail { get; set; }

        /// <summary>
        /// timeout is optional and defaults to 0, and errorCode is not assigned.
        /// </summary>
        public GoToLandCmd(int playerId, int landId, bool isJail, int timeout = 0)
        {
            playerID = playerId;
            landID = landId;
            this.isJail = isJail;
            this.timeout = timeout;
        }

        public GoToLandCmd()
        {
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            GoToLandCmd msg = new GoToLandCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            msg.landID = N["landID"].AsInt;
            msg.playerID = N["playerID"].AsInt;
            msg.isJail = N["isJail"].AsBool;
            return msg;
        }
    }
}
