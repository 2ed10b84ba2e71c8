/*
 * Holds a sender id, a cost and a sound id string. These are set by the constructor or read from
 * JSON by Deserialize with the inherited timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class JokeCmd : Message
    {
        public int sender { get; set; }
        public int cost { get; set; }
        public string soundID { get; set; }

        /// <summary>
        /// playerId is stored in sender, and the parameter order (id, soundID, cost) differs from
        /// the order of the properties.
        /// </summary>
        public JokeCmd(int playerId, string soundID, int cost)
        {
            sender = playerId;
            this.soundID = soundID;
            this.cost = cost;
        }

        public JokeCmd()
        {
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            JokeCmd msg = new JokeCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            msg.sender = N["sender"].AsInt;
            msg.cost = N["cost"].AsInt;
            msg.soundID = N["soundID"].Value;
            return msg;
        }
    }
}
