/*
 * Turns a JSON node into a StrategyPlayResponseCmd that holds only the timeout and errorCode
 * values declared by Message.
 */
using UnityEngine;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

public class StrategyPlayResponseCmd : Message
{
    public StrategyPlayResponseCmd()
    {
    }

    public static Message Deserialize(SimpleLongJSON.JSONNode N)
    {
        StrategyPlayResponseCmd msg = new StrategyPlayResponseCmd();
        msg.timeout = N["timeout"].AsInt;
        msg.errorCode = N["errorCode"].AsInt;
        return msg;
    }
}
