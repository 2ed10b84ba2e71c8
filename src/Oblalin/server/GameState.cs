/*
 * Holds one snapshot of a game's server-side data as a plain bag of public, settable properties:
 * players and land, turn and dice values, card decks, auction fields, rule switches and win
 * thresholds. It has no behaviour of its own. Either the full constructor fills every property at
 * once, or the empty constructor is used and properties are set afterwards. Nothing checks the
 * values, so keeping fields consistent with each other is left to the code that builds and reads
 * the object.
 */
using System.Collections.Generic;

namespace Oblalin.Server
{
    public class GameState
    {
        /// <summary>
        /// Leaves every property at its default: null for arrays, lists, the dictionary and
        /// strings, zero for ints and false for bools. Readers must therefore handle nulls until
        /// each property has been set.
        /// </summary>
        public GameState() { }

        /// <summary>
        /// Arguments are positional, and many share a type in long runs of ints and bools, so
        /// swapping two still compiles. Note that numRobots comes between freeParkingMoney and
        /// fastMode here, but it is declared after rentalWin among the properties.
        /// </summary>
        public GameState(
            ServerPlayer[] players,
            int selfID,
            string mapName,
            ServerProperty[] properties,
            RobotFinishTurn robotFinishTurnPending,
            List<int> places,
            int currentPlayerID,
            int currentTurnSecs,
            string[] communityCards,
            string[] chanceCards,
            int dice1Value,
            int dice2Value,
            int dice3Value,
            CurrentPlayerOffer currentPlayerOffer,
            List<int> gameOverOrder,
            int startMoney,
            int currentBidderID,
            int highestBidderID,
            int biddingForLandID,
            List<int> bidOrder,
            Dictionary<string, int> bids,
            bool isPassToPlayer,
            bool receiveRentInJail,
            bool profitFreeParking,
            int freeParkingMoney,
            int numRobots,
            bool fastMode,
            bool speedDice,
            bool auctionMode,
            bool strategyCards,
            int capitalWin,
            int rentalWin,
            string startTime)
        {
            // Each reference argument is stored as given, not copied. Later changes the caller
            // makes to the arrays, lists or dictionary show through this object, and the reverse.
            this.players = players;
            this.selfID = selfID;
            this.mapName = mapName;
            this.properties = properties;
            this.robotFinishTurnPending = robotFinishTurnPending;
            this.places = places;
            this.currentPlayerID = currentPlayerID;
            this.currentTurnSecs = currentTurnSecs;
            this.communityCards = communityCards;
            this.chanceCards = chanceCards;
            this.dice1Value = dice1Value;
            this.dice2Value = dice2Value;
            this.dice3Value = dice3Value;
            this.currentPlayerOffer = currentPlayerOffer;
            this.gameOverOrder = gameOverOrder;
            this.startMoney = startMoney;
            this.currentBidderID = currentBidderID;
            this.highestBidderID = highestBidderID;
            this.biddingForLandID = biddingForLandID;
            this.bidOrder = bidOrder;
            this.bids = bids;
            this.isPassToPlayer = isPassToPlayer;
            this.receiveRentInJail = receiveRentInJail;
            this.profitFreeParking = profitFreeParking;
            this.freeParkingMoney = freeParkingMoney;
            this.numRobots = numRobots;
            this.fastMode = fastMode;
            this.speedDice = speedDice;
            this.auctionMode = auctionMode;
            this.strategyCards = strategyCards;
            this.capitalWin = capitalWin;
            this.rentalWin = rentalWin;
            this.startTime = startTime;
        }

        /// <summary>
        /// Every setter is public, so any holder of a reference can replace whole collections as
        /// well as change their contents.
        /// </summary>
        public ServerPlayer[] players { get; set; }
        public int selfID { get; set; }
        public string mapName { get; set; }
        public ServerProperty[] properties { get; set; }
        public RobotFinishTurn robotFinishTurnPending { get; set; }
        public List<int> places { get; set; }
        public int currentPlayerID { get; set; }
        public int currentTurnSecs { get; set; }
        public string[] communityCards { get; set; }
        public string[] chanceCards { get; set; }
        public int dice1Value { get; set; }
        public int dice2Value { get; set; }
        public int dice3Value { get; set; }
        public CurrentPlayerOffer currentPlayerOffer { get; set; }
        public List<int> gameOverOrder { get; set; }
        public int startMoney { get; set; }
        public int currentBidderID { get; set; }
        public int highestBidderID { get; set; }
        public int biddingForLandID { get; set; }
        public List<int> bidOrder { get; set; }
        /// <summary>
        /// Keyed by string, unlike the int IDs in currentBidderID, highestBidderID and bidOrder. A
        /// lookup starting from one of those IDs needs converting to whatever key form the filling
        /// code used.
        /// </summary>
        public Dictionary<string, int> bids { get; set; }
        public bool isPassToPlayer { get; set; }
        public bool receiveRentInJail { get; set; }
        public bool profitFreeParking { get; set; }
        public int freeParkingMoney { get; set; }
        public bool fastMode { get; set; }
        public bool speedDice { get; set; }
        public bool auctionMode { get; set; }
        public bool strategyCards { get; set; }
        public int capitalWin { get; set; }
        public int rentalWin { get; set; }
        public int numRobots { get; set; }
        public string startTime { get; set; }
    }
}
