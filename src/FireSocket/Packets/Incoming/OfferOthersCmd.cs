/*
 * Carries an accept flag together with the ids of the player who made an offer and the player it
 * was made to, plus the inherited timeout and errorCode. Deserialize reads all of them from a JSON
 * node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OfferOthersCmd : Message
    {
		public OfferOthersCmd(bool accept, int offererId, int offeredId) {
			this.accept = accept;
			this.offererID = offererId;
			this.offeredID = offeredId;
		}

        public OfferOthersCmd()
        {

        }

        public bool accept { get; set; }

        public int offererID { get; set; }

        public int offeredID { get; set; }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            OfferOthersCmd offerOthersCmd = new OfferOthersCmd();
            offerOthersCmd.timeout = N["timeout"].AsInt;
            offerOthersCmd.errorCode = N["errorCode"].AsInt;
            offerOthersCmd.accept = N["accept"].AsBool;
            // The JSON keys use the ID-suffixed spelling of the properties, not the constructor's
            // parameter names.
            offerOthersCmd.offererID = N["offererID"].AsInt;
            offerOthersCmd.offeredID = N["offeredID"].AsInt;

            return offerOthersCmd;
        }
    }
}
