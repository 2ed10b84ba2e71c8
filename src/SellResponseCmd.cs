/*
 * Deserialize reads a SellResponseCmd from a JSON node, filling just its inherited timeout and
 * errorCode.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class SellResponseCmd : Message
{
    public SellResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        SellResponseCmd msg = new SellResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
