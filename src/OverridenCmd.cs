/*
 * Reads a JSON node into an OverridenCmd, which holds only the timeout and errorCode from Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class OverridenCmd : Message
{
    public OverridenCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        OverridenCmd msg = new OverridenCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
