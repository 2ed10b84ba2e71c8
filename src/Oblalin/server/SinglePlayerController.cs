/*
 * Routes each named command from a client of a turn-based property board game to the branch that
 * handles it. Each branch checks the request against turn state, replies to the sender, and then
 * changes player and property state. An accepted command usually sends its "<name>_response" with
 * the default error code first, then updates money, ownership or buildings and broadcasts the new
 * state; a rejected one sets an error code, sends it and returns. The branches share state kept by
 * the base server: the current player and bidder, the bids dictionary keyed "land" plus the
 * property index, the bidding order, the single pending trade offer, the house price multiplier
 * and timers. bid_land or the grey_auction card opens an auction that give_land closes, and
 * offer_trade stores the offer that trade_response settles. In pass-to-player mode the device is
 * handed to whichever player must act next.
 */
using System;
using System.Collections.Generic;
using FireSocket.Packets;
using Newtonsoft.Json;
using FireSocket.Packets.Incoming;
using Facebook.Unity;
using FireSocket;
using System.Linq;

namespace Oblalin.Server
{
    public partial class SinglePlayerController : SinglePlayerServer
    {
		/// <summary>
		/// Forwards every game setting unchanged to the base server constructor.
		/// </summary>
		public SinglePlayerController(bool isPassToPlayer, bool isBluetooth, Oblalin.Client.CommandHandler handler, int numPlayers, int numRobots, int startMoney,
			bool rentInJail, bool parkingPays, bool preboughtLands, bool fastMode, bool speedDice, bool auctionMode, bool strategyCards, int capitalWin, int rentalWin)
			: base(isPassToPlayer, isBluetooth, handler, numPlayers, numRobots, startMoney, rentInJail, parkingPays, preboughtLands,
				fastMode, speedDice, auctionMode, strategyCards, capitalWin, rentalWin) { }
		
        /// <summary>
        /// cmdData is cast in each branch to the request type that matches name, so a payload of
        /// another type throws InvalidCastException. A name that matches no branch is ignored
        /// without any reply.
        /// </summary>
        public void handleCommand(int clientID, string name, OutPacketMessage cmdData )
		{
			Utils.trace ("SinglePlayerController::handleCommand clientID: " + clientID + " name: " + name);
			// Chat needs no turn check; the text is relayed to all participants together with the
			// sender's id.
			if (name == "room_message") {
				string msg = ((ChatRoomRequestCmd)cmdData).message;
				sendToParticipants("chat room msg", new ChatRoomCmd(clientID, msg));
			} else if (name == "roll_dices_request") {
				Message msgObj = new Message ();

				// The turn check comes before the rolled check, so a player acting out of turn
				// always gets NOT_YOUR_TURN even if they have already rolled.
				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "roll_dices_response", msgObj);
					return;
				}

				if (getPlrData (clientID).rolled) {
					msgObj.errorCode = ERRCODE_ALREADY_ROLLED;
					log ("[WARNING] SECOND ROLL DICE REQUEST RECEIVED");
					sendTo(clientID, "roll_dices_response", msgObj);
					return;
				}

				// The empty-error acknowledgement is sent before handleRoll runs, so the client
				// has its answer before any roll processing starts.
				sendTo(clientID, "roll_dices_response", msgObj);
				handleRoll (clientID);

			}  else if (name == "complete_round") {
				CompleteRoundRequestCmd completeObj = (CompleteRoundRequestCmd)cmdData;
				Message msgObj = new Message ();

				// success is the client's claim of how the turn ends; finishing with success true
				// is refused while money is negative, and success false skips that check.
				bool success = completeObj.success;

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					log("Complete turn err: "+ msgObj.errorCode);
					sendTo(clientID, "complete_round_response", msgObj);
					return;
				}

				if (!getPlrData(clientID).canFinish) {
					msgObj.errorCode = ERRCODE_FINISH_NOT_ALLOWED;
					log("Complete turn err: "+ msgObj.errorCode);
					sendTo(clientID, "complete_round_response", msgObj);
					return;
				}

				if (success && getPlrData (clientID).money < 0) {
					msgObj.errorCode = ERRCODE_FINISH_SUCCESS_NOT_ALLOWED;
					log("Complete turn err: "+ msgObj.errorCode);	
					sendTo(clientID, "complete_round_response", msgObj);
					return;
				}

