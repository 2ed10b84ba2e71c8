/*
 * Builds a ShootPleaseCmd from a JSON node, copying only the timeout and errorCode inherited from
 * Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class ShootPleaseCmd : Message
{
    public ShootPleaseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        ShootPleaseCmd msg = new ShootPleaseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
