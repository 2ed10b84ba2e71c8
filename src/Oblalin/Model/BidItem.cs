/*
 * Holds one auction bid: who placed it, the amount, whether it is the last one and when. The empty
 * constructor leaves username null, bid 0, isLast false and bidTime at DateTime.MinValue.
 */
using System;
namespace Oblalin.Model
{
    public class BidItem
    {
        public BidItem()
        {
        }

        public BidItem(string username, int bid, bool isLast, DateTime bidTime)
        {
            this.username = username;
            this.bid = bid;
            this.isLast = isLast;
            this.bidTime = bidTime;
        }

        public string username
        {
            get;
            set;
        }

        public int bid
        {
            get;
            set;
        }

        public bool isLast
        {
            get;
            set;
        }

        public DateTime bidTime
        {
            get;
            set;
        }
    }
}
