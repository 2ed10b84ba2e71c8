/*
 * Describes one rent charge: the land, two player ids (winnerID and loserID), the rent amount and
 * the isOlympic and isLighting flags, plus timeout and errorCode. Deserialize reads every field
 * from a JSON node, while the constructor sets all of them except errorCode.
 */
using Newtonsoft.Json;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PayRentCmd : Message
    {
        /// <summary>
        /// timeout is optional with a default of 0, so it has to stay the last parameter. errorCode
        /// keeps its default.
        /// </summary>
        public PayRentCmd(int landId, int winnerId, int loserId, int rent, bool isOlympic, bool isLighting, int timeout = 0) {
            this.landID = landId;
            this.winnerID = winnerId;
            this.loserID = loserId;
            this.rent = rent;
            this.timeout = timeout;
            this.isOlympic = isOlympic;
            this.isLighting = isLighting;
        }
        public PayRentCmd()
        {

        }

        public int landID
        {
            get;set;
        }

        public int winnerID
        {
            get; set;
        }

        public int loserID
        {
            get; set;
        }

        public int rent
        {
            get; set;
        }

        public bool isOlympic
        {
            get; set;
        }

        public bool isLighting
        {
            get; set;
        }

        /// <summary>
        /// Reads the ids and rent with AsInt and the two flags with AsBool, each from a key spelled
        /// exactly like its property.
        /// </summary>
        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PayRentCmd prc = new PayRentCmd();
            prc.timeout = N["timeout"].AsInt;
            prc.errorCode = N["errorCode"].AsInt;
            prc.landID = N["landID"].AsInt;
            prc.winnerID = N["winnerID"].AsInt;
            prc.loserID = N["loserID"].AsInt;
            prc.rent = N["rent"].AsInt;
            prc.isOlympic = N["isOlympic"].AsBool;
            prc.isLighting = N["isLighting"].AsBool;

            return prc;
        }
    }
}
