/*
 * Checks the rules behind the board's jobs, mostly their refusals. Each test builds a save with
 * Board and resumes it. It then clicks the screen or calls the view's sendGame directly with a
 * request the server must refuse. Error reads the errorCode from the last matching answer in the
 * player output, and Sent counts outgoing messages by name. Field reads a private GameObject of
 * MonopolyScene by reflection, so pieces such as the trap marker can be checked. A few tests chain
 * several saves in one Fact.
 */
using System.Reflection;
using FireSocket.Packets;
using Newtonsoft.Json.Linq;
using Oblalin.Model;
using Oblalin.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// The rules, branches and error paths the board's jobs rest on, grouped by job.
public class BoardRulesTests
{
	/// The error code of the last answer of this name.
	static int Error(string response)
	{
		// Searches the whole player output and uses the last answer, so an earlier answer of the
		// same name doesn't mask the new one.
		string o = Player.Output;
		int i = o.LastIndexOf("Receiving: " + response + " data: {\"errorCode\":");
		Assert.True(i >= 0, response + " not received");
		i += ("Receiving: " + response + " data: {\"errorCode\":").Length;
		// The code runs from just after the colon up to the next comma, so `{"errorCode":3,` gives
		// 3.
		return int.Parse(o.Substring(i, o.IndexOf(',', i) - i));
	}

	/// <summary>
	/// Counts outgoing messages by their "name:" line, as opposed to Got, which counts received
	/// ones.
	/// </summary>
	static int Sent(string cmd) { return Player.Output.Split("name: " + cmd + "\n").Length - 1; }

