/*
 * Tells the client which actions are open to it. It has four ability flags for selling, building,
 * mortgaging and unmortgaging, a travel flag, and five lists of land identifiers stored as
 * strings, one list per action. Deserialize reads the flags with AsBool and builds each list by
 * copying the Value of every element of the matching JSON array. One length variable is reused
 * across the five passes. The constructor stores the caller's arrays without copying them.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayOptionsCmd : Message
    {
        /// <summary>
        /// Sets every field except timeout and errorCode, which only Deserialize sets.
        /// </summary>
        public PlayOptionsCmd(bool canSell, bool canBuild, bool canMortage, bool canUnmortage, string[] buildOnLands, string[] sellOnLands, string[] mortageAvailableLands, string[] unmortageAvailableLands, bool canTravel, string[] travelAvailableLands)
		{
			this.canSell = canSell;
			this.canBuild = canBuild;
			this.canMortage = canMortage;
			this.canUnmortage = canUnmortage;
			this.buildOnLands = buildOnLands;
			this.sellOnLands = sellOnLands;
			this.mortageAvailableLands = mortageAvailableLands;
			this.unmortageAvailableLands = unmortageAvailableLands;
			this.canTravel = canTravel;
			this.travelAvailableLands = travelAvailableLands;
		}

        public PlayOptionsCmd()
        {

        }

        public bool canSell
        {
            get; set;
        }

        public bool canBuild
        {
            get; set;
        }

        public bool canMortage
        {
            get; set;
        }

        public bool canUnmortage
        {
            get; set;
        }

        /// <summary>
        /// Land identifiers here are strings, unlike the int landID fields of the other commands in
        /// this namespace.
        /// </summary>
        public string [] buildOnLands
        {
            get; set;
        }

        public string[] sellOnLands
        {
            get; set;
        }

        public string[] mortageAvailableLands
        {
            get; set;
        }

        public string[] unmortageAvailableLands
        {
            get; set;
        }

        public bool canTravel
        {
            get; set;
        }

        public string[] travelAvailableLands
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayOptionsCmd poc = new PlayOptionsCmd();
            poc.timeout = N["timeout"].AsInt;
            poc.errorCode = N["errorCode"].AsInt;
            poc.canSell = N["canSell"].AsBool;

            poc.canBuild = N["canBuild"].AsBool;
            poc.canMortage = N["canMortage"].AsBool;
            poc.canUnmortage = N["canUnmortage"].AsBool;
            // canTravel is read together with the other flags before any array is built, while its
            // list, travelAvailableLands, is the last one parsed.
            poc.canTravel = N["canTravel"].AsBool;
            // Holds the element count of whichever array is being copied. Each block overwrites it
            // before allocating, so no count carries over from the previous array.
            int len = 0;


            //Get the values for the buildOnLands
            JSONArray buildOnLands = N["buildOnLands"].AsArray;
            len = buildOnLands.Count;
            string[] buildLands = new string[len];
            for (int i = 0; i < len; i++)
            {
                // When the key holds [], the result is a zero-length array rather than null, so
                // callers can loop over it directly.
                buildLands[i] = buildOnLands[i].Value;
            }
            poc.buildOnLands = buildLands;


            //Get the values for the sellOnLands
            JSONArray sellOnLands = N["sellOnLands"].AsArray;
            // This block repeats the same count, allocate and copy pattern, and so do the
            // remaining ones. All five must be edited together if the element format changes.
            len = sellOnLands.Count;
            string[] sellLands = new string[len];

            for (int i = 0; i < len; i++)
            {
                sellLands[i] = sellOnLands[i].Value;
            }
            poc.sellOnLands = sellLands;

            //Get the values for the mortageAvailableLands
            JSONArray mortageAvailableLands = N["mortageAvailableLands"].AsArray;
            len = mortageAvailableLands.Count;
            string[] mortageLands = new string[len];

            for (int i = 0; i < len; i++)
            {
                mortageLands[i] = mortageAvailableLands[i].Value;
            }
            poc.mortageAvailableLands = mortageLands;

            //Get the values for the unmortageAvailableLands
            JSONArray unmortageAvailableLands = N["unmortageAvailableLands"].AsArray;
            len = unmortageAvailableLands.Count;
            string[] unmortageLands = new string[len];

            for (int i = 0; i < len; i++)
            {
                unmortageLands[i] = unmortageAvailableLands[i].Value;
            }
            poc.unmortageAvailableLands = unmortageLands;

            //Get the values for the travelAvailableLands
            JSONArray travelAvailableLands = N["travelAvailableLands"].AsArray;
            len = travelAvailableLands.Count;
            string[] travelLands = new string[len];

            for (int i = 0; i < len; i++)
            {
                travelLands[i] = travelAvailableLands[i].Value;
            }
            poc.travelAvailableLands = travelLands;
            return poc;
        }
    }
}
