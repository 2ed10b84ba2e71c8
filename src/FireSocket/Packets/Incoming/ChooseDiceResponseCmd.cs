/*
 * Reads a JSON node into a ChooseDiceResponseCmd, which carries nothing beyond the inherited
 * timeout and errorCode values.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class ChooseDiceResponseCmd : Message
    {
        public ChooseDiceResponseCmd()
        {
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            ChooseDiceResponseCmd msg = new ChooseDiceResponseCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            return msg;
        }
    }
}
