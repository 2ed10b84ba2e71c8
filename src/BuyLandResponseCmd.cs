/*
 * Turns a JSON node into a BuyLandResponseCmd, which holds no data of its own beyond the inherited
 * timeout and errorCode.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class BuyLandResponseCmd : Message
{
    public BuyLandResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        BuyLandResponseCmd msg = new BuyLandResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
