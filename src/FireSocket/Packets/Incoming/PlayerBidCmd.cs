/*
 * Describes one bid on a land. It carries the land id, the bid amount, the playerID and
 * currentBidderID ids and a flag for whether this is the first bid, plus the inherited timeout and
 * errorCode. Deserialize reads all seven values from a JSON node.
 */
using Newtonsoft.Json;
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerBidCmd : Message
    {
        /// <summary>
        /// Sets the five bid fields only, because timeout and errorCode are filled by Deserialize.
        /// </summary>
        public PlayerBidCmd(int landId, int bid, int playerId, int currentBidderId, bool isFirstBid)
        {
            landID = landId;
            this.bid = bid;
            playerID = playerId;
            currentBidderID = currentBidderId;
            this.isFirstBid = isFirstBid;
        }

        public PlayerBidCmd()
        {

        }

        public int landID
        {
            get; set;
        }

        public int bid
        {
            get; set;
        }

        public int playerID
        {
            get;set;
        }

        public int currentBidderID
        {
            get; set;
        }

        public bool isFirstBid
        {
            get; set;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerBidCmd msg = new PlayerBidCmd();

            msg.timeout = N["timeout"].AsInt;
            msg.errorCode = N["errorCode"].AsInt;
            msg.landID = N["landID"].AsInt;
            msg.bid = N["bid"].AsInt;
            msg.playerID = N["playerID"].AsInt;
            msg.currentBidderID = N["currentBidderID"].AsInt;
            // isFirstBid is the only value read with AsBool, and every other bid value arrives as
            // an int.
            msg.isFirstBid = N["isFirstBid"].AsBool;

            return msg;
        }
    }
}
