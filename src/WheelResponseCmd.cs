/*
 * Reads a JSON node into a WheelResponseCmd, which stores nothing beyond the inherited timeout and
 * errorCode.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class WheelResponseCmd : Message
{
    public WheelResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        WheelResponseCmd msg = new WheelResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
