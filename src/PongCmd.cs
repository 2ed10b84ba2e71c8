/*
 * Builds a PongCmd from a JSON node, reading only the inherited timeout and errorCode.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class PongCmd : Message
{
    public PongCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        PongCmd msg = new PongCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
