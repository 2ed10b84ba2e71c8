/*
 * Builds a BuildResponseCmd from a JSON node, copying only the timeout and errorCode values it
 * inherits from Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class BuildResponseCmd : Message
{
    public BuildResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        BuildResponseCmd msg = new BuildResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
