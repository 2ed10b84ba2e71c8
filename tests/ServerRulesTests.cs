/*
 * Checks the local server's game rules without a network: each game is started, saved as JSON,
 * edited to a set position, and restored into a new Recorder. handleCommand then acts for player
 * ID 1, whose money is seat 0 of the saved state; Money and L read results back from a fresh save.
 * Recorder keeps only "id command" lines in place of sending messages. Robot turns run on frames,
 * so those tests wait with Player.RunUntil, and each test first starts SoloScene through
 * Harness.Start.
 */
using System;
using System.Collections.Generic;
using FireSocket.Packets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblalin.Server;
using UnityEngine;
using Xunit;
using static Board;

/// The local game server's rules, driven through SinglePlayerController.handleCommand on saved positions.
public class ServerRulesTests
{
	/// Records what the server hands out instead of delivering it.
	class Recorder : SinglePlayerController
	{
		public readonly List<string> sent = new List<string>();
		/// <summary>
		/// The 1500 passed to the base is the starting money that every case below is measured
		/// from.
		/// </summary>
		public Recorder(bool ptp, int players, int robots, bool rentInJail)
			: base(ptp, false, null, players, robots, 1500, rentInJail, true, false, false, false, false, false, 0, 0) { }
		protected override void deliver(int toID, int exceptID, string cmd, Message msg)
		{
			sent.Add(toID + " " + cmd);
		}
	}

	/// A started game with the first player to move, its saved state edited, restored into a fresh server.
	static Recorder Game(Action<JObject> edit, int players = 2, int robots = 0, bool rentInJail = false, bool ptp = true, params int[] dice)
	{
		// The dice are set before startGame, and RollGenerator.random stays set for the restored
		// game too.
		RollGenerator.random = new Board.Dice(dice);
		Recorder first = new Recorder(ptp, players, robots, rentInJail);
		first.startGame();
		JObject state = JObject.Parse(first.save());
		first.leave();
		foreach (JToken p in state["players"])
			p["level"] = 0;
		edit(state);
		Recorder game = new Recorder(ptp, players, robots, rentInJail);
		// The restore loads the edited state into a new controller, and sent is cleared so only
		// what follows is recorded.
		game.restoreGame(JsonConvert.DeserializeObject<GameState>(state.ToString()));
		game.sent.Clear();
		return game;
	}

	static JObject State(SinglePlayerController g) { return JObject.Parse(g.save()); }

	static int Money(SinglePlayerController g, int seat) { return (int)State(g)["players"][seat]["data"]["money"]; }

	static void Place(JObject s, int seat, int place) { s["players"][seat]["data"]["placeIndex"] = place; }

	[Fact]
	public void RentFollowsHousesSetsStationsCompaniesAndItsExceptions()
	{
		Harness.Start("SoloScene");
		var cases = new List<Tuple<string, Action<JObject>, int, bool>> {
			Tuple.Create<string, Action<JObject>, int, bool>("base", s => Own(s, 2, 3), 4, false),
			Tuple.Create<string, Action<JObject>, int, bool>("full set", s => Own(s, 2, 1, 3), 8, false),
			Tuple.Create<string, Action<JObject>, int, bool>("two houses", s => { Own(s, 2, 1, 3); L(s, 3)["numHouses"] = 2; }, 60, false),
			Tuple.Create<string, Action<JObject>, int, bool>("hotel", s => { Own(s, 2, 1, 3); L(s, 3)["hasHotel"] = true; }, 450, false),
			Tuple.Create<string, Action<JObject>, int, bool>("mortgaged", s => { Own(s, 2, 3); L(s, 3)["isMortaged"] = true; }, 0, false),
			Tuple.Create<string, Action<JObject>, int, bool>("owner in jail", s => { Own(s, 2, 3); s["players"][1]["data"]["jailNumTurnsSkip"] = 2; }, 0, false),
			Tuple.Create<string, Action<JObject>, int, bool>("owner in jail, rent in jail", s => { Own(s, 2, 3); s["players"][1]["data"]["jailNumTurnsSkip"] = 2; }, 4, true),
			Tuple.Create<string, Action<JObject>, int, bool>("three stations", s => { Own(s, 2, 5, 15, 25); Place(s, 0, 2); }, 100, false),
			Tuple.Create<string, Action<JObject>, int, bool>("one company", s => { Own(s, 2, 12); Place(s, 0, 9); }, 12, false),
			Tuple.Create<string, Action<JObject>, int, bool>("both companies", s => { Own(s, 2, 12, 28); Place(s, 0, 9); }, 30, false),
		};
		// A roll of 1 + 2 moves the payer three places. The owner, ID 2, sits in seat 1: the payer
		// loses exactly what the owner gains, for example 60 for two houses.
		foreach (var c in cases)
		{
			// Rent in jail is only counted in the case whose last tuple item is true.
			SinglePlayerController g = Game(c.Item2, rentInJail: c.Item4, dice: new[] { 1, 2 });
			g.handleCommand(1, "roll_dices_request", null);
			Assert.True(1500 - c.Item3 == Money(g, 0), c.Item1 + ": payer has " + Money(g, 0));
			Assert.True(1500 + c.Item3 == Money(g, 1), c.Item1 + ": owner has " + Money(g, 1));
		}

		SinglePlayerController immune = Game(s => { Own(s, 2, 3); s["players"][0]["data"]["hasImmunity"] = true; }, dice: new[] { 1, 2 });
		// The immune_request comes before the roll, so landing on the owned land costs nothing and
		// the money stays at 1500.
		immune.handleCommand(1, "immune_request", null);
		immune.handleCommand(1, "roll_dices_request", null);
		Assert.Equal(1500, Money(immune, 0));
	}

