/*
 * Carries a time value and two flags, hasImmunity and somebodyInJail, plus timeout and errorCode.
 * Deserialize reads all five from a JSON node.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class RestorePlayerCmd : Message
    {
        /// <summary>
        /// time is taken as an int here and widened to the double property. Deserialize reads it
        /// with AsDouble, so a fractional value such as 12.5 can only come from JSON.
        /// </summary>
        public RestorePlayerCmd(int time, bool hasImmunity, bool somebodyInJail)
        {
            this.time = time;
            this.hasImmunity = hasImmunity;
            this.somebodyInJail = somebodyInJail;
        }

        public RestorePlayerCmd()
        {

        }

        public double time
        {
            get; set;
        }

        public bool hasImmunity
        {
            get; set;
        }

        public bool somebodyInJail
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            RestorePlayerCmd rpC = new RestorePlayerCmd();
            rpC.timeout = N["timeout"].AsInt;
            rpC.errorCode = N["errorCode"].AsInt;
            rpC.time = N["time"].AsDouble;
            rpC.hasImmunity = N["hasImmunity"].AsBool;
            rpC.somebodyInJail = N["somebodyInJail"].AsBool;

            return rpC;
        }
    }
}
