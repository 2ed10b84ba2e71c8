/*
 * Describes whose turn it is through a player id and three flags: enableRoll, inJail and
 * hasJailCard. The data is filled from JSON by Deserialize or copied by clone.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class CurrentPlayerCmd : Message
    {
        public int currentPlayerID { get; set; }
        public bool enableRoll { get; set; }
        public bool inJail { get; set; }
        public bool hasJailCard { get; set; }

        /// <summary>
        /// errorCode and timeout are not parameters, and clone assigns them right after calling
        /// this constructor.
        /// </summary>
        public CurrentPlayerCmd(int currentPlayerId, bool enableRoll, bool inJail, bool hasJailCard)
        {
            currentPlayerID = currentPlayerId;
            this.enableRoll = enableRoll;
            this.inJail = inJail;
            this.hasJailCard = hasJailCard;
        }

        public CurrentPlayerCmd()
        {
        }

        /// <summary>
        /// Makes a new instance holding all six values, including the inherited errorCode and
        /// timeout that the constructor doesn't take. Because every field is a value type, edits to
        /// the copy never affect this one.
        /// </summary>
        public CurrentPlayerCmd clone()
        {
            CurrentPlayerCmd clone = new CurrentPlayerCmd(currentPlayerID, enableRoll, inJail, hasJailCard);
            clone.errorCode = errorCode;
            clone.timeout = timeout;
            return clone;
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            CurrentPlayerCmd msg = new CurrentPlayerCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            msg.currentPlayerID = N["currentPlayerID"].AsInt;
            msg.enableRoll = N["enableRoll"].AsBool;
            msg.inJail = N["inJail"].AsBool;
            msg.hasJailCard = N["hasJailCard"].AsBool;
            return msg;
        }
    }
}
