/*
 * Carries one player's answer to an offer as an accept flag and a player id. Deserialize copies
 * these and the inherited timeout and errorCode from a JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming {
    public class OfferResponseCmd : Message {
		/// <summary>
		/// Leaves timeout and errorCode at their defaults, because only Deserialize sets them.
		/// </summary>
		public OfferResponseCmd(bool accept, int playerId) {
			this.accept = accept;
			this.playerID = playerId;
		}

        public OfferResponseCmd()
        {

        }

        public bool accept { get; set; }

        public int playerID { get; set; }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            OfferResponseCmd offerResponseCmd = new OfferResponseCmd();
            offerResponseCmd.timeout = N["timeout"].AsInt;
            offerResponseCmd.errorCode = N["errorCode"].AsInt;
            offerResponseCmd.accept = N["accept"].AsBool;
            offerResponseCmd.playerID = N["playerID"].AsInt;

            return offerResponseCmd;
        }
    }
}
