/*
 * Creates a GiveLandResponseCmd from a JSON node, filling only the timeout and errorCode it
 * inherits from Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class GiveLandResponseCmd : Message
{
    public GiveLandResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        GiveLandResponseCmd msg = new GiveLandResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
