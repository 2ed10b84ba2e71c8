/*
 * Carries the server's answer to a mortgage request as one mortaging flag, alongside the inherited
 * timeout and errorCode. Deserialize fills all three from a JSON node.
 */
using Newtonsoft.Json;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class MortageResponseCmd : Message
    {
        public MortageResponseCmd()
        {

        }

        public MortageResponseCmd(bool mortaging)
        {
            this.mortaging = mortaging;
        }

        public bool mortaging
        {
            get; set;
        }

        /// <summary>
        /// This is a static method that hides the base one, so the type named at the call site
        /// decides which parser runs.
        /// </summary>
        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            MortageResponseCmd mrc = new MortageResponseCmd();
            mrc.timeout = N["timeout"].AsInt;
            mrc.errorCode = N["errorCode"].AsInt;
            mrc.mortaging = N["mortaging"].AsBool;
            return mrc;
        }
    }
}
