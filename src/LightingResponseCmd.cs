/*
 * Builds a LightingResponseCmd from a JSON node, copying just the inherited timeout and errorCode
 * values into it.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class LightingResponseCmd : Message
{
    public LightingResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        LightingResponseCmd msg = new LightingResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
