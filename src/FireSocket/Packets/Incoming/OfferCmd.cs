/*
 * Holds one trade offer between two players. It records the fromPlayer and toPlayer ids, the pay
 * and receive amounts, and two int arrays named get and give, plus the inherited timeout and
 * errorCode. Deserialize builds an instance from a JSON node. clone returns a copy whose arrays
 * can be changed without touching the original.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
	/// <summary>
	/// Class will hold the information about a trade offer.
	/// </summary>
    public class OfferCmd : Message
    {
		/// <summary>
		/// Stores the get and give arrays by reference, so later changes the caller makes to those
		/// arrays show up in this offer too.
		/// </summary>
		public OfferCmd(int fromPlayer, int toPlayer, int pay, int receive, int[] get, int[] give) 
		{
			this.fromPlayer = fromPlayer;
			this.toPlayer = toPlayer;
			this.pay = pay;
			this.receive = receive;
			this.get = get;
			this.give = give;
		}

        public OfferCmd()
        {

        }

        public int fromPlayer { get; set; }

        public int toPlayer { get; set; }

        public int pay { get; set; }

        public int receive { get; set; }

        public int[] get { get; set; }

        public int[] give { get; set; }

        /// <summary>
        /// Copies element by element so the clone owns new arrays, and a null array stays null in
        /// the clone. errorCode and timeout are not constructor parameters, so they are copied
        /// after construction.
        /// </summary>
        public OfferCmd clone()
        {
            int[] getClone = null;
            if(get != null)
            {
                getClone = new int[get.Length];
                for (int i = 0; i < get.Length; i++)
                {
                    getClone[i] = get[i];
                }
            }

            int[] giveClone = null;
            if (give != null)
            {
                giveClone = new int[give.Length];
                for (int i = 0; i < give.Length; i++)
                {
                    giveClone[i] = give[i];
                }
            }

            OfferCmd clone = new OfferCmd(fromPlayer, toPlayer, pay, receive, getClone, giveClone);
            clone.errorCode = errorCode;
            clone.timeout = timeout;
            return clone;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            OfferCmd offerCmd = new OfferCmd();
            offerCmd.timeout = N["timeout"].AsInt;
            offerCmd.errorCode = N["errorCode"].AsInt;
            offerCmd.fromPlayer = N["fromPlayer"].AsInt;
            offerCmd.toPlayer = N["toPlayer"].AsInt;
            offerCmd.pay = N["pay"].AsInt;
            offerCmd.receive = N["receive"].AsInt;

            // Each JSON element is converted with AsInt, so "get": [3, 7] becomes new int[] { 3, 7
            // }. The give array below is read the same way, and an empty JSON array gives a
            // zero-length result.
            JSONArray arrGet = N["get"].AsArray;
            int getLength = arrGet.Count;
            int[] getArr = new int[getLength];
            for(int i=0; i < getLength; i++)
            {
                getArr[i] = arrGet[i].AsInt;
            }
            offerCmd.get = getArr;

            JSONArray arrGive = N["give"].AsArray;
            int giveLength = arrGive.Count;
            int[] giveArr = new int[giveLength];
            for (int i = 0; i < giveLength; i++)
            {
                giveArr[i] = arrGive[i].AsInt;
            }
            offerCmd.give = giveArr;

            return offerCmd;
        }
    }
}
