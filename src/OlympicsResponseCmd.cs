/*
 * Deserialize fills an OlympicsResponseCmd from a JSON node with only its inherited timeout and
 * errorCode values.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class OlympicsResponseCmd : Message
{
    public OlympicsResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        OlympicsResponseCmd msg = new OlympicsResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
