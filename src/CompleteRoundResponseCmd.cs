/*
 * Deserialize reads a JSON node into a CompleteRoundResponseCmd, filling just the timeout and
 * errorCode that the Message base class declares.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class CompleteRoundResponseCmd : Message
{
    public CompleteRoundResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        CompleteRoundResponseCmd msg = new CompleteRoundResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
