/*
 * Carries a list of land ids as an int array. Deserialize reads timeout, errorCode and the lands
 * array from a JSON node.
 */
using Newtonsoft.Json;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OlympicSelectCmd : Message
    {

		public OlympicSelectCmd()
        {

        }

        public OlympicSelectCmd(int[] lands)
        {
            this.lands = lands;
        }

        public int[] lands
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            OlympicSelectCmd osc = new OlympicSelectCmd();
            osc.timeout = N["timeout"].AsInt;
            osc.errorCode = N["errorCode"].AsInt;

            // Copies each element with AsInt into a new array of the same length, so "lands": [4,
            // 12] yields { 4, 12 }.
            JSONArray lands = N["lands"].AsArray;
            int length = lands.Count;
            int[] landArr = new int[length];
            for(int i=0; i<length; i++)
            {
                landArr[i] = lands[i].AsInt;
            }
            osc.lands = landArr;
            return osc;
        }
    }
}
