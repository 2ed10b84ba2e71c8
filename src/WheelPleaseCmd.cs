/*
 * Creates a WheelPleaseCmd from a JSON node, reading only the timeout and errorCode it inherits
 * from Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class WheelPleaseCmd : Message
{
    public WheelPleaseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        WheelPleaseCmd msg = new WheelPleaseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
