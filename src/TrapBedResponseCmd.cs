/*
 * Deserialize builds a TrapBedResponseCmd from a JSON node, filling just its inherited timeout and
 * errorCode fields.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class TrapBedResponseCmd : Message
{
    public TrapBedResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        TrapBedResponseCmd msg = new TrapBedResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
