/*
 * Deserialize turns a JSON node into a HitResponseCmd holding only the inherited timeout and
 * errorCode.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class HitResponseCmd : Message
{
    public HitResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        HitResponseCmd msg = new HitResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
