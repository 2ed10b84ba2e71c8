/*
 * Reads a JSON node into a ShootResponseCmd, which carries nothing but the inherited timeout and
 * errorCode.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class ShootResponseCmd : Message
{
    public ShootResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        ShootResponseCmd msg = new ShootResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
