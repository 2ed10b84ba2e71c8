/*
 * Reads a JSON node into an ImmuneResponseCmd, which stores nothing but the timeout and errorCode
 * from Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class ImmuneResponseCmd : Message
{
    public ImmuneResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        ImmuneResponseCmd msg = new ImmuneResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
