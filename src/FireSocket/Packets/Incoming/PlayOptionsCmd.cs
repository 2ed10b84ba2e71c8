using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// What the current player may do now. Each can* flag goes with a list of land IDs stored as
    /// strings.
    /// </summary>
    public class PlayOptionsCmd : Message
    {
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

        /// <summary>
        /// Each land list becomes its own array, which may be empty, never null. The shared len is
        /// reset before each list.
        /// </summary>
        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayOptionsCmd poc = new PlayOptionsCmd();
            poc.timeout = N["timeout"].AsInt;
            poc.errorCode = N["errorCode"].AsInt;
            poc.canSell = N["canSell"].AsBool;

            poc.canBuild = N["canBuild"].AsBool;
            poc.canMortage = N["canMortage"].AsBool;
            poc.canUnmortage = N["canUnmortage"].AsBool;
            poc.canTravel = N["canTravel"].AsBool;
            int len = 0;


            //Get the values for the buildOnLands
            JSONArray buildOnLands = N["buildOnLands"].AsArray;
            len = buildOnLands.Count;
            string[] bl = new string[len];
            for (int i = 0; i < len; i++)
            {
                bl[i] = buildOnLands[i].Value;
            }
            poc.buildOnLands = bl;


            //Get the values for the sellOnLands
            JSONArray sellOnLands = N["sellOnLands"].AsArray;
            len = sellOnLands.Count;
            string[] sl = new string[len];

            for (int i = 0; i < len; i++)
            {
                sl[i] = sellOnLands[i].Value;
            }
            poc.sellOnLands = sl;

            //Get the values for the mortageAvailableLands
            JSONArray mortageAvailableLands = N["mortageAvailableLands"].AsArray;
            len = mortageAvailableLands.Count;
            string[] mores = new string[len];

            for (int i = 0; i < len; i++)
            {
                mores[i] = mortageAvailableLands[i].Value;
            }
            poc.mortageAvailableLands = mores;

            //Get the values for the unmortageAvailableLands
            JSONArray unmortageAvailableLands = N["unmortageAvailableLands"].AsArray;
            len = unmortageAvailableLands.Count;
            string[] unmoreses = new string[len];

            for (int i = 0; i < len; i++)
            {
                unmoreses[i] = unmortageAvailableLands[i].Value;
            }
            poc.unmortageAvailableLands = unmoreses;

            //Get the values for the travelAvailableLands
            JSONArray travelAvailableLands = N["travelAvailableLands"].AsArray;
            len = travelAvailableLands.Count;
            string[] tral = new string[len];

            for (int i = 0; i < len; i++)
            {
                tral[i] = travelAvailableLands[i].Value;
            }
            poc.travelAvailableLands = tral;
            return poc;
        }
    }
}
