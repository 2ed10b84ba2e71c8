/*
 * Carries one land id and a timeout. Deserialize reads landID, timeout and errorCode from a JSON
 * node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming {
    public class OlympicsCmd : Message {
        public OlympicsCmd()
        {
        }

        /// <summary>
        /// timeout defaults to 0 when omitted, and errorCode is not set here.
        /// </summary>
        public OlympicsCmd(int landID, int timeout = 0)
        {
            this.landID = landID;
            this.timeout = timeout;
        }

        public int landID
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            OlympicsCmd olc = new OlympicsCmd();

            olc.timeout = N["timeout"].AsInt;
            olc.errorCode = N["errorCode"].AsInt;
            olc.landID = N["landID"].AsInt;
            return olc;
        }
    }
}
