/*
 * Reports one roll. It carries the player id, three separate dice values, a moveTo value, and the
 * moveAlso and hasSomebodyInJail flags, plus timeout and errorCode. Deserialize reads every value
 * from a JSON node by key, while the constructor sets all of them except timeout and errorCode.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerRolledCmd : Message
    {
        /// <summary>
        /// Parameters map one to one onto the seven properties, so a caller must always supply a
        /// third die value.
        /// </summary>
        public PlayerRolledCmd(int playerId, int dice1Value, int dice2Value, int dice3Value, int moveTo, bool moveAlso, bool hasSomebodyInJail)
        {
            this.playerID = playerId;
            this.dice1Value = dice1Value;
            this.dice2Value = dice2Value;
            this.dice3Value = dice3Value;
            this.moveTo = moveTo;
            this.moveAlso = moveAlso;
            this.hasSomebodyInJail = hasSomebodyInJail;
        }
        public PlayerRolledCmd()
        {

        }

        public int playerID
        {
            get; set;
        }

        public int dice1Value
        {
            get; set;
        }

        public int dice2Value
        {
            get; set;
        }

        public int dice3Value
        {
            get; set;
        }

        public int moveTo
        {
            get; set;
        }

        public bool moveAlso
        {
            get; set;
        }

        public bool hasSomebodyInJail
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerRolledCmd prc = new PlayerRolledCmd();
            prc.timeout = N["timeout"].AsInt;
            prc.errorCode = N["errorCode"].AsInt;
            prc.playerID = N["playerID"].AsInt;
            // Each die comes from its own key, so a roll of 3, 5 and 2 arrives as dice1Value 3,
            // dice2Value 5 and dice3Value 2, not as a total.
            prc.dice1Value = N["dice1Value"].AsInt;
            prc.dice2Value = N["dice2Value"].AsInt;
            prc.dice3Value = N["dice3Value"].AsInt;
            prc.moveTo = N["moveTo"].AsInt;
            prc.moveAlso = N["moveAlso"].AsBool;
            prc.hasSomebodyInJail = N["hasSomebodyInJail"].AsBool;
            return prc;
        }
    }
}
