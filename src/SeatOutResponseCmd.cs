/*
 * Turns a JSON node into a SeatOutResponseCmd holding only the timeout and errorCode declared on
 * Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class SeatOutResponseCmd : Message
{
    public SeatOutResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        SeatOutResponseCmd msg = new SeatOutResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