	/// <summary>
	/// Reads a private instance field of the current view by name. An unknown name makes GetField
	/// return null, and the call throws.
	/// </summary>
	static GameObject Field(string name) { return (GameObject)typeof(MonopolyScene).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Board.View); }

	// Auction

	[Fact]
	public void AuctionRefusesLowBidsOffersNoFoldBeforeABidAndFoldingLeavesTheLandToTheLast()
	{
		JObject s = Board.State();
		Board.At(s, 3);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.forSalePanel));
		Board.Click("/2DCanvas/ForSalePanel/Panel/AuctionButton");
		// Before any bid the Cancel (fold) button is disabled.
		Assert.Contains("AuctionPanel/Panel/CancelButton [button, disabled]", Show());
		Do("slide BidSlider 20");
		Board.Click("BidButton");
		Board.Until(() => Board.Got("player_bid") == 3);
		// A direct bid of $30 on land 3 after the robots' 30 and 40 is refused as invalid.
		Board.View.sendGame("bid_land", new BidLandRequestCmd(30, 3));
		Board.Wait(0.5f);
		Assert.Equal(SinglePlayerServer.ERRCODE_INVALID_BID, Error("bid_land_response"));
		// When the human folds, robot 2 wins at its $40 bid: 2000 - 40 = 1960.
		Board.Click("CancelButton");
		Board.Until(() => Board.Got("player_owned_land") == 1);
		Board.Until(() => Board.Money(-2) == "1960" && Board.Card(3).ownerID == -2);
	}

	[Fact]
	public void AuctionModeGreyLandsAndRobotOpenedAuctionsSkipTheForSalePanel()
	{
		// auctionMode sends an unowned land straight to the auction panel.
		JObject s = Board.State();
		s["auctionMode"] = true;
		Board.At(s, 3);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.auctionPanel));
		Assert.False(Board.On(v => v.forSalePanel));

		s = Board.State();
		// A land whose colorID is grey also skips the for-sale panel.
		Board.L(s, 1)["colorID"] = "grey";
		Board.At(s, 1);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.auctionPanel));
		Assert.False(Board.On(v => v.forSalePanel));

		s = Board.State();
		s["auctionMode"] = true;
		// Robot 1 is to play, and its queued 1 and 2 take it from the start to land 3.
		s["currentPlayerID"] = -1;
		Board.Resume(s, 1, 2);                                   // robot 1 lands on red 2 and opens at $30
		Board.Until(() => Board.On(v => v.auctionPanel) && Board.Got("player_bid") == 1);
		Assert.Contains("BidListItem1/LabelText: Robot 1 - $30", Show());
		Do("slide BidSlider 35");
		Board.Click("BidButton");
		// The human's $35 outbids the opening 30 and wins: 2000 - 35 = 1965.
		Board.Until(() => Board.Money(1) == "1965" && Board.Card(3).ownerID == 1);
	}

	// Houses

	[Fact]
	public void AHotelFollowsFourHousesAndOnlyFullEvenSetsBuildOrSell()
	{
		JObject s = Board.State();
		// Red 1 and 2 have four houses each; brown 1, land 6, is owned alone.
		Board.Own(s, 1, 1, 3, 6);
		Board.L(s, 1)["numHouses"] = 4;
		Board.L(s, 3)["numHouses"] = 4;
		Board.At(s, 20);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Board.Click("/2DCanvas/ButtonsCanvas/BuildButton");
		Board.Click("Box 07");                                   // brown 1: not a full set
		Board.Click("Box 02");
		// The click on land 1 builds the hotel, which is the first build response; 2000 - 50 =
		// 1950.
		Board.Until(() => Board.Got("build_response") == 1);
		Board.Wait(0.5f);
		Board.Click("Box 02");                                   // a hotel already
		Board.Wait(0.5f);
		Assert.Equal(1, Board.Got("build_response"));
		Assert.True(((LandVO)Board.Card(1)).hasHotel);
		Assert.Equal("1950", Board.Money(1));
		// Land 3 has four houses and land 1 has a hotel, so selling one of land 3's houses is
		// refused.
		Board.View.sendGame("sell", new SellRequestCmd(3));       // would leave red 2 below the hotel
		Board.Wait(0.5f);
		Assert.Equal(SinglePlayerServer.ERRCODE_SELL_IMPOSSIBLE, Error("sell_response"));
		Board.Click("BuildSellPanel/Panel/CloseImage");
		Board.Wait(1.1f);
		Board.Click("/2DCanvas/ButtonsCanvas/SellButton");
		Board.Click("Box 02");
		Board.Until(() => Board.Got("sell_response") == 2);
		Board.Wait(0.5f);
		// Selling the hotel brings land 1 back to four houses and returns 25, giving 1975.
		Assert.Equal(4, ((LandVO)Board.Card(1)).numHouses);
		Assert.Equal("1975", Board.Money(1));
	}

	// Mortgage

	[Fact]
	public void MortgagedLandTakesNoRentBuiltLandCannotBeMortgagedAndRedeemNeedsTheMoney()
	{
		JObject s = Board.State();
		// Lands 1 and 3 have one house each, land 5 is mortgaged, and the human's 105 is short of
		// the 110 needed to redeem.
		Board.Own(s, 1, 1, 3, 5, 15);
		Board.L(s, 1)["numHouses"] = 1;
		Board.L(s, 3)["numHouses"] = 1;
		Board.L(s, 5)["isMortaged"] = true;
		Board.P(s, 1)["money"] = 105;
		Board.At(s, 20);
		Board.Resume(s, 2, 3, 4, 6);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.False(Board.View.canUnmortage);                    // $110 needed
		Assert.Contains("RedeemButton [button, disabled]", Show());
		// The second argument asks to mortgage (true) or redeem (false). Land 1 has a house, so it
		// can't be mortgaged.
		Board.View.sendGame("mortage_unmortage", new MortageRequestCmd(1, true));
		Board.Wait(0.5f);
		Assert.Equal(SinglePlayerServer.ERRCODE_MORTAGE_IMPOSSIBLE, Error("mortage_response"));
		Board.View.sendGame("mortage_unmortage", new MortageRequestCmd(5, true));     // already mortgaged: no second credit
		Board.Wait(0.5f);
		Assert.Equal(SinglePlayerServer.ERRCODE_MORTAGE_IMPOSSIBLE, Error("mortage_response"));
		Board.View.sendGame("mortage_unmortage", new MortageRequestCmd(15, false));   // not mortgaged: nothing to redeem
		Board.Wait(0.5f);
		Assert.Equal(SinglePlayerServer.ERRCODE_MORTAGE_IMPOSSIBLE, Error("mortage_response"));
		Assert.Equal("105", Board.Money(1));
		Board.Click("FinishTurnButton");
		// Dice 2, 3 take robot 1 to the mortgaged land 5, and 4, 6 take robot 2 to cell 10. No
		// rent is charged on the mortgaged land.
		Board.Until(() => Board.Plr(-2).placeIndex == 10);       // robot 1 stopped on the station
		Assert.Equal(5, Board.Plr(-1).placeIndex);
		Assert.Equal(0, Board.Got("pay_rent"));
		Assert.Equal("105", Board.Money(1));
	}

	// Trade

	[Fact]
	public void RobotsRefuseToBreakTheirSetAndCancelSendsNothing()
	{
		JObject s = Board.State();
		// Robot 1 owns all of brown (6, 7, 9), and the human owns only land 1.
		Board.Own(s, -1, 6, 7, 9);
		Board.Own(s, 1, 1);
		Board.At(s, 20);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Board.Click("/2DCanvas/ButtonsCanvas/TradeButton");
		Board.Click("Player1Button");
		Board.Click("CancelButton");
		Assert.False(Board.On(v => v.tradePanel));
		Assert.Equal(0, Sent("offer_trade"));
		Board.Wait(1.1f);
		Board.Click("/2DCanvas/ButtonsCanvas/TradeButton");
		Board.Click("Player1Button");
		// $500 for one of robot 1's brown lands is denied. The land stays robot 1's and the panel
		// allows a new offer.
		Do("click RightHolderImage/ContentImage/TradeLandCard(Clone)", "slide LeftSlider 500");
		Board.Click("OfferButton");
		Board.Until(() => Board.Got("offer_response") == 1);
		Board.Wait(0.2f);
		string screen = Show();
		Assert.Contains("PopupText: Robot 1 " + Texts.inst.get("denied your offer"), screen);
		Assert.Contains("TradePanel/Panel/OfferButton [button]", screen);   // free to offer again
		Assert.Equal(-1, Board.Card(6).ownerID);
	}

	[Fact]
	public void ARobotOffersCashForTheLandItMissesAndEndsItsTurnOnTheAnswer()
	{
		JObject s = Board.State();
		// Sets robot 1's level in the save for this test.
		s["players"][1]["level"] = 1;
		Board.Own(s, -1, 1);
		Board.Own(s, 1, 3);
		s["currentPlayerID"] = -1;
		Board.P(s, -1)["placeIndex"] = 20;
		Board.P(s, -1)["rolled"] = true;
		Board.Resume(s);
		// Robot 1 already rolled on cell 20, so its turn goes straight to an offer for red 2, the
		// land it lacks.
		Board.Until(() => Board.On(v => v.tradePanel) && Board.Got("offer") == 1);
		string screen = Show();
		Assert.Contains("TradePanel/Panel/LeftUsernameHolder: Robot 1", screen);
		Assert.Contains("TradePanel/Panel/AcceptButton [button]", screen);
		Board.Click("AcceptButton");
		Board.Until(() => Board.Got("trade_over") == 1);
		Assert.Equal(-1, Board.Card(3).ownerID);
		// Accepting hands land 3 to robot 1 for $90: 2000 + 90 = 2090.
		Board.Until(() => Board.Money(1) == "2090");
		Board.Until(() => Board.View.currentPlayerID == -2);     // the robot finished its turn
	}

	// Speed dice

	[Fact]
	public void ASmallSpeedDieAddsItsStepsAndAnUnansweredChoiceTakesTheSum()
	{
		JObject s = Board.State();
		s["speedDice"] = true;
		// Two dice of 1 and 2 plus a speed die of 3 move 6 cells in all.
		Board.Resume(s, 1, 2, 3);
		Board.Click("RollButtonImage");
		Board.Until(() => Board.On(v => v.forSalePanel));
		Assert.Equal(6, Board.Plr(1).placeIndex);

		s = Board.State();
		s["speedDice"] = true;
		Board.Resume(s, 2, 5, 6);
		Board.Click("RollButtonImage");
		Board.Until(() => Board.On(v => v.chooseDicePanel));
		// If no choice is made, the choice lapses and the sum 2 + 5 = 7 is used.
		Board.Until(() => Board.On(v => v.forSalePanel), 30);   // nobody chose: the sum
		Assert.Equal(7, Board.Plr(1).placeIndex);
		Assert.False(Board.On(v => v.chooseDicePanel));
		Assert.Equal(Texts.inst.get("YOU ARE IN JAIL"), Board.View.jailPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text);
	}

	// Strategy cards

	[Fact]
	public void AStrategyCardThatCannotBeUsedHasNoGlowAndTakesNoClick()
	{
		JObject s = Board.State();
		s["strategyCards"] = true;
		Board.P(s, 1)["strategyCards"] = new JArray("blue_avoidbankruptcy", "brown_goforward3");
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.strategyCardsHolder));
		// A card that can't be played now shows no glow, while the playable go-forward card does.
		Assert.False(GameObject.Find("StrategyCards/blue_avoidbankruptcy").transform.Find("Glow").gameObject.activeSelf);
		Assert.True(GameObject.Find("StrategyCards/brown_goforward3").transform.Find("Glow").gameObject.activeSelf);
		Board.Click("StrategyCards/blue_avoidbankruptcy/Image");
		Board.Wait(1);
		// Clicking the unplayable card sends no play_strategy_card, and the roll button stays
		// shown.
		Assert.Equal(0, Sent("play_strategy_card"));
		Assert.True(Board.On(v => v.rollButtonImage));
	}

	[Fact]
	public void StrategyCardsJailAPlayerHalveHousePricesAndMoveBackOntoRent()
	{
		JObject s = Board.State();
		s["strategyCards"] = true;
		// Three cards are held and played across three human turns, with the human starting at
		// cell 9.
		Board.P(s, 1)["strategyCards"] = new JArray("red_put_plr_in_jail", "green_house_upgrade_minus50", "brown_goback3");
		Board.Own(s, 1, 1, 3);
		Board.Own(s, -2, 6);
		Board.P(s, 1)["placeIndex"] = 9;
		Board.Resume(s, 1, 2, 4, 6, 1, 2, 4, 6);
		Board.Until(() => Board.On(v => v.strategyCardsHolder));
		Board.Click("StrategyCards/red_put_plr_in_jail/Image");
		Board.Wait(1);
		Board.Click("Pawn Pink");
		Board.Done();
		// Robot 1 is put in jail, at cell 10, and it is still there on the human's next turn.
		Assert.Equal(10, Board.Plr(-1).placeIndex);
		Board.Until(() => Board.On(v => v.strategyCardsHolder), 60); // robot 1 stayed in jail
		Assert.Equal(10, Board.Plr(-1).placeIndex);
		Board.Click("StrategyCards/green_house_upgrade_minus50/Image");
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Board.Wait(1.1f);
		Board.Click("/2DCanvas/ButtonsCanvas/BuildButton");
		Board.Click("Box 02");
		Board.Until(() => Board.Got("build_response") == 1);
		// With the discount card, the $50 house costs $25: 2000 - 25 = 1975.
		Board.Until(() => Board.Money(1) == "1975");             // a $50 house for $25
		Board.Click("BuildSellPanel/Panel/CloseImage");
		Board.Done();
		Board.Until(() => Board.On(v => v.strategyCardsHolder), 60);
		Board.Click("StrategyCards/brown_goback3/Image");
		// Going back three cells from 9 lands on land 6, robot 2's, and its $4 rent leaves 1971.
		Board.Until(() => Board.Got("pay_rent") == 1);           // back to brown 1, robot 2's
		Assert.Equal(6, Board.Plr(1).placeIndex);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.Equal("1971", Board.Money(1));
	}

	// Olympics, trap

	[Fact]
	public void OlympicsDoubleTheNextRentThere()
	{
		JObject s = Board.State();
		Board.Own(s, 1, 3);
		s["chanceCards"] = new JArray("chance_olympics", "chance_dividend");
		Board.P(s, 1)["placeIndex"] = 5;
		// The human's 1 and 2 reach the chance cell at 8, and Box 04 picks land 3. Robot 1's 1 and
		// 2 then land it on land 3, where it pays the doubled rent of 8.
		Board.Resume(s, 1, 2, 1, 2, 4, 6);
		Board.Click("RollButtonImage");
		Board.Until(() => Board.Got("olympics_select") == 1);
		Board.Click("Box 04");
		Board.Until(() => Board.Got("olympics") == 1);
		Board.Done();
		Board.Until(() => Board.Got("pay_rent") == 1);
		Assert.Contains("\"rent\":8,\"isOlympic\":true", Player.Output);
		Board.Wait(0.5f);
		Assert.Contains("RentPanel/Panel/OrangeImage: RENT  $8", Show());
	}

	[Fact]
	public void ATrapMakesItsVictimSkipATurnAndTheNextTrapShowsAgain()
	{
		JObject s = Board.State();
		s["strategyCards"] = true;
		Board.P(s, 1)["strategyCards"] = new JArray("yellow_trap");
		s["chanceCards"] = new JArray("chance_trap", "chance_dividend");
		Board.P(s, 1)["placeIndex"] = 5;
		s["communityCards"] = new JArray("chest_tax_refund", "chest_stock");
		// Dice in turn order: the human reaches cell 8 and sets the trap on land 3, which robot 1
		// walks into. Robot 2 rolls 4 and 6. The human rolls 4 and 5 from 8, and robot 2 rolls 4
		// and 6 again.
		Board.Resume(s, 1, 2, 1, 2, 4, 6, 4, 5, 4, 6);
		Board.Click("RollButtonImage");
		Board.Until(() => Board.Got("trap_bed_select") == 1);
		Board.Click("Box 04");
		Board.Until(() => Board.Got("trap_bed") == 1);
		Assert.True(Field("trap").activeSelf);
		Board.Done();
		Board.Until(() => Board.Got("activate_trap_bed") == 1);  // robot 1 walked into it
		Board.Until(() => Board.On(v => v.rollButtonImage), 60);
		Board.RollToEnd();                                        // 4 + 5: a community card
		Board.Click("FinishTurnButton");
		Board.Until(() => Board.View.currentPlayerID == -1);
		// Robot 1's turn passes without a roll, so it stays on land 3.
		Board.Until(() => Board.View.currentPlayerID == -2);      // its turn skipped: no roll
		Assert.Equal(3, Board.Plr(-1).placeIndex);
		Board.Wait(1.5f);
		Assert.False(Field("trap").activeSelf);                   // opened and removed
		Board.Until(() => Board.On(v => v.strategyCardsHolder), 60);
		Board.Click("StrategyCards/yellow_trap/Image");
		Board.Wait(1);
		// Playing yellow_trap on Box 06 sets a new trap on land 5, and the trap marker is shown
		// again.
		Board.Click("Box 06");
		Board.Until(() => Board.Got("trap_bed") == 2);
		Assert.True(Field("trap").activeSelf);
	}

	// Roulette, immunity, the fast game

	[Fact]
	public void SkippingTheRouletteEndsTheTurnWithoutMoney()
	{
		Board.ToRoulette();
		// Skipping closes the panel at once, and no shot is sent, so the money stays at 2000.
		Board.Click("SkipButton");
		Assert.False(Board.On(v => v.russianRoulettePanel));
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.Equal(0, Board.Got("player_shooted"));
		Assert.Equal("2000", Board.Money(1));
	}

	[Fact]
	public void ImmunityIsRefusedAfterTheRoll()
	{
		JObject s = Board.State();
		Board.P(s, 1)["hasImmunity"] = true;
		Board.At(s, 20);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		// The human has immunity but has already rolled, so the request is refused with
		// ERRCODE_ROLLED.
		Board.View.sendGame("immune_request");
		Board.Wait(0.5f);
		Assert.Equal(SinglePlayerServer.ERRCODE_ROLLED, Error("immune_response"));
		Assert.Equal(0, Board.Got("immunity"));
	}

	[Fact]
	public void AFastSoloGameShowsTheRuleButRunsNoRollTimer()
	{
		JObject s = Board.State();
		s["fastMode"] = true;
		Board.Resume(s);
		Board.Click("InfoButton");
		// In the info menu an active rule's icon is fully opaque, while an inactive one (auction
		// mode) has alpha 100.
		Assert.Equal(255, ((Color32)GameObject.Find("InfoMenu/fastGame").GetComponent<Image>().color).a);
		Assert.Equal(100, ((Color32)GameObject.Find("InfoMenu/auctionMode").GetComponent<Image>().color).a);
		// After 30 seconds of waiting the human still has to roll, and no roll request has been
		// sent.
		Board.Wait(30);
		Assert.True(Board.On(v => v.rollButtonImage));          // online it would have rolled by itself
		Assert.Equal(0, Sent("roll_dices_request"));
	}
}
