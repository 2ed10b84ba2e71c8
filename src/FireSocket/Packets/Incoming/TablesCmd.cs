/*
 * Parses a list of game tables and a separate watch reply. Table holds one table's settings and
 * state, and TablesCmd.Deserialize creates one Table per element of the "tables" JSON array. Each
 * Table field, including a nested participantUsernames array, comes from the key of the same name.
 * WatchResponseCmd carries an id and a gameType string read the same way. Both message types also
 * read the inherited timeout and errorCode.
 */
using Newtonsoft.Json;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Has no constructor or parsing of its own, and is populated field by field in
    /// TablesCmd.Deserialize.
    /// </summary>
    public class Table
    {
        public int numPlayers
        {
            get;set;
        }
        public int maxPlayers
        {
            get; set;
        }
        public string creatorUsername
        {
            get;set;
        }
        public int credits
        {
            get; set;
        }
        /// <summary>
        /// Read with AsLong, the only 64-bit field in the table, so it can hold values beyond the
        /// int range.
        /// </summary>
        public long dateCreated
        {
            get; set;
        }
        public bool gameStarted
        {
            get; set;
        }
        public bool hasPassword
        {
            get; set;
        }
        public int id
        {
            get; set;
        }
        public bool isFastGame
        {
            get; set;
        }
        public bool isTournament
        {
            get;set;
        }
        public bool joined
        {
            get; set;
        }
        public string[] participantUsernames
        {
            get; set;
        }
        public bool preboughtLands
        {
            get; set;
        }
        public bool speedDice
        {
            get; set;
        }
        public bool profitFreeParking
        {
            get; set;
        }
        public bool rentInJail
        {
            get; set;
        }
        public bool auctionMode
        {
            get; set;
        }
        public bool strategyCards
        {
            get; set;
        }
        public int capitalWin
        {
            get; set;
        }
        public int rentalWin
        {
            get; set;
        }
        public string roomGameTypeID
        {
            get; set;
        }
        public string roomStatus
        {
            get; set;
        }
        public int startMoney
        {
            get; set;
        }
        public bool vip
        {
            get; set;
        }
        /// <summary>
        /// Stays null unless the JSON supplies a non-empty value, as enforced by the guard in
        /// Deserialize.
        /// </summary>
        public string XboxLobbyID
        {
            get; set;
        }
        /// <summary>
        /// Deserialize never reads this key, so it stays 0 for parsed tables.
        /// </summary>
        public int needed
        {
            get; set;
        }
    }

    public class TablesCmd : Message
    {
        public Table []tables
        {
            get;set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            TablesCmd tc = new TablesCmd();

            tc.timeout = N["timeout"].AsInt;
            tc.errorCode = N["errorCode"].AsInt;

            JSONArray tables = N["tables"].AsArray;
            int tablesCount = tables.Count;

            // The result has exactly as many entries as the JSON array, so an empty "tables" array
            // gives a zero-length result.
            Table[] ts = new Table[tablesCount];

            for (int i = 0; i < tablesCount; i++)
            {
                // Each slot has to be created before its fields are set, because a new Table[]
                // holds only nulls.
                ts[i] = new Table();
                ts[i].id = tables[i]["id"].AsInt;
                ts[i].numPlayers = tables[i]["numPlayers"].AsInt;
                ts[i].maxPlayers = tables[i]["maxPlayers"].AsInt;
                ts[i].creatorUsername = tables[i]["creatorUsername"].Value;
                ts[i].credits = tables[i]["credits"].AsInt;
                ts[i].dateCreated = tables[i]["dateCreated"].AsLong;
                ts[i].gameStarted = tables[i]["gameStarted"].AsBool;
                ts[i].hasPassword = tables[i]["hasPassword"].AsBool;
                ts[i].isFastGame = tables[i]["isFastGame"].AsBool;
                ts[i].isTournament = tables[i]["isTournament"].AsBool;
                ts[i].joined = tables[i]["joined"].AsBool;
                ts[i].preboughtLands = tables[i]["preboughtLands"].AsBool;
                ts[i].speedDice = tables[i]["speedDice"].AsBool;
                ts[i].profitFreeParking = tables[i]["profitFreeParking"].AsBool;
                ts[i].rentInJail = tables[i]["rentInJail"].AsBool;
                ts[i].auctionMode = tables[i]["auctionMode"].AsBool;
                ts[i].strategyCards = tables[i]["strategyCards"].AsBool;
                ts[i].capitalWin = tables[i]["capitalWin"].AsInt;
                ts[i].rentalWin = tables[i]["rentalWin"].AsInt;
                ts[i].roomGameTypeID = tables[i]["roomGameTypeID"].Value;
                ts[i].roomStatus = tables[i]["roomStatus"].Value;
                ts[i].startMoney = tables[i]["startMoney"].AsInt;
                ts[i].vip = tables[i]["vip"].AsBool;
                // An empty string is treated like an absent value, so XboxLobbyID keeps its
                // default null instead of becoming "".
                if( tables[i]["XboxLobbyID"].Value != null && tables[i]["XboxLobbyID"].Value != string.Empty)
                {
                    ts[i].XboxLobbyID = tables[i]["XboxLobbyID"].Value;
                }

                // Each table's participant list is copied into a new string array, and a table
                // whose list is [] gets a zero-length array.
                JSONArray participantUsernames = tables[i]["participantUsernames"].AsArray;
                int participantsCount = participantUsernames.Count;
                string[] participantNames = new string[participantsCount];
                for(int a = 0; a < participantsCount; a++)
                {
                    participantNames[a] = participantUsernames[a].Value;
                }
                ts[i].participantUsernames = participantNames;
            }
            tc.tables = ts;

            return tc;
        }
    }

    /// <summary>
    /// Declares no constructors, so it is built with the default one and filled by Deserialize.
    /// </summary>
    public class WatchResponseCmd : Message
    {
        public int id
        {
            get; set;
        }

        public string gameType
        {
            get;set;
        }

        /// <summary>
        /// Reads the table id and the gameType string along with timeout and errorCode.
        /// </summary>
        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            WatchResponseCmd wrc = new WatchResponseCmd();
            wrc.timeout = N["timeout"].AsInt;
            wrc.errorCode = N["errorCode"].AsInt;
            wrc.id = N["id"].AsInt;
            wrc.gameType = N["gameType"].Value;
            return wrc;
        }
    }
}
