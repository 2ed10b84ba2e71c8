/*
 * Defines an outgoing new-table payload built from an array of participants, a game type string
 * and optional custom rules. NewFBTable holds FBParticipant entries, each wrapping a long id, plus
 * a NewFBTableCustomData. That class's constructor copies nine settings, while its remaining
 * members keep their defaults until they are assigned.
 */
using FireSocket;

namespace FireSocket
{
    namespace Packets
    {
        //Utilizado pelo Facebook Instant Game
        public class NewFBTableCustomData
        {
            public int startMoney { get; set; }
            public bool receiveRentInJail { get; set; }
			/// <summary>
			/// These two are public fields rather than properties and are absent from the
			/// constructor, so both stay true unless a caller sets them afterward.
			/// </summary>
			public bool getPaidOnParking = true;
			public bool profitFreeParking = true;
            public bool isFastGame { get; set; }
            public bool preboughtLands { get; set; }
            public bool speedDice { get; set; }
			/// <summary>
			/// The constructor does not set this, so it is null until assigned.
			/// </summary>
			public string XboxLobbyID { get; set; }
            public bool auctionMode { get; set; }
            public bool strategyCards { get; set; }
            public int capitalWin { get; set; }
            public int rentalWin { get; set; }

            public NewFBTableCustomData(int startMoney,
                                        bool rentInJail,
                                        bool isFastGame,
                                        bool preboughtLands,
                                        bool speedDice,
                                        bool auctionMode,
                                        bool strategyCards,
                                        int capitalWin,
                                        int rentalWin)
            {
                this.startMoney = startMoney;
                // The rentInJail argument is stored in receiveRentInJail.
                this.receiveRentInJail = rentInJail;
                this.isFastGame = isFastGame;
                this.preboughtLands = preboughtLands;
                this.speedDice = speedDice;
                this.auctionMode = auctionMode;
                this.strategyCards = strategyCards;
                this.capitalWin = capitalWin;
                this.rentalWin = rentalWin;
            }
        }

        public class FBParticipant
        {
            public long id { get; set; }

            public FBParticipant(long id)
            {
                this.id = id;
            }
        }

        public class NewFBTable : OutPacketMessage
        {

            public string gameType { get; set; }
            public FBParticipant[] players { get; set; }
            public NewFBTableCustomData customData { get; set; }

            /// <summary>
            /// If customData is omitted it stays null. The participants array reference is stored
            /// as given, so later changes by the caller show through.
            /// </summary>
            public NewFBTable(FBParticipant[] participants,
                              string gameType,
                              NewFBTableCustomData customData = null)
            {
                this.gameType = gameType;
                this.players = participants;
                this.customData = customData;
            }

            //Constructor for json
            public NewFBTable()
            {
            }
        }
    }
}
