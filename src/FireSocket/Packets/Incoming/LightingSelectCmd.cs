/*
 * Holds an array of land ids. It is filled by the constructor or by Deserialize, which copies the
 * JSON "lands" array element by element into a new int array.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class LightingSelectCmd : Message
    {
        public int[] lands
        {
            get;
            set;
        }

        public LightingSelectCmd()
        {
        }

        /// <summary>
        /// The caller's array is kept by reference, not copied.
        /// </summary>
        public LightingSelectCmd(int[] lands)
        {
            this.lands = lands;
        }

        public static Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            LightingSelectCmd msg = new LightingSelectCmd();
            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            SimpleLongJSON.JSONArray landsJSON = N["lands"].AsArray;
            int cnt = landsJSON.Count;
            // The array is sized to the JSON count, so an empty "lands" list yields a zero-length
            // array rather than null.
            int[] arr = new int[cnt];
            for (int i = 0; i < cnt; i++)
            {
                arr[i] = landsJSON[i].AsInt;
            }

            msg.lands = arr;
            return msg;
        }
    }
}
