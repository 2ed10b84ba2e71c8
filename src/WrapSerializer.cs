/*
 * Routes JSON conversion through Json.NET: Serialize writes a value by its runtime type,
 * DeserializeCommand turns a SimpleLongJSON node into a command object, and DeserializeObject
 * reads a string into a given type.
 */
using FireSocket.Packets;
using FullSerializer;
using Newtonsoft.Json;
using SimpleLongJSON;
using System;

public class WrapSerializer
{
    static readonly fsSerializer _serializer = new fsSerializer();

    public WrapSerializer()
    {
    }

    public static string Serialize(Type type, object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    public static object DeserializeCommand(string cmdName, bool isGameCmd, Type type, JSONNode node)
    {
        var nodeString = node.ToString();

        // An empty node gives a bare Message, and update_properties goes to
        // Commands.DeserializeCustom instead.
        if (nodeString == string.Empty || nodeString == null)
            return new Message();

        if (cmdName == "update_properties")
            return Commands.DeserializeCustom(cmdName, node);

        return JsonConvert.DeserializeObject(nodeString, type);
    }

    public static object DeserializeObject(string jsonString, Type type, bool isCloning = false)
    {
        if (isCloning)
        {
            var setting = new JsonSerializerSettings();
            // Replace builds fresh collections instead of adding to ones the constructor filled,
            // so clones do not hold default items plus copied ones.
            setting.ObjectCreationHandling = ObjectCreationHandling.Replace;

            return JsonConvert.DeserializeObject(jsonString, type, setting);
        }
        return JsonConvert.DeserializeObject(jsonString, type);
    }
}
