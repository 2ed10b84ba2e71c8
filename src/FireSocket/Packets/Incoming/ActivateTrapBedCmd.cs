/*
 * Carries a player id and an isTrap flag. The three-argument constructor sets them in code, while
 * Deserialize reads them from a JSON node along with the inherited timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class ActivateTrapBedCmd : Message
    {
        public int playerID { get; set; }
        public bool isTrap { get; set; }

        public ActivateTrapBedCmd()
        {
        }

        /// <summary>
        /// errorCode is left at its default here, and only Deserialize assigns it.
        /// </summary>
        public ActivateTrapBedCmd(bool isTrap, int playerID, int timeout)
        {
            this.isTrap = isTrap;
            this.timeout = timeout;
            this.playerID = playerID;
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            ActivateTrapBedCmd msg = new ActivateTrapBedCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            msg.isTrap = N["isTrap"].AsBool;
            msg.timeout = N["timeout"].AsInt;
            msg.playerID = N["playerID"].AsInt;
            return msg;
        }
    }
}
