/*
 * Incoming game-start message holding the table rules (think time, start money, speed and rule
 * flags, win thresholds), the board places, and the pawn and color given to each player.
 * Deserialize builds it field by field from a SimpleLongJSON node. clone makes a copy whose arrays
 * and nested pawn and color entries are new objects, so a consumer can change the copy without
 * touching the original. Pawns are optional: an empty or missing pawn list leaves pawns null.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{	
	public class StartCmd: Message
	{
		public StartCmd() {
		}
		
		/// <summary>
		/// Takes every rule in the same order in which clone passes them; timeout and errorCode are
		/// not parameters and must be set afterwards.
		/// </summary>
		public StartCmd (
			int timeToThink, PawnCmd[] pawns, PlayerColorCmd[] playerColors,
			int[] places, int startMoney, int speedMoveAfter, bool isFastGame,
			bool speedDice, bool jailRent, bool preboughtLands, bool auctionMode, bool strategyCards, int capitalWin, int rentalWin){
			this.timeToThink = timeToThink;
			this.pawns = pawns;
			this.playerColors = playerColors;
			this.places = places;
			this.startMoney = startMoney;
			this.speedMoveAfter = speedMoveAfter;
			this.isFastGame = isFastGame;
			this.speedDice = speedDice;
			this.jailRent = jailRent;
			this.preboughtLands = preboughtLands;
			this.auctionMode = auctionMode;
			this.strategyCards = strategyCards;
			this.capitalWin = capitalWin;
			this.rentalWin = rentalWin;
		}
		
		public int timeToThink
		{
			get;	set;
		}
		
		public int[] places {
			get; set;
		}
		
		public int startMoney{
			get; set;
		}
		
		public PawnCmd[] pawns {
			get;set;
		}
		
		public PlayerColorCmd[] playerColors {
			get; set;
		}
		
		public int speedMoveAfter {
			get; set;
		}
		
		public bool jailRent {
			get; set;
		}
		
		public bool preboughtLands {
			get; set;
		}
		
		public bool isFastGame {
			get; set;
		}
		
		public bool speedDice {
			get; set;
		}
		
		public bool auctionMode{
			get; set;
		}
		
		public bool strategyCards{
			get; set;
		}
		
		public int capitalWin{
			get; set;
		}
		
		public int rentalWin{
			get; set;
		}
		
		public StartCmd clone(){
			// pawns may be null, because Deserialize skips it for an empty list, so the null check
			// keeps that state in the copy.
			PawnCmd[] pawns = null;
			if(this.pawns != null){
				pawns = new PawnCmd[this.pawns.Length];
				for(int i=0; i<this.pawns.Length; i++){
					pawns[i] = this.pawns[i].clone();
				}
			}
			
			// Expects places and playerColors to be non-null, as Deserialize always leaves them;
			// only pawns is checked.
			int[] places = new int[this.places.Length];
			for(int i=0; i<this.places.Length; i++){
				places[i] = this.places[i];
			}
			
			PlayerColorCmd[] playerColors = new PlayerColorCmd[this.playerColors.Length];
			for(int i=0; i<this.playerColors.Length; i++){
				playerColors[i] = this.playerColors[i].clone();
			}
			
			
			StartCmd res = new StartCmd(
			    this.timeToThink, pawns, playerColors,
			    places, this.startMoney, this.speedMoveAfter, this.isFastGame,
			    this.speedDice, this.jailRent, this.preboughtLands, this.auctionMode, this.strategyCards, this.capitalWin, this.rentalWin);
			
			// timeout and errorCode live on the base Message and are not constructor parameters,
			// so they are copied here.
			res.timeout = this.timeout;
			res.errorCode = this.errorCode;
			
			return res;
		}	
		
		/// <summary>
		/// Reads the flat scalar fields first, then the places, playerColors and pawns arrays; each
		/// array is sized from its JSON count, so three entries in "places" give an int[3].
		/// </summary>
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			StartCmd packet = new StartCmd();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			
			packet.timeToThink = N["timeToThink"].AsInt;
			packet.startMoney = N["startMoney"].AsInt;
			packet.speedMoveAfter = N["speedMoveAfter"].AsInt;
			packet.isFastGame = N["isFastGame"].AsBool;
			packet.speedDice = N["speedDice"].AsBool;
			
			packet.jailRent = N["jailRent"].AsBool;
			packet.preboughtLands = N["preboughtLands"].AsBool;
			packet.auctionMode = N["auctionMode"].AsBool;
			packet.strategyCards = N["strategyCards"].AsBool;
			packet.capitalWin = N["capitalWin"].AsInt;
			packet.rentalWin = N["rentalWin"].AsInt;
			
			//places
			SimpleLongJSON.JSONArray Places = N["places"].AsArray;
			int numPlaces = Places.Count;
			int[] places = new int[numPlaces];
			for(int i=0; i<numPlaces; i++){
				places[i] = Places[i].AsInt;
			}
			
			packet.places = places;
			
			//playerColors
			SimpleLongJSON.JSONArray playerColorsJSON = N["playerColors"].AsArray;
			int playersLen= playerColorsJSON.Count;
			PlayerColorCmd[] playerColors = new PlayerColorCmd[playersLen];
			for(int i=0; i<playersLen; i++){
				// playerID is read as an int and colorID as the node's string Value.
				playerColors[i] = new PlayerColorCmd(
					playerColorsJSON[i]["playerID"].AsInt,
					playerColorsJSON[i]["colorID"].Value
				);
			}
			packet.playerColors = playerColors;
			
			//pawns
			SimpleLongJSON.JSONArray pawnsJSON = N["pawns"].AsArray;
			// Only a non-empty pawn list is built; otherwise packet.pawns stays null rather than
			// becoming an empty array.
			if(pawnsJSON != null && pawnsJSON.Count > 0){
				int pawnsLen= pawnsJSON.Count;
				PawnCmd[] pawns = new PawnCmd[pawnsLen];
				for(int i=0; i<pawnsLen; i++){
					pawns[i] = new PawnCmd(
						pawnsJSON[i]["playerID"].AsInt,
						pawnsJSON[i]["pawnIndex"].AsInt
					);
				}
				packet.pawns = pawns;
			}
			
			return packet;
		}	
	}
}