	[Fact]
	public void PassingStartPaysTaxesFillTheParkingPotAndBankruptLandsReturnToTheBank()
	{
		Harness.Start("SoloScene");
		// From place 38 a roll of 2 + 3 passes start and stops at 3: 1500 plus 200 gives 1700, and
		// buying the land then costs 60, leaving 1640.
		SinglePlayerController g = Game(s => Place(s, 0, 38), dice: new[] { 2, 3 });
		g.handleCommand(1, "roll_dices_request", null);
		Assert.Equal(1700, Money(g, 0));           // passed start, red2 waits to be bought
		g.handleCommand(1, "buy_land", null);
		Assert.Equal(1640, Money(g, 0));

		g = Game(s => Place(s, 0, 34), players: 3, dice: new[] { 1, 3, 1, 3 });
		// 34 + 1 + 3 = 38; the $100 paid there goes into freeParkingMoney.
		g.handleCommand(1, "roll_dices_request", null);   // tax2 $100
		Assert.Equal(100, (int)State(g)["freeParkingMoney"]);

		g = Game(s => {
			Own(s, 1, 1, 3, 5);
			L(s, 3)["numHouses"] = 2;
			L(s, 5)["isMortaged"] = true;
			s["players"][0]["data"]["money"] = -50;
			s["players"][0]["data"]["rolled"] = true;
			s["players"][0]["data"]["canFinish"] = true;
		}, players: 3);
		g.handleCommand(1, "complete_round", new CompleteRoundRequestCmd(false));
		JObject after = State(g);
		Assert.Equal(new[] { 1 }, after["gameOverOrder"].ToObject<int[]>());
		// The bankrupt player is listed first in gameOverOrder, and players 2 and 3 stay in
		// places.
		Assert.Equal(new[] { 2, 3 }, after["places"].ToObject<int[]>());
		Assert.Equal(2, (int)after["currentPlayerID"]);
		foreach (int l in new[] { 1, 3, 5 })
		{
			// The lands go back to the bank with no owner, no houses and no mortgage.
			Assert.Equal(0, (int)L(after, l)["ownerID"]);
			Assert.Equal(0, (int)L(after, l)["numHouses"]);
			Assert.False((bool)L(after, l)["isMortaged"]);
		}
	}

	[Fact]
	public void RobotsBuyWhenTheyCanAffordItBidUpToTheirLimitAndAnswerOffersByValue()
	{
		Harness.Start("SoloScene");
		SinglePlayerController g = Game(s => { s["currentPlayerID"] = -1; }, robots: 1, ptp: false, dice: new[] { 1, 2 });
		// ID -1 is the robot in seat 1: after a 1 + 2 roll it buys land 3, and 1500 - 60 = 1440.
		Assert.True(Player.RunUntil(() => (int)L(State(g), 3)["ownerID"] == -1, 30));
		Assert.Equal(1440, Money(g, 1));

		g = Game(s => { s["currentPlayerID"] = -1; s["players"][1]["data"]["money"] = 200; }, robots: 1, ptp: false, dice: new[] { 1, 2 });
		// With only $200 the robot lands on 3 but does not buy it, and the turn passes to player 1
		// with no auction.
		Assert.True(Player.RunUntil(() => (int)State(g)["currentPlayerID"] == 1, 30));   // too poor: no buy, no auction
		Assert.Equal(0, (int)L(State(g), 3)["ownerID"]);

		g = Game(s => { s["players"][1]["level"] = 2; Place(s, 0, 3); s["players"][0]["data"]["rolled"] = true; }, robots: 1, ptp: false);
		g.handleCommand(1, "bid_land", new BidLandRequestCmd(10, 3));
		// A level-2 robot answers a bid of 10 on land 3 with a higher bid.
		Assert.True(Player.RunUntil(() => (int)State(g)["bids"]["land3"] > 10, 10));
		g.handleCommand(1, "give_land", new GiveLandRequestCmd(3));
		Assert.Equal(-1, (int)L(State(g), 3)["ownerID"]);
		// After give_land the robot owns the land at 1480, so its winning bid was 20.
		Assert.Equal(1480, Money(g, 1));
		g.handleCommand(1, "bid_land", new BidLandRequestCmd(10, 9));   // brown3, a $100 land: the robot stops at $110
		Player.RunUntil(() => (int)State(g)["currentBidderID"] != -1, 10);
		// Player 1 raises by 20 each time it is its turn to bid, starting at 30, until the robot
		// stops bidding.
		for (int bid = 30; (int)State(g)["currentBidderID"] == 1; bid += 20)
		{
			g.handleCommand(1, "bid_land", new BidLandRequestCmd(bid, 9));
			Player.RunUntil(() => (int)State(g)["currentBidderID"] != -1, 10);
		}
		Assert.Equal(1, (int)L(State(g), 9)["ownerID"]);
		// The robot still wins land 9, at a bid between 100 and 130.
		Assert.InRange((int)State(g)["bids"]["land9"], 100, 130);

		Action<int, int[], bool> offer = (pay, lands, accepted) => {
			SinglePlayerController t = Game(s => Own(s, -1, lands), robots: 1, ptp: false);
			t.handleCommand(1, "offer_trade", new TradeOfferRequestCmd(-1, pay, 0, new int[0], new[] { 3 }));
			// The offer is settled once currentPlayerOffer is null again; ownerID 1 means the
			// robot accepted.
			Assert.True(Player.RunUntil(() => State(t)["currentPlayerOffer"].Type == JTokenType.Null, 10));
			Assert.Equal(accepted ? 1 : -1, (int)L(State(t), 3)["ownerID"]);
		};
		offer(100, new[] { 3 }, true);
		offer(30, new[] { 3 }, false);
		offer(500, new[] { 1, 3 }, false);          // it would break the robot's red set
	}

