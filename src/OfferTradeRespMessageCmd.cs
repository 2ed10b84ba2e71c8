/*
 * Turns a JSON node into an OfferTradeRespMessageCmd that carries only the timeout and errorCode
 * declared by Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class OfferTradeRespMessageCmd : Message
{
    public OfferTradeRespMessageCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        OfferTradeRespMessageCmd msg = new OfferTradeRespMessageCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
