/*
 * Holds a uniqueID, a currentPart position out of totalParts, and a chunk string. These are filled
 * by the four-argument constructor or read from a JSON node by Deserialize.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class ChunkCmd : Message
    {
        public int uniqueID { get; set; }
        public int totalParts { get; set; }
        public int currentPart { get; set; }
        public string chunk { get; set; }

        public ChunkCmd(int uniqueID, int totalParts, int currentPart, string chunk)
        {
            this.uniqueID = uniqueID;
            this.totalParts = totalParts;
            this.currentPart = currentPart;
            this.chunk = chunk;
        }

        public ChunkCmd()
        {
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            ChunkCmd msg = new ChunkCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            msg.uniqueID = N["uniqueID"].AsInt;
            msg.totalParts = N["totalParts"].AsInt;
            msg.currentPart = N["currentPart"].AsInt;
            msg.chunk = N["chunk"].Value;
            return msg;
        }

        /// <summary>
        /// id is static, so a single value starting at 1 is shared by all ChunkCmd instances.
        /// Nothing in this class reads or changes it.
        /// </summary>
        public static int id = 1;
    }
}
