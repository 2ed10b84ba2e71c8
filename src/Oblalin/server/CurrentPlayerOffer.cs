namespace Oblalin.Server
{
    /// <summary>
    /// The pending trade, in OfferCmd's order: toPlayer pays pay and hands over give; fromPlayer pays
    /// receive and hands over get.
    /// </summary>
    public class CurrentPlayerOffer
    {
        public int fromPlayer;
        public int toPlayer;
        public int pay;
        public int receive;
        public int[] get;
        public int[] give;

        public CurrentPlayerOffer() { }

        public CurrentPlayerOffer(int fromPlayer, int toPlayer, int pay, int receive, int[] get, int[] give)
        {
            this.fromPlayer = fromPlayer;
            this.toPlayer = toPlayer;
            this.pay = pay;
            this.receive = receive;
            this.get = get;
            this.give = give;
        }
    }
}
