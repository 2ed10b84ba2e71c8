/*
 * Creates a RollDicesResponseCmd from a JSON node, with nothing read beyond the timeout and
 * errorCode it inherits.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class RollDicesResponseCmd : Message
{
    public RollDicesResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        RollDicesResponseCmd msg = new RollDicesResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
