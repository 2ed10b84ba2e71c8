/*
 * Defines a new-table payload with a game type, player count, password and optional
 * NewTableCustomData. The custom data constructor copies all ten settings, including
 * profitFreeParking, which here is an ordinary property set by the constructor.
 */
using FireSocket;

namespace FireSocket{
	namespace Packets{
		//Utilizado pelo app normal

		public class NewTableCustomData {
			public int startMoney { get; set; }
			public bool receiveRentInJail { get; set; }
			public bool isFastGame { get; set; }
			public bool preboughtLands { get; set; }
            public bool profitFreeParking { get; set; }
			public bool speedDice { get; set; }
			public bool auctionMode { get; set; }
			public bool strategyCards { get; set; }
			public int capitalWin { get; set; }
			public int rentalWin { get; set; }

			/// <summary>
			/// Argument order matters because several booleans sit side by side, and swapping two
			/// of them still compiles.
			/// </summary>
			public NewTableCustomData(int startMoney,
									  bool receiveRentInJail,
									  bool isFastGame,
									  bool preboughtLands,
									  bool profitFreeParking,
									  bool speedDice,
									  bool auctionMode,
									  bool strategyCards,
									  int capitalWin,
									  int rentalWin) {
				this.startMoney = startMoney;
				this.receiveRentInJail = receiveRentInJail;
				this.isFastGame = isFastGame;
				this.preboughtLands = preboughtLands;
				this.profitFreeParking = profitFreeParking;
				this.speedDice = speedDice;
				this.auctionMode = auctionMode;
				this.strategyCards = strategyCards;
				this.capitalWin = capitalWin;
				this.rentalWin = rentalWin;
			}
		}

		public class NewTable : OutPacketMessage
		{
			
			public string gameType { get; set; }
			public int numPlayers { get; set; }
			/// <summary>
			/// The password is stored as given; nothing here checks or changes it.
			/// </summary>
			public string password { get; set; }
			public NewTableCustomData customData { get; set; }

			/// <summary>
			/// customData defaults to null when the caller omits it.
			/// </summary>
			public NewTable (string gameType,
							 int numPlayers,
							 string password,
							 NewTableCustomData customData = null)
			{
				this.gameType = gameType;
				this.numPlayers = numPlayers;
				this.password = password;
				this.customData = customData;
			}

			//Constructor for json
			public NewTable(){}
		}
	}
}