				sendTo(clientID, "complete_round_response", msgObj);
				handleComplete (clientID, success);
			} else if (name == "buy_land") {
				Message msgObj = new Message ();
				// The land and its price are looked up from the current player's position before
				// the turn check; if that player has no data the request is only logged, and the
				// client gets no response.
				PlrData plrData = getPlrData (currentPlayerID);
				if (plrData == null) {
					log ("[ERROR] buy_land fails - no plr data for:" + currentPlayerID);
					return;
				}
				string curLandID = getPropertyNameByIndex (plrData.placeIndex);
				ServerProperty landObj = getLandByID (curLandID);
				// The purchase price is twice the mortgage value, e.g. a mortgage value of 100
				// gives a price of 200.
				int price = landObj.mortage * 2;

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "buy_land_response", msgObj);
					return;
				}

				if (plrData.money < price) {
					msgObj.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
					sendTo(clientID, "buy_land_response", msgObj);
					return;
				}

				// An ownerID of 0 means unowned throughout this handler.
				if (landObj.ownerID != 0) {
					msgObj.errorCode = ERRCODE_LAND_OWNED;
					sendTo(clientID, "buy_land_response", msgObj);
					return;
				}

				sendTo(clientID, "buy_land_response", msgObj);

				handleBuyLand (clientID);


			} else if (name == "bid_land") {
				BidLandRequestCmd landObj    = (BidLandRequestCmd)cmdData;
				BidLandResponseCmd msgObj    = new BidLandResponseCmd ();
				PlrData plrData              = getPlrData (clientID);
				string curLandID             = getPropertyNameByIndex (landObj.landID);
				ServerProperty curPropObj    = getLandByID (curLandID);
				int curBid                   = landObj.bidPrice;
				string bidsKey               = "land" + landObj.landID;
				// A missing bids entry is treated as no bid yet (highest 0) and is only traced,
				// not rejected.
				int highestBid               = !bids.ContainsKey (bidsKey) ? 0 : bids [bidsKey];

				if (!bids.ContainsKey (bidsKey)) {
					Utils.trace ("[ERROR] bid not found " + bidsKey);
				}

				if (curPropObj.ownerID != 0) {
					msgObj.errorCode = ERRCODE_LAND_OWNED;
					sendTo(clientID, "bid_land_response", msgObj);
					return;
				}

				// The money check applies only to positive bids. A bid must beat a standing
				// highest bid, and once an auction has a current bidder, only that player may bid.
				if (curBid > 0 && plrData.money < curBid) {
					msgObj.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
					sendTo(clientID, "bid_land_response", msgObj);
					return;
				}

				if (highestBid > 0 && curBid <= highestBid) {
					log ("[INVALID BID]:highestBid:" + highestBid + " price:" + curBid);
					msgObj.errorCode = ERRCODE_INVALID_BID;
					msgObj.landID    = landObj.landID;
					sendTo(clientID, "bid_land_response", msgObj);
					return;
				}

				if (currentBidderID != 0 && currentBidderID != clientID) {
					log ("[INVALID BID]:NOT_YOUR_TURN: CURR: " + currentBidderID + " YOU:" + clientID);
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "bid_land_response", msgObj);
					return;
				}

				sendTo(clientID, "bid_land_response", msgObj);

				log("[INFO]Accepting bid:" + curBid +" from " + clientID +" for land:"+ landObj.landID + " highest bid:" + highestBid);
				// starting bidding
				if (highestBid == 0) {
					log ("[INFO]first bidder for: land" + landObj.landID + " price:"+curBid +" highestBid:" + highestBid + " prevBidder: "+currentBidderID);
					// set the lista of bidders
					biddingForLandID = landObj.landID;
					// On the first bid the bidding order is rebuilt with the opening bidder first
					// and the other players after in seat order, e.g. places [3,1,2] with bidder 2
					// gives [2,3,1].
					bidOrder = new List<int>();
					bidOrder.Add (clientID);
					for (int i = 0; i < places.Count; i++) {
						if (places[i] != clientID)
							bidOrder.Add ( places[i] );
					}
				}

				// set next bidder
				currentBidderID = getNextBidder();
				// getNextBidder has just chosen who bids next from bidOrder; the bidder of this
				// request becomes the highest bidder.
				if ( isPassToPlayer )  passToPlayer (currentBidderID);
					
				highestBidderID = clientID;
				log ("[INFO]next bidder is:" + currentBidderID);
				// The new bid is stored only when the land's key already exists, so a missing key
				// leaves the highest bid at 0 for the next request.
				if (bids.ContainsKey ("land" + landObj.landID)) {					
					bids ["land" + landObj.landID] = curBid;
				} else {
					Utils.trace("[ERROR] bid not found #1 :: "+ landObj.landID);
				}
				// The last argument tells clients whether this bid opened the auction.
				sendToParticipants("player_bid", new PlayerBidCmd(landObj.landID, curBid, clientID, currentBidderID, highestBid == 0 ));

			} else if (name == "give_land") {
				GiveLandRequestCmd landObj     = (GiveLandRequestCmd)cmdData;
				BidLandResponseCmd msgObj      = new BidLandResponseCmd ();
				string curLandID               = getPropertyNameByIndex (landObj.landID);
				ServerProperty curPropObj      = getLandByID (curLandID);
				string bidsKey                 = "land" + landObj.landID;
				// give_land is a pass in the auction. A missing bids key ends the request with no
				// response at all.
				int highestBid                 = !bids.ContainsKey (bidsKey) ? 0 : bids [bidsKey];

				if (!bids.ContainsKey (bidsKey)) {
					Utils.trace ("[ERROR] bid not found #2 " + bidsKey);
					return;
				}

				if (currentBidderID != 0 && currentBidderID != clientID) {
					log ("[INVALID GIVE]:NOT_YOUR_TURN: CURR: " + currentBidderID + " YOU:" + clientID);
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "give_land_response", msgObj);
					return;
				}

				if (highestBid == 0) {
					log ("[WARNING]first GIVE bidder for: land" + landObj.landID);

					// If nobody has bid yet, passing cancels the whole auction: bidder, highest
					// bidder and land are cleared, and the current player's turn is finished,
					// counted as a success only when their money is not negative.
					currentBidderID      = 0;
					highestBidderID      = 0;
					biddingForLandID     = 0;

					if (currentPlayerID == 0) {
						log("[ERROR] currentPlayerID is 0 !!!!!!!!!!!!"); 
						return;
					}

					sendFinishTurnCmd (currentPlayerID, getPlrData (currentPlayerID).money >= 0);
					return;
				}

				if (curPropObj.ownerID != 0) {
					log("AUCTION: GIVE PROBLEM - ERRCODE_LAND_OWNED");
					msgObj.errorCode = ERRCODE_LAND_OWNED;
					sendTo (clientID, "give_land_response", msgObj);
					return;
				}

				sendTo(clientID, "give_land_response", msgObj);

				log("[INFO] player give land:" + curPropObj.id +" plr:"+ clientID);

				// The next bidder is picked before the passing player is removed from bidOrder, so
				// it is computed while the passer is still in the order.
				int plrOrderIndex        = bidOrder.IndexOf (clientID);
				int nextBidder           = getNextBidder ();

				if (plrOrderIndex > -1) {
					bidOrder.RemoveAt (plrOrderIndex);
				}
					
				// With one player left in bidOrder, that player wins at the stored highest bid,
				// e.g. a highest bid of 120 is deducted from the winner and the land gets the
				// winner as owner.
				if (bidOrder.Count == 1) {
					int winnerID = bidOrder [0];
					log ("[INFO]AUCTION IS DONE. WINNER IS:"+winnerID);
					getPlrData ( winnerID ).money -= highestBid; 
					curPropObj.ownerID         = winnerID;
					currentBidderID            = 0;
					highestBidderID            = 0;
					biddingForLandID           = 0;
					sendToParticipants( "player_owned_land", new PlayerOwnedLandCmd(winnerID, landObj.landID, highestBid) );

					sendPlayersMoney();
					sendPlayersProperties();
					if ( isPassToPlayer )  passToPlayer (currentPlayerID);
					// The turn finish is delayed by 2600 ms after the ownership, money and
					// property broadcasts.
					sendFinishTurnCmd (currentPlayerID, getPlrData ( currentPlayerID ).money >= 0, 2600);

				} else if (bidOrder.Count > 1) {
					// With two or more players left the auction goes on; the broadcast uses -1 as
					// the bid amount to mark a pass.
					currentBidderID            = nextBidder;
					if ( isPassToPlayer )  passToPlayer (currentBidderID);
					log ("[INFO] auction continues for:" + landObj.landID+ " next bidder is:" + currentBidderID);
					sendToParticipants( "player_bid", new PlayerBidCmd(landObj.landID, -1, clientID, currentBidderID, false ) );
				} else {
					// An empty bidOrder leaves no winner; bidding is reset and the current
					// player's turn is finished.
					log ("[ERROR] give_land : BIDS ARE EMPTY. PLR:"+clientID);
					currentBidderID = 0;
					sendFinishTurnCmd (currentPlayerID, getPlrData ( currentPlayerID ).money >= 0);
				}

			} else if (name == "escape_jail") {
				// Invalid jail-escape requests are ignored silently, with no response.
				JailEscapeRequestCmd request    = (JailEscapeRequestCmd)cmdData;
				PlrData plrData                 = getPlrData (clientID);

				if (currentPlayerID != clientID) {
					return;
				}

				// Paying costs a fixed 100 and needs at least that much money; using the card
				// needs hasJailCard and consumes it.
				if (plrData.money < 100 && request.type == "pay") {
					return;
				}

				if (!plrData.hasJailCard && request.type == "card") {
					return;
				}

				if (request.type == "pay") {
					plrData.money -= 100;
					sendPlayersMoney();
				} else if ( request.type == "card" ) {
					plrData.hasJailCard = false;
				}

				// Setting jailNumTurnsSkip to 0 is what releases the player.
				plrData.jailNumTurnsSkip = 0;

			} else if (name == "offer_trade") {
				Message msgObj                 = new Message ();
				TradeOfferRequestCmd request   = (TradeOfferRequestCmd)cmdData;
				PlrData plrData                = getPlrData (clientID);
				PlrData otherPlrData           = getPlrData (request.playerID);

				if (plrData == null || otherPlrData == null) {
					log ("[ERROR] TRADE FAILED - plr is missing: plr:" + plrData + " other: "+ otherPlrData);
					return; 
				}

				// pay is money the offering player puts in and receive is money asked from the
				// other player; each amount is checked against the payer's money only when it is
				// positive.
				int socketPlrMoney    = request.pay;
				int otherPlrMoney     = request.receive;
				int[] giveProps       = request.give;
				int[] getProps        = request.get;

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "offer_trade_response", msgObj);
					return;
				}

				if (plrData.money < socketPlrMoney && socketPlrMoney > 0) {
					msgObj.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
					sendTo(clientID, "offer_trade_response", msgObj);
					return;
				}

				if (otherPlrData.money < otherPlrMoney && otherPlrMoney > 0) {
					msgObj.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
					sendTo(clientID, "offer_trade_response", msgObj);
					return;
				}

				// Only one offer is kept, so a new offer replaces any pending one in
				// currentPlayerOffer.
				currentPlayerOffer = new CurrentPlayerOffer (clientID, request.playerID, otherPlrMoney, socketPlrMoney, giveProps, getProps);

				OfferCmd offerCmd = new OfferCmd (clientID, request.playerID, otherPlrMoney, socketPlrMoney, giveProps, getProps);

				// In pass-to-player mode the device goes to the target and the offer is sent only
				// to that player; otherwise a copy is sent to every other participant.
				if ( isPassToPlayer )  passToPlayer (request.playerID);

				if (isPassToPlayer)
					sendTo (request.playerID, "offer", offerCmd);
				 else
					sendToOtherParticipants("offer", clientID, offerCmd.clone());

			} else if (name == "trade_response") {
				TradeAnswerRequestCmd request = (TradeAnswerRequestCmd)cmdData;


				// Replies are accepted only while an offer is pending and only from the player it
				// was addressed to; anything else is logged and ignored.
				if (currentPlayerOffer == null) {
					log ("[ERROR] unable to reply to offer - no offer. Plr:" + clientID);
					return;
				}

				if (request == null) {
					log ("[ERROR] no trade data:" + clientID);
					return;
				}

				if (currentPlayerOffer.toPlayer != clientID) {
					log ("[ERROR] unable to reply to offer - this player is not offeret one:" + clientID + " offered:" + currentPlayerOffer.toPlayer);
					return;
				}

				bool accept    = request.accept;
				int fromPlayer = currentPlayerOffer.fromPlayer;
				int toPlayer   = currentPlayerOffer.toPlayer;
				PlrData plrFromData = getPlrData ( fromPlayer );
				PlrData plrToData   = getPlrData ( toPlayer );

				// On rejection the offerer and everyone else are told, the offer is dropped and,
				// in pass mode, the device returns to the current player.
				if (!accept) {
					log ("Rejecting offer..");
					sendTo(fromPlayer, "offer_response", new OfferResponseCmd(false, clientID));
					sendToParticipants("offer_response_others", new OfferOthersCmd(false, fromPlayer, toPlayer));
					currentPlayerOffer = null;
					if ( isPassToPlayer )  passToPlayer (currentPlayerID);

				} else {
					log ("Accepting offer..");
					sendTo(fromPlayer, "offer_response", new OfferResponseCmd(true, clientID));
					sendToParticipants("offer_response_others", new OfferOthersCmd(true, fromPlayer, toPlayer));
					// change player money
					if (currentPlayerOffer.pay > 0) {
						// Settlement on the stored offer: pay moves from the receiving player to
						// the offering player, receive moves the other way, e.g. pay 50 and
						// receive 0 takes 50 from toPlayer and gives it to fromPlayer.
						plrToData.money   -= currentPlayerOffer.pay;
						plrFromData.money += currentPlayerOffer.pay;
					}

					if (currentPlayerOffer.receive > 0) {
						plrFromData.money -= currentPlayerOffer.receive;
						plrToData.money   += currentPlayerOffer.receive;
					}
					// change properties
					log ("Transfer lands..");
					// Lands listed in give get fromPlayer as owner and lands listed in get get
					// toPlayer; each index is turned into a property name and then into its
					// object.
					for (int i = 0; i < currentPlayerOffer.give.Length; i++) { // fromPlayer
						ServerProperty curLandData = getLandByID (getPropertyNameByIndex (currentPlayerOffer.give [i]));
						curLandData.ownerID = fromPlayer;
					}
					for (int i = 0; i < currentPlayerOffer.get.Length; i++) { // toPlayer
						ServerProperty curLandData = getLandByID (getPropertyNameByIndex (currentPlayerOffer.get [i]));
						curLandData.ownerID = toPlayer;
					}

					sendPlayersMoney();
					sendPlayersProperties();
					sendToParticipants("trade_over", new TradeOverCmd(
						fromPlayer, 
						toPlayer, 
						currentPlayerOffer.receive,
						currentPlayerOffer.pay,		
						currentPlayerOffer.get,    
						currentPlayerOffer.give
					).clone() );

					currentPlayerOffer = null;

					// If the trade decides the game by capital, processing stops here, and the
					// robot handling below is skipped as well.
					if (capitalWinCheck ()) // check between trade and accept/reject
						return;

					if (isPassToPlayer) passToPlayer (currentPlayerID);
					sendTo (fromPlayer, "play_options", getPlayOptions (fromPlayer));
				}

				// if plr is a bot
				if (robotFinishTurnPending != null) {
					// When a robot's turn is waiting on this reply, its turn completion is resumed
					// through a coroutine on the view 2.5 seconds later.
					ModelLocator.getInstance ().view.StartCoroutine (HandleCompleteAfter (2.5f));
					// remove land from offering if plr does not accept the offer
					if (!accept && robotFinishTurnPending != null) {
						PlrData plrData = getPlrData (robotFinishTurnPending.id);
						if (plrData == null) {
							Utils.trace ("[ERROR] no plr data for: " + robotFinishTurnPending.id);
							return;
						}
						if (plrData.robotNotOfferAgain == null) {
							Utils.trace ("[ERROR] no robotNotOfferAgain for: " + robotFinishTurnPending.id + " for " + robotFinishTurnPending.landID);
							return;
						}
						plrData.robotNotOfferAgain.Add (robotFinishTurnPending.landID);
					}
				}
			} else if (name == "build") {
				BuildRequestCmd landObj       = (BuildRequestCmd)cmdData;
				Message msgObj                = new Message ();
				PlrData plrData               = getPlrData (clientID);
				string curLandID              = getPropertyNameByIndex (landObj.landID);
				ServerProperty curPropObj     = getLandByID (curLandID);

				// A property with four houses upgrades to a hotel, so hotelCost applies from then
				// on. With strategy cards the price is scaled and floored, e.g. houseCost 150 with
				// multiplier 1.5 gives 225, and 75 with 0.5 gives 37.
				int price = curPropObj.numHouses >= 4 ? curPropObj.hotelCost : curPropObj.houseCost;

				if (strategyCards)
					price = (int)Math.Floor (price * housePriceMultiplier);

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "build_response", msgObj);
					return;
				}

				if (plrData.money < price) {
					msgObj.errorCode = ERRCODE_NOT_ENOUGH_MONEY;
					sendTo(clientID, "build_response", msgObj);
					return;
				}

				// Building on a property the player does not own is reported with the LAND_OWNED
				// code.
				if (curPropObj.ownerID != clientID) {
					msgObj.errorCode = ERRCODE_LAND_OWNED;
					sendTo(clientID, "build_response", msgObj);
					return;
				}

				if (curPropObj.type == "land" && curPropObj.hasHotel) {
					msgObj.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
					sendTo(clientID, "build_response", msgObj);
					return;
				}

				// Only plain lands without a hotel and with at most four houses can be built on.
				if (curPropObj.type == "land" && curPropObj.numHouses > 4) {
					msgObj.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
					sendTo(clientID, "build_response", msgObj);
					return;
				}

				if (curPropObj.type != "land") {
					msgObj.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
					sendTo(clientID, "build_response", msgObj);
					return;
				}

				ServerProperty[] playerProps   = getPlayerProperties (clientID).ToArray ();

				// Even-building rule: for each other property of the same colour that the player
				// owns, its level is its house count, or 5 for a hotel. Building is refused when
				// this property already has more houses than that level, e.g. 2 houses here
				// against a sibling with 1 is refused, and against a sibling with 2 it is allowed.
				bool buildAble       = true;
				for (int i = 0; i < playerProps.Length; i++) {
					int curPropID               = getPropertyIndexByName ( playerProps [i].id );
					if (playerProps [i].colorID == curPropObj.colorID && curPropID != landObj.landID) {
						int maxAllowedP         = !playerProps [i].hasHotel ? playerProps [i].numHouses : 5;
						if (curPropObj.numHouses > maxAllowedP) {
							msgObj.errorCode = ERRCODE_BUILD_IMPOSSIBLE;
							sendTo (clientID, "build_response", msgObj);
							buildAble = false;
							break;
						}
					}
				}

				if (!buildAble)
					return;

				sendTo(clientID, "build_response", msgObj);
				sendToParticipants("player_built", new PlayerBuiltCmd (clientID));

				log ("[INFO] player BUILD house/hotel at:" + curPropObj.id +" plr:"+ clientID);
				plrData.money -= price;
				// A fifth upgrade turns the four houses into a hotel, resetting numHouses to 0;
				// elsewhere a hotel counts as level 5.
				if (curPropObj.numHouses < 4) {
					curPropObj.numHouses += 1;
				} else {
					curPropObj.numHouses = 0;
					curPropObj.hasHotel = true;
				}

				sendPlayersMoney ();
				sendPlayersProperties ();
				sendPlayOptions (clientID, getPlayOptions(clientID));

			} else if (name == "sell") {
				Message msgObj             = new Message ();
				SellRequestCmd landObj     = (SellRequestCmd)cmdData;
				PlrData plrData            = getPlrData (clientID);
				string curLandID           = getPropertyNameByIndex (landObj.landID);
				ServerProperty curPropObj  = getLandByID (curLandID);

				if (curPropObj == null || plrData == null) {
					msgObj.errorCode = ERRCODE_SELL_IMPOSSIBLE;
					sendTo(clientID, "sell_response", msgObj);
					return;
				}

				// Selling a building returns half its cost, e.g. houseCost 100 pays 50 and
				// hotelCost 250 pays 125.
				int cost                   = !curPropObj.hasHotel ? curPropObj.houseCost / 2 : curPropObj.hotelCost / 2;

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "sell_response", msgObj);
					return;
				}

				if (curPropObj.ownerID != clientID) {
					msgObj.errorCode = ERRCODE_LAND_OWNED;
					sendTo(clientID, "sell_response", msgObj);
					return;
				}

				// Only lands with at least one house or a hotel can sell a building.
				if (curPropObj.type == "land" && !curPropObj.hasHotel && curPropObj.numHouses == 0) {
					msgObj.errorCode = ERRCODE_SELL_IMPOSSIBLE;
					sendTo(clientID, "sell_response", msgObj);
					return;
				}

				if (curPropObj.type != "land") {
					msgObj.errorCode = ERRCODE_SELL_IMPOSSIBLE;
					sendTo(clientID, "sell_response", msgObj);
					return;
				}

				List<ServerProperty> plrPropsList = getPlayerProperties (clientID);

				if (plrPropsList == null) {
					Utils.trace ("[ERROR] Props list are null. Client:" + clientID);
					msgObj.errorCode = ERRCODE_SELL_IMPOSSIBLE;
					sendTo (clientID, "sell_response", msgObj);
					return;
				}

				ServerProperty[] plrProps  = plrPropsList.ToArray ();

				bool sellAble              = true;
				// Even-selling rule: this property's level, with a hotel as 5, may not drop below
				// a same-colour sibling's level. For example, selling from 2 houses while a
				// sibling has 3 is refused.
				for (int i = 0; i < plrProps.Length; i++) {
					int curPropID               = getPropertyIndexByName ( plrProps [i].id );
					if (plrProps [i].colorID == curPropObj.colorID && curPropID != landObj.landID) {
						int maxAllowedP = !plrProps [i].hasHotel ? plrProps [i].numHouses : 5;
						int maxAllowedH = !curPropObj.hasHotel ? curPropObj.numHouses : 5;
						if (maxAllowedH < maxAllowedP) {
							msgObj.errorCode = ERRCODE_SELL_IMPOSSIBLE;
							sendTo(clientID, "sell_response", msgObj);
							sellAble = false;
							break;
						}
					}
				}

				if (!sellAble)
					return;

				// The sale is broadcast before money and buildings change, and the sender's
				// response is sent last. Selling a hotel leaves four houses.
				sendToParticipants("player_sold", new PlayerSoldCmd (clientID));
				log ("[INFO] player SELL house/hotel at:" + curPropObj.id +" plr:"+ clientID);
				plrData.money += cost;
				if (curPropObj.hasHotel) {
					curPropObj.hasHotel = false;
					curPropObj.numHouses = 4;
				} else {
					curPropObj.numHouses -= 1;
				}
					
				sendPlayersMoney ();
				sendPlayersProperties ();
				sendPlayOptions (clientID, getPlayOptions(clientID));
				sendTo(clientID, "sell_response", msgObj);

				if (capitalWinCheck ())
					return;
				
				// After a double roll, clearing rolled lets the player roll again; this is skipped
				// when the capital check has already ended the game.
				if (dice1Value == dice2Value) {
					plrData.rolled = false;
				}
				
			} else if (name == "mortage_unmortage") {
				MortageResponseCmd msgObj               = new MortageResponseCmd ();
				MortageRequestCmd landObj               = (MortageRequestCmd)cmdData;
				PlrData plrData                         = getPlrData (clientID);
				string curLandID                        = getPropertyNameByIndex (landObj.landID);
				ServerProperty curPropObj               = getLandByID (curLandID);
				// Mortgaging pays the mortgage value, while lifting it costs that value plus 10%,
				// rounded with Math.Round's default to-even rule, e.g. 55 gives 60.5, which rounds
				// to 60.
				int mortageValue                        = (int)Math.Round ( !curPropObj.isMortaged ? curPropObj.mortage : curPropObj.mortage + (curPropObj.mortage * 0.1) );
				PlrData plrs                            = getPlrData ( clientID );

				// The current bidder may also mortgage, so money can be raised during an auction
				// as well as on one's own turn.
				if (currentPlayerID != clientID  && currentBidderID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "mortage_response", msgObj);
					return;
				}

				if (curPropObj.ownerID != clientID) {
					msgObj.errorCode = ERRCODE_LAND_OWNED;
					sendTo(clientID, "mortage_response", msgObj);
					return;
				}

				// Lands with houses or a hotel cannot change mortgage state; other property types
				// skip this check.
				if (curPropObj.type == "land") {	
					if (curPropObj.hasHotel || curPropObj.numHouses > 0) {
						msgObj.errorCode = ERRCODE_MORTAGE_IMPOSSIBLE;
						sendTo(clientID, "mortage_response", msgObj);
						return;
					}
				}

				// The request must flip the state: mortgaging an already mortgaged property, or
				// lifting a mortgage that is not there, is refused.
				if (curPropObj.isMortaged == landObj.mortaging) {
					msgObj.errorCode = ERRCODE_MORTAGE_IMPOSSIBLE;
					sendTo(clientID, "mortage_response", msgObj);
					return;
				}
					
				msgObj.mortaging = landObj.mortaging;

				if (landObj.mortaging) {
					plrs.money += mortageValue;
					curPropObj.isMortaged = true;
				} else {					
					plrs.money -= mortageValue;
					curPropObj.isMortaged = false;
				}

				sendToOtherParticipants("player_mortaged", clientID, new PlayerMortagedCmd (clientID, landObj.landID, landObj.mortaging));
				sendPlayersMoney ();
				sendPlayersProperties ();
				sendPlayOptions (clientID, getPlayOptions(clientID));
				sendTo(clientID, "mortage_response", msgObj);

				if (capitalWinCheck ())
					return;

				// As with selling, a double roll re-enables rolling once the capital check has
				// passed.
				if (dice1Value == dice2Value) {
					plrData.rolled = false;
				}
				
			} else if (name == "choose_dice") {
				ChooseDiceResponseCmd msgObj      = new ChooseDiceResponseCmd ();
				ChooseDiceRequestCmd request      = (ChooseDiceRequestCmd)cmdData;
				PlrData plrData                   = getPlrData (clientID);
				int diceIndex                     = request.diceIndex;

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "choose_dice_response", msgObj);
					return;
				}

				if (plrData.rolled) {
					msgObj.errorCode = ERRCODE_ALREADY_ROLLED;
					sendTo(clientID, "choose_dice_response", msgObj);
					return;
				}

				// Any pending automatic dice timer is cancelled before the chosen index is stored
				// for the roll that follows.
				if ( chooseDiceTimeout != null ) 
					chooseDiceTimeout.Dispose ();

				chosenDiceIndex = diceIndex;
				handleRoll (clientID);

			} else if (name == "wheel") {
				Message msgObj                   = new Message ();
				WheelRequest request             = (WheelRequest)cmdData;
				PlrData plrData                  = getPlrData (clientID);

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "wheel_response", msgObj);
					return;
				}

				msgObj.errorCode = 0;
				sendTo(clientID, "wheel_response", msgObj);

				// The wheel result is drawn on the server and broadcast along with the client's
				// percents; proceedNext runs 11 seconds later through wheelTimeout.
				int randWheelIndex               = Utils.randRange (0, 15);
				wheelTimeout                     = EasyTimer.SetTimeout (() => {
					proceedNext ();
				}, 11000, true);
				
				sendToParticipants("player_wheeled", new PlayerWheeled (randWheelIndex, request.percents));

			} else if (name == "shoot") {
				Message msgObj                   = new Message ();
				ShootRequest request             = (ShootRequest)cmdData;
				PlrData plrData                  = getPlrData (clientID);

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "shoot_response", msgObj);
					return;
				}

				msgObj.errorCode = 0;
				sendTo(clientID, "shoot_response", msgObj);

				// Declining to shoot finishes the turn at once, counted as a success when money is
				// not negative.
				if (!request.isShoot) {
					sendFinishTurnCmd (currentPlayerID, getPlrData( currentPlayerID ).money >= 0);
					return;
				}

				int bulletsCount 				 = 0;

				// numBullets is a string in which each '1' marks a loaded chamber, e.g. "101000"
				// counts 2 bullets.
				foreach (char bullet in request.numBullets.ToCharArray()) {
					if (bullet == '1')
						bulletsCount++;
				}

				int rand 						= Utils.randRange (1, 6);
				// A win needs at least one bullet, no more bullets than there are prize amounts,
				// and a roll above the bullet count. For example, 2 bullets win on a roll of 3 or
				// more and pay the second prize amount.
				bool winResult 					= bulletsCount > 0 && bulletsCount <= ROULETTE_WIN_AMOUNTS.Count () && rand > bulletsCount;

				sendToParticipants ("player_shooted", new PlayerShooted (winResult, request.numBullets));

				// On a loss the turn finishes after 7 seconds, with the timer kept in
				// wheelTimeout; on a win the money broadcast and proceedNext are delayed by the
				// same 7 seconds.
				if (!winResult) {

					wheelTimeout             = EasyTimer.SetTimeout (() => {
						sendFinishTurnCmd(clientID, getPlrData( clientID ).money >= 0);
					}, 7000, true);

				} else {

					int moneyGain         		 = ROULETTE_WIN_AMOUNTS [bulletsCount-1];
					plrData.money                += moneyGain ;
					sendPlayersMoney(7000);
					proceedNext (7000);

				}

			} else if (name == "travel") {
				TravelRequestCmd landObj             = (TravelRequestCmd)cmdData;
				PlrData plrData                      = getPlrData (clientID);
				string curLandID                     = getPropertyNameByIndex (landObj.landID);
				ServerProperty curPropObj            = getLandByID (curLandID);

				if (curPropObj == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO TRAVEL " + landObj.landID +" | "+ curLandID);
					return;
				}

				// Travel is ignored silently unless it is the player's turn, the target is a
				// station they own, and they have not travelled already.
				if (currentPlayerID != clientID)
					return;

				if (curPropObj.ownerID != clientID)
					return;

				if (curPropObj.type != "station")
					return;

				if (plrData.traveled)
					return;

				plrData.traveled = true;

				// The move is broadcast with no timeout and the position is set directly; no
				// landing is resolved here, and only new play options are sent.
				GoToLandCmd goToCmd     = new GoToLandCmd(clientID, landObj.landID, false);
				goToCmd.timeout         = 0;
				sendToParticipants ("goto_land", goToCmd);
				plrData.placeIndex = landObj.landID;
				sendPlayOptions (clientID, getPlayOptions( clientID ));

			} else if (name == "hit") {
				HitRequestCmd landObj            = (HitRequestCmd)cmdData;
				PlrData plrData                  = getPlrData (clientID);
				Message msgObj                   = new Message ();
				string curLandID                 = getPropertyNameByIndex (landObj.landID);
				ServerProperty curLandData       = getLandByID (curLandID);

				if (curLandData == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO HIT " + landObj.landID + " | " + curLandID);
					return;
				}

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "hit_response", msgObj);
					return;
				}

				if (curLandData.type != "land") {
					msgObj.errorCode = ERRCODE_HIT_IMPOSSIBLE;
					sendTo(clientID, "hit_response", msgObj);
					return;
				}

				if (!plrData.hitEnabled) {
					msgObj.errorCode = ERRCODE_HIT_IMPOSSIBLE;
					sendTo(clientID, "hit_response", msgObj);
					return;
				}

				// The target must appear in getHitLands; the hit consumes hitEnabled.
				int[] hitLands                  = getHitLands ();

				if (Array.IndexOf (hitLands, landObj.landID) == -1) {
					msgObj.errorCode = ERRCODE_HIT_MISSING;
					sendTo (clientID, "hit_response", msgObj);
					return;
				}

				plrData.hitEnabled = false;

				// A hit removes one building level: a hotel drops to four houses, otherwise one
				// house is removed. The property broadcast is delayed by 1000 ms.
				if (curLandData.hasHotel) {
					curLandData.hasHotel = false;
					curLandData.numHouses = 4;
				} else {
					curLandData.numHouses -= 1;
				}

				sendPlayersProperties (1000);
				sendPlayOptions (clientID, getPlayOptions( clientID ));
				sendTo(clientID, "hit_response", msgObj);	
				sendToParticipants("tornado", new Tornado (landObj.landID));
			} else if (name == "immune_request") {
				ImmuneRequestCmd request          = (ImmuneRequestCmd)cmdData;
				PlrData plrData                   = getPlrData (clientID);
				Message msgObj                    = new Message ();

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "immune_response", msgObj);
					return;
				}

				if (!plrData.hasImmunity) {
					msgObj.errorCode = ERRCODE_MISSING_IMMUNITY;
					sendTo(clientID, "immune_response", msgObj);
					return;
				}

				// Immunity can be switched on only before rolling, and doing so uses up the held
				// immunity.
				if (plrData.rolled) {
					msgObj.errorCode = ERRCODE_ROLLED;
					sendTo(clientID, "immune_response", msgObj);
					return;
				}

				plrData.immunityActive 	= true;
				plrData.hasImmunity 	= false;

				sendToParticipants("immunity", new ImmunityCmd (clientID));

			} else if (name == "olympics_request") {
				OlympicsRequestCmd landObj         = (OlympicsRequestCmd)cmdData;
				PlrData plrData                    = getPlrData (clientID);
				string curLandID                   = getPropertyNameByIndex (landObj.landID);
				ServerProperty curLandData         = getLandByID (curLandID);
				Message msgObj                     = new Message ();

				if (curLandData == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO OLYMPICS " + landObj.landID +" | "+ curLandID);
					return;
				}

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "olympics_response", msgObj);
					return;
				}

				if (curLandData.type != "land") {
					msgObj.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "olympics_response", msgObj);
					return;
				}

				if (!plrData.olympicSelection) {
					msgObj.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "olympics_response", msgObj);
					return;
				}

				// The land must be in getOlympicLands; the selection flag is consumed and
				// olympicsLandID records the chosen land.
				int[] allowedLands                  = getOlympicLands ();

				if (Array.IndexOf (allowedLands, landObj.landID) == -1) {
					msgObj.errorCode = ERRCODE_OLYMPICS_MISSING;
					sendTo (clientID, "olympics_response", msgObj);
					return;
				}

				plrData.olympicSelection = false;

				olympicsLandID = landObj.landID;

				sendToParticipants("olympics", new OlympicsCmd (landObj.landID));

			} else if (name == "lighting_request") {
				LightingRequestCmd landObj         = (LightingRequestCmd)cmdData;
				PlrData plrData                    = getPlrData (clientID);
				string curLandID                   = getPropertyNameByIndex (landObj.landID);
				ServerProperty curLandData         = getLandByID (curLandID);
				Message msgObj                     = new Message ();

				if (curLandData == null) {
					Utils.trace ("[ERROR] LAND IS NULL. UNABLE TO LIGHTING " + landObj.landID +" | "+ curLandID);
					return;
				}

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "lighting_response", msgObj);
					return;
				}

				if (curLandData.type != "land") {
					msgObj.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "lighting_response", msgObj);
					return;
				}

				if (!plrData.lightingSelection) {
					msgObj.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "lighting_response", msgObj);
					return;
				}

				// Lighting uses the same allowed-land list and error codes as the olympics branch,
				// and it records the choice in lightingLandID.
				int[] allowedLands                  = getOlympicLands ();

				if (Array.IndexOf (allowedLands, landObj.landID) == -1) {
					msgObj.errorCode = ERRCODE_OLYMPICS_MISSING;
					sendTo (clientID, "lighting_response", msgObj);
					return;
				}

				plrData.lightingSelection = false;

				lightingLandID = landObj.landID;

				sendToParticipants("lighting", new LightingCmd (landObj.landID));

			} else if (name == "trap_bed_request") {
				TrapBedRequestCmd landObj          = (TrapBedRequestCmd)cmdData;
				PlrData plrData                    = getPlrData (clientID);
				string curLandID                   = getPropertyNameByIndex (landObj.landID);
				Message msgObj                     = new Message ();

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "trap_bed_response", msgObj);
					return;
				}

				// isTrap picks which selection flag must be set and which land id gets the result;
				// the land must be in getTrapBedLands.
				if (landObj.isTrap && !plrData.trapSelection) {
					msgObj.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "trap_bed_response", msgObj);
					return;
				}

				if (!landObj.isTrap && !plrData.bedSelection) {
					msgObj.errorCode = ERRCODE_OLYMPICS_IMPOSSIBLE;
					sendTo(clientID, "trap_bed_response", msgObj);
					return;
				}

				int[] allowedLands                  = getTrapBedLands ();

				if (Array.IndexOf (allowedLands, landObj.landID) == -1) {
					msgObj.errorCode = ERRCODE_OLYMPICS_MISSING;
					sendTo (clientID, "trap_bed_response", msgObj);
					return;
				}

				if (landObj.isTrap)
					trapLandID = landObj.landID;
				else
					bedLandID = landObj.landID;

				sendToParticipants("trap_bed", new TrapBedCmd (landObj.landID, landObj.isTrap));

			} else if (name == "play_strategy_card") {

				PlayStrategyCardRequestCmd request     = (PlayStrategyCardRequestCmd)cmdData;
				PlrData plrData                        = getPlrData ( clientID );
				// The card's options are computed before the turn check. cardIndex is the first
				// position of the card in the player's hand, or -1 when they do not hold it.
				StrategyCardCmd options                = getStrategyCardOptions( request.cardID, clientID );
				int cardIndex                          = Array.IndexOf (plrData.strategyCards, request.cardID);
				string cardID                          = cardIndex > -1 ? plrData.strategyCards [cardIndex] : null;
				Message msgObj                   = new Message ();

				if (currentPlayerID != clientID) {
					msgObj.errorCode = ERRCODE_NOT_YOUR_TURN;
					sendTo(clientID, "play_strategy_card_response", msgObj);
					return;
				}

				// These checks do not return; each failing one sends its own response and
				// overwrites errorCode, and the combined result is handled below.
				if (cardID == null) {
					msgObj.errorCode = ERRCODE_STRATEGY_CARD_NO_SELECTION;
					sendTo(clientID, "play_strategy_card_response", msgObj);
				}

				if (options == null) {
					msgObj.errorCode = ERRCODE_STRATEGY_CARD_MISSING;
					sendTo(clientID, "play_strategy_card_response", msgObj);
				}

				// When selType is above 0, selectionID must be one of the card's listed options.
				if (options != null && options.selType > 0 && Array.IndexOf(options.options, request.selectionID) == -1) {
					msgObj.errorCode = ERRCODE_STRATEGY_CARD_WRONG_OPTION;
					sendTo(clientID, "play_strategy_card_response", msgObj);
				}

				if (options != null && !options.canUse) {
					msgObj.errorCode = ERRCODE_STRATEGY_CARD_CANNOT_USE;
					sendTo(clientID, "play_strategy_card_response", msgObj);
				}

				if (msgObj.errorCode != 0) {

					Utils.trace ("Strategy card not played! errCode: "+ msgObj.errorCode +" card:"+ request.cardID +" autoRoll: "+ (currentPlayerID == clientID && !plrData.rolled) );

					// When a card fails on the player's own turn before rolling, the turn goes on
					// with an automatic roll.
					if ( currentPlayerID == clientID && !plrData.rolled ) {
						plrData.rolled = true;
						handleRoll (clientID);
					}

					return;
				}


				// selType 1 means selectionID is a player id; cards that target another player
				// read it from selectedPlr.
				ServerPlayer selectedPlr     = options.selType == 1 ? _getPlayerByID ( request.selectionID ) : null;

				// Playing a card marks the turn as rolled, so the card takes the place of the dice
				// roll.
				plrData.rolled               = true;
				sendToParticipants ("strategy_card_played", new StrategyCardPlayedCmd (clientID, cardID));

				// Most card effects are delayed by this 2500 ms so they follow the
				// strategy_card_played broadcast.
				int timeout                              = 2500;
				// The played card is removed by index from a copy of the hand, e.g. ["a","b","c"]
				// after playing "b" becomes ["a","c"].
				List<string> curPlrCards                 = new List<string>( plrData.strategyCards );
				curPlrCards.RemoveAt (cardIndex);
				plrData.strategyCards                    = curPlrCards.ToArray ();

				// Avoid-bankruptcy acts only while money is negative; it sets money to 1 and
				// finishes the turn as a success.
				if ( cardID == "blue_avoidbankruptcy" && plrData.money < 0 ) {
					plrData.money    = 1; 
					sendPlayersMoney ( timeout );
					sendFinishTurnCmd ( clientID, true, timeout );
				} else if ( cardID == "blue_wheeloffortune" ) {
					WheelPleaseCmd plrCmd  = new WheelPleaseCmd ();
					plrCmd.timeout         = timeout;
					sendTo ( clientID, "wheel_please", plrCmd );
				} else if ( cardID == "brown_goback3" ) {
					// The board has 40 places and going back wraps around, e.g. index 1 becomes 40
					// + (1 - 3) = 38 and index 5 becomes 2.
					plrData.placeIndex         = plrData.placeIndex < 3 ? 40 + (plrData.placeIndex-3) : plrData.placeIndex-3;
					sendToParticipants("go_back", new GoBackCmd (clientID, plrData.placeIndex, 3, timeout));
					int delay                  = getDelayByNumMoves( 3 );
					// Any earlier goto timer is disposed before the new one is set. Options and
					// landing resolution run after the three-step animation delay plus the card
					// timeout.
					disposeOldGOTOTimer ();
					gotoPlaceTimer = EasyTimer.SetTimeout( () => {
						sendTo ( clientID, "play_options", getPlayOptions (clientID) );
						resolveLanding ( clientID, 0 );

					}, delay + timeout, true); 

				} else if ( cardID == "brown_goforward3" ) {
					// Moving forward wraps modulo 40, e.g. index 38 becomes 1.
					int place                  = (getPlrData(clientID).placeIndex+3) % 40;
					movePlayerOnBoard ( clientID, place, timeout );
				} else if ( cardID == "brown_gotolocofanotherplayer" ) {
					PlrData selectedPlrData     = getPlrData ( selectedPlr.id );
					plrData.placeIndex         = selectedPlrData.placeIndex;

					movePlayerOnBoard ( clientID, selectedPlrData.placeIndex, timeout );
				} else if ( cardID == "brown_swap_place_with_other_player" ) {
					PlrData selectedPlrData     = getPlrData ( selectedPlr.id );
					// The player's own place is saved before it is overwritten, so the swap can
					// give it to the other player, e.g. 5 and 12 become 12 and 5.
					int currPlrLoc             = plrData.placeIndex;
					plrData.placeIndex         = selectedPlrData.placeIndex;

					movePlayerOnBoard ( clientID, selectedPlrData.placeIndex, timeout );

					selectedPlrData.placeIndex  = currPlrLoc;
					movePlayerOnBoard ( selectedPlr.id, currPlrLoc, timeout, false );


				} else if ( cardID == "green_house_upgrade_minus50" ) {
					// The multiplier is read by the build branch when strategy cards are on,
					// halving or raising house and hotel prices by half.
					housePriceMultiplier       = 0.5f;
					sendFinishTurnCmd (clientID, (plrData.money >= 0), timeout);
				} else if ( cardID == "green_house_upgrade_plus50" ) {
					housePriceMultiplier       = 1.5f;
					sendFinishTurnCmd (clientID, (plrData.money >= 0), timeout);
				} else if ( cardID == "grey_auction" ) {						
					// Starts an auction on the selected land with an opening bid of 1 by the card
					// player, building bidOrder the same way as a first bid_land.
					biddingForLandID = request.selectionID;
					bidOrder = new List<int>();
					bidOrder.Add (clientID);
					for (int i = 0; i < places.Count; i++) {
						if (places[i] != clientID)
							bidOrder.Add ( places[i] );
					}
					currentBidderID            = getNextBidder();
					highestBidderID            = clientID;
					log ("[INFO]next bidder is:" + currentBidderID);
					if (bids.ContainsKey ("land" + request.selectionID)) {					
						bids ["land" + request.selectionID] = 1;
					}
					sendToParticipants("player_bid", new PlayerBidCmd(request.selectionID, 1, clientID, currentBidderID, true ));
					if ( isPassToPlayer )  passToPlayer (currentBidderID);
				} else if ( cardID == "purple_100_per_house" ) {
					// Each other player pays 100 per land that has any house or hotel, counted per
					// property and not per house, e.g. two built lands cost 200 whatever their
					// house counts.
					for (int i = 0; i < places.Count; i++) {
						if (places [i] == clientID)
							continue;
						List<ServerProperty> otherPlrProps  = getPlayerProperties ( places[i] );
						int plrTotal                        = 0;
						for ( int j = 0; j < otherPlrProps.Count; j++ ) {
							ServerProperty plrProp          = otherPlrProps [j];

							if (plrProp.type == "land") {
								if ( plrProp.hasHotel || plrProp.numHouses > 0 ) {
									plrTotal += 100;
								}
							}
						}

						getPlrData( places[i] ).money -= plrTotal;
					}

					sendPlayersMoney ( timeout + 1000 );
					sendFinishTurnCmd ( clientID, (plrData.money >= 0), timeout + 1000 );

				} else if ( cardID == "purple_steal" ) {
					PlrData selectedPlrData       = getPlrData ( selectedPlr.id );
					// 250 moves from the selected player to the card player, and the selected
					// player's money may go negative.
					selectedPlrData.money        -= 250;
					plrData.money                   += 250;

					sendPlayersMoney ( timeout );
					sendFinishTurnCmd ( clientID, (plrData.money >= 0), timeout );
				} else if ( cardID == "red_put_plr_in_jail" ) {
					PlrData selectedPlrData       = getPlrData ( selectedPlr.id );
					// Place 10 is treated as jail here. The selected player skips 3 turns, and the
					// turn finish waits for their move animation on top of the card timeout.
					int numMoves             = getLandsDifference (selectedPlrData.placeIndex, 10, true);
					int moveDelay                = getDelayByNumMoves( numMoves );
					selectedPlrData.placeIndex    = 10;
					selectedPlrData.jailNumTurnsSkip = 3;
					selectedPlrData.jailEntrances ++;
					sendToParticipants("goto_land", new GoToLandCmd(selectedPlr.id, 10, true, timeout));
					sendFinishTurnCmd ( clientID, (plrData.money >= 0), timeout + moveDelay );


				} else if ( cardID == "red_put_plr_start" || cardID == "red_put_plr_in_parking" || cardID == "red_put_plr_toyou" ) {
					PlrData selectedPlrData       = getPlrData ( selectedPlr.id );
					// The target is place 0 for start, 20 for parking, or the card player's own
					// place.
					int targetPlace                  = cardID == "red_put_plr_start" ? 0 : cardID == "red_put_plr_in_parking" ? 20 : plrData.placeIndex;
					int numMoves             = getLandsDifference (selectedPlrData.placeIndex, targetPlace, false);
					int moveDelay                = getDelayByNumMoves( numMoves );
					selectedPlrData.placeIndex    = targetPlace;
					movePlayerOnBoard( selectedPlr.id, targetPlace, timeout, false );
					sendFinishTurnCmd ( clientID, (plrData.money >= 0), timeout + moveDelay );

				} else if ( cardID == "yellow_immunity" ) {
					plrData.immunityActive 	= true;
					plrData.hasImmunity 	= false;

					sendToParticipants("immunity", new ImmunityCmd (clientID, timeout));
					// Immunity is switched on and the roll happens automatically 1000 ms after the
					// card timeout, with the timer kept in chooseDiceTimeout.
					chooseDiceTimeout = EasyTimer.SetTimeout (() => {	
						handleRoll (clientID);
					}, 1000 + timeout, true);

				} else if ( cardID == "yellow_lightning" ) {
					plrData.lightingSelection = false;
					lightingLandID = request.selectionID;
					sendToParticipants("lighting", new LightingCmd (request.selectionID, timeout));
					sendFinishTurnCmd (clientID, (plrData.money >= 0), timeout);
				} else if ( cardID == "yellow_olympics" ) {
					plrData.olympicSelection = false;
					olympicsLandID = request.selectionID;
					sendToParticipants("olympics", new OlympicsCmd (request.selectionID, timeout));
					sendFinishTurnCmd (clientID, (plrData.money >= 0), timeout);
				} else if ( cardID == "yellow_trap" ) {
					// The trap broadcast waits 100 ms past the card timeout, and the turn finish
					// waits 2000 ms past it.
					trapLandID = request.selectionID;
					sendToParticipants("trap_bed", new TrapBedCmd (request.selectionID, true, timeout+100));
					sendFinishTurnCmd (clientID, (plrData.money >= 0), timeout+2000);
				} else {
					// A card id with no branch is only traced; the card has already been removed
					// from the hand and the turn marked as rolled.
					Utils.trace ("[ERROR] The card is unknown: "+ cardID + "|"+ request.cardID);
				}

			}
		}
    }
}