	[Fact]
	public void RobotsSellAndMortgageToPayOrGoBankrupt()
	{
		Harness.Start("SoloScene");
		Action<JObject> owes = s => {
			Own(s, 2, 37);
			// Seat 2, the robot, starts at place 34; a roll of 1 + 2 puts it on land 37, which
			// owner ID 2 holds with two houses, with only $300 to pay.
			L(s, 37)["numHouses"] = 2;               // $500 rent
			s["currentPlayerID"] = -1;
			Place(s, 2, 34);
			s["players"][2]["data"]["money"] = 300;
		};
		SinglePlayerController g = Game(s => { owes(s); Own(s, -1, 1, 3, 15); L(s, 1)["numHouses"] = 2; L(s, 3)["numHouses"] = 2; },
			players: 3, robots: 1, ptp: false, dice: new[] { 1, 2 });
		Assert.True(Player.RunUntil(() => (int)State(g)["currentPlayerID"] == 1, 30));
		JObject s1 = State(g);
		// Selling the houses on lands 1 and 3 and mortgaging land 15 leaves the robot with 60, and
		// it stays in the game.
		Assert.Equal(60, Money(g, 2));
		Assert.Equal(0, (int)L(s1, 1)["numHouses"] + (int)L(s1, 3)["numHouses"]);
		Assert.True((bool)L(s1, 15)["isMortaged"]);
		Assert.Empty(s1["gameOverOrder"]);

		g = Game(owes, players: 3, robots: 1, ptp: false, dice: new[] { 1, 2 });
		Assert.True(Player.RunUntil(() => (int)State(g)["currentPlayerID"] == 1, 30));
		// Without lands to sell, the same debt puts the robot out, so gameOverOrder holds only -1.
		Assert.Equal(new[] { -1 }, State(g)["gameOverOrder"].ToObject<int[]>());
	}

	[Fact]
	public void RobotsBuildOnTheirSetsAndPayOutOfJailFromLevelOne()
	{
		Harness.Start("SoloScene");
		SinglePlayerController g = Game(s => { s["currentPlayerID"] = -1; s["players"][1]["level"] = 2; Own(s, -1, 1, 3); }, robots: 1, ptp: false, dice: new[] { 1, 3 });
		// A level-2 robot that owns both lands 1 and 3 builds a hotel on each and ends its turn
		// with 800.
		Assert.True(Player.RunUntil(() => (int)State(g)["currentPlayerID"] == 1, 30));
		Assert.True((bool)L(State(g), 1)["hasHotel"] && (bool)L(State(g), 3)["hasHotel"]);
		Assert.Equal(800, Money(g, 1));

		foreach (int level in new[] { 0, 1 })
		{
			// The robot sits on place 10 with three jail turns left and rolls 4 + 6.
			g = Game(s => { s["currentPlayerID"] = -1; s["players"][1]["level"] = level; Place(s, 1, 10); s["players"][1]["data"]["jailNumTurnsSkip"] = 3; },
				robots: 1, ptp: false, dice: new[] { 4, 6 });
			Assert.True(Player.RunUntil(() => (int)State(g)["currentPlayerID"] == 1, 30));
			JToken robot = State(g)["players"][1]["data"];
			// At level 0 it stays at 10 with 2 turns left; at level 1 it gets out and moves 10
			// places to 20, with 0 left.
			Assert.Equal(level == 0 ? 10 : 20, (int)robot["placeIndex"]);
			Assert.Equal(level == 0 ? 2 : 0, (int)robot["jailNumTurnsSkip"]);
		}
	}
}
