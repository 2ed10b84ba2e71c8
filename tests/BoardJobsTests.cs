/*
 * Drives a solo game through the running player and checks each board job from click to result.
 * Board builds a fresh server save with State and edits its JSON through P, L, Own and At. Resume
 * then stores the save as the saved game, reloads SoloScene with a Dice queue and clicks Resume.
 * Tests click screen paths and wait with Until, either on panels becoming active or on Got's
 * counts of server messages received. Results are read back from the view's cards, players and
 * money labels. Every ranged draw takes the next queued die, so tests list dice in the order the
 * rolls happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblalin.Model;
using Oblalin.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// The board's tests: a game state written here and resumed through SoloScene, dice in a given order, the screen.
public static class Board
{
	/// Dice (and other draws) in the order given, then random; shuffles keep the order.
	public class Dice : System.Random
	{
		/// <summary>
		/// Filled once by the constructor in the given order; an empty queue leaves every ranged
		/// draw to System.Random.
		/// </summary>
		readonly Queue<int> values;
		public Dice(params int[] v) { values = new Queue<int>(v); }
		/// <summary>
		/// A dequeued value ignores min and max, so a test must list only values the draw can take.
		/// Dice(2, 3) makes the next two ranged draws 2 and 3, and later ones fall back to random.
		/// </summary>
		public override int Next(int min, int max) { return values.Count > 0 ? values.Dequeue() : base.Next(min, max); }
		/// <summary>
		/// Answers every single-bound draw with the top of its range and never touches the queue.
		/// </summary>
		public override int Next(int max) { return max - 1; }
	}

	/// <summary>
	/// Null until a scene has set the locator's view, which is why On checks it first.
	/// </summary>
	public static MonopolyScene View { get { return ModelLocator.getInstance().view; } }

	/// A new game's state as the server saves it: the human (1) to play, easy robots -1, -2, ...
	public static JObject State(int players = 3, int money = 2000, bool rentInJail = false)
	{
		Harness.Start("SoloScene");
		// An empty queue: ranged draws stay random while the new game is built.
		RollGenerator.random = new Dice();
		SinglePlayerServer.soloPlayerName = "Player";
		// One level per robot, players - 1 of them, all left at 0; players below 1 gives a
		// negative array size and throws.
		SinglePlayerServer.robotLevels = new int[players - 1];
		var spc = new SinglePlayerController(false, false, null, players, players - 1, money, rentInJail, true, false, false, false, false, false, 0, 0);
		// The game is started and left before save, so the JSON returned is a whole saved game
		// that tests then edit as a JObject.
		spc.startGame();
		spc.leave();
		return JObject.Parse(spc.save());
	}

	/// <summary>
	/// Matches the player entry by id and returns its data object; First throws when no player has
	/// that id.
	/// </summary>
	public static JObject P(JObject s, int id) { return (JObject)s["players"].First(p => (int)p["id"] == id)["data"]; }
	/// <summary>
	/// Property entries are keyed "land" plus the board index, so L(s, 3) is the entry whose id is
	/// "land3".
	/// </summary>
	public static JObject L(JObject s, int land) { return (JObject)s["properties"].First(p => (string)p["id"] == "land" + land); }
	/// <summary>
	/// Sets only ownerID on each listed land; houses and mortgage stay as saved, and an empty list
	/// changes nothing.
	/// </summary>
	public static void Own(JObject s, int id, params int[] lands) { foreach (int l in lands) L(s, l)["ownerID"] = id; }

	/// The human stands on the land, rolled: the turn goes on from there.
	public static void At(JObject s, int land) { P(s, 1)["placeIndex"] = land; P(s, 1)["rolled"] = true; }

	/// SoloScene's Resume on the state; the dice come in the order given.
	public static void Resume(JObject s, params int[] dice)
	{
		// The edited state overwrites the saved game that the Resume button restores.
		PlayerPrefs.SetString("savedGame1", s.ToString(Formatting.None));
		Player.LoadScene("SoloScene");
		// Installed after the scene load and just before the click, so the queued dice feed the
		// resumed game's rolls.
		RollGenerator.random = new Dice(dice);
		Click("ResumeButton");
		// Returns only once the board has handled a restore_player message from the server.
		Until(() => Got("restore_player") > 0);
	}

	/// How many times the board has handled this server message.
	public static int Got(string cmd) { return Player.Output.Split("Receiving: " + cmd + " data").Length - 1; }

	/// <summary>
	/// True when the view exists, the selected part is set and it is active together with all its
	/// parents. The selector runs twice.
	/// </summary>
	public static bool On(Func<MonopolyScene, GameObject> part) { return View != null && part(View) != null && part(View).activeInHierarchy; }

	/// <summary>
	/// Plays for up to secs seconds, 60 by default. On timeout it fails the test with a dump of the
	/// screen so the stuck state can be seen.
	/// </summary>
	public static void Until(Func<bool> done, float secs = 60) { if (!Player.RunUntil(done, secs)) Assert.Fail("timed out; screen:\n" + Harness.Show()); }

	/// <summary>
	/// The condition never becomes true, so the player always runs for the full time.
	/// </summary>
	public static void Wait(float secs) { Player.RunUntil(() => false, secs); }

	public static void Click(string path)
	{
		// The command's reply is checked so that a missing or inactive object fails here rather
		// than in a later Until.
		string o = Player.Command("click " + path);
		Assert.DoesNotContain("no such object", o);
		Assert.DoesNotContain("not active", o);
	}

	/// <summary>
	/// Looks up the card with the same "land" + index id that L uses on the save.
	/// </summary>
	public static CardVO Card(int land) { return View.getPropertyCardByID("land" + land); }

	public static PlayerVO Plr(int id) { return View.getPlayerByID(id); }

	/// A player's money as the players panel shows it.
	public static string Money(int id) { return View.playerViews[Plr(id).viewID].transform.Find("MoneyText").GetComponent<Text>().text; }

	/// A new game whose first roll (2 and 3) takes the human to the roulette cell.
	public static void ToRoulette()
	{
		// A new game with its robots at default levels and $2000 each.
		JObject s = State();
		// Starting at cell 31, the queued 2 and 3 move the human five cells.
		P(s, 1)["placeIndex"] = 31;
		Resume(s, 2, 3);
		Click("RollButtonImage");
		Until(() => On(v => v.russianRoulettePanel));
	}

	/// Roll, then wait until the turn can be finished.
	public static void RollToEnd() { Click("RollButtonImage"); Until(() => On(v => v.finishTurnButton)); }

	public static void Done()
	{
		// Waits first, so callers can use this straight after an action whose results are still
		// arriving.
		Until(() => On(v => v.finishTurnButton));
		Click("FinishTurnButton");
	}
}

/// The jobs on the board, one each, in a solo game through the player.
public class BoardJobsTests
{
	/// <summary>
	/// After Calc keys 2, 0 and Enter the bid reads $20. Got then reaches 3 player_bid messages:
	/// the human's 20 and one from each robot. A final bid of 45 costs 2000 - 45 = 1955.
	/// </summary>
	[Fact]
	public void DeclinedLandGoesToAuctionBidsByCalculatorAndSliderRobotsBidWinnerPaysAndOwns()
	{
		JObject s = Board.State();
		Board.At(s, 3);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.forSalePanel));
		Board.Click("/2DCanvas/ForSalePanel/Panel/AuctionButton");
		Board.Click("AuctionPanel/Panel/CalcImage");
		Do("wait 0.1", "click Calc/Buttons/2", "click Calc/Buttons/0", "click Calc/Buttons/Enter");
		Assert.Contains("BidImage/Text: $20", Show());
		Board.Click("BidButton");
		Board.Until(() => Board.Got("player_bid") == 3);  // the robots bid 30 and 40
		string screen = Show();
		Assert.Contains("BidListItem1/LabelText: Robot 2 - $40", screen);
		Assert.Contains("BidListItem2/LabelText: Robot 1 - $30", screen);
		Assert.Contains("BiddingPlayerItem/LabelText: Player is bidding", screen);
		Do("slide BidSlider 45");
		Assert.Contains("BidImage/Text: $45", Show());
		Board.Click("BidButton");
		Board.Until(() => Board.On(v => v.finishTurnButton));   // both robots folded
		Assert.Equal(1, Board.Card(3).ownerID);
		Assert.Equal("1955", Board.Money(1));
	}

	/// <summary>
	/// Box NN is the cell for land NN - 1 here, so Box 02 is land 1 and Box 04 is land 3. Two $50
	/// houses take 2000 to 1900, and selling one gives back 25, making 1925.
	/// </summary>
	[Fact]
	public void BuildAndSellHousesEvenlyFromThePanelAndBoardClicks()
	{
		JObject s = Board.State();
		Board.Own(s, 1, 1, 3);
		Board.At(s, 20);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Board.Click("/2DCanvas/ButtonsCanvas/BuildButton");
		Assert.Contains("BuildSellPanel/Panel/TitleText: BUILDING", Show());
		Board.Click("Box 02");
		// The play_options count includes the one already received on resume, so 2 means the first
		// build was answered.
		Board.Until(() => Board.Got("play_options") == 2);
		Board.Click("Box 02");                 // a second house there would be uneven
		Board.Click("Box 04");
		Board.Until(() => Board.Got("play_options") == 3);
		// Leaves time for any late build_response, so the refused click can be seen to have
		// produced none.
		Board.Wait(1);
		Assert.Equal(2, Board.Got("build_response"));
		Assert.Equal(1, ((LandVO)Board.Card(1)).numHouses);
		Assert.Equal(1, ((LandVO)Board.Card(3)).numHouses);
		Assert.Equal(1, GameObject.Find("/Board/Houses/HCell 02").transform.childCount);
		Assert.Equal("1900", Board.Money(1));
		Board.Click("BuildSellPanel/Panel/CloseImage");
		// The pause comes between closing the panel and clicking the next button, as in the other
		// tests.
		Board.Wait(1.1f);
		Board.Click("/2DCanvas/ButtonsCanvas/SellButton");
		Assert.Contains("BuildSellPanel/Panel/TitleText: SELLING", Show());
		Board.Click("Box 04");
		Board.Until(() => Board.Got("sell_response") == 1);
		Assert.Equal(0, ((LandVO)Board.Card(3)).numHouses);
		Assert.Equal("1925", Board.Money(1));
	}

	/// <summary>
	/// Mortgaging land 5 pays 100, taking 2000 to 2100. Redeeming it costs 110, bringing the money
	/// to 1990.
	/// </summary>
	[Fact]
	public void MortgageAndRedeemForOneHundredTenPercent()
	{
		JObject s = Board.State();
		Board.Own(s, 1, 5);
		Board.At(s, 20);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		// The click goes through, but no warning text appears.
		Board.Click("/2DCanvas/ButtonsCanvas/BuildButton");       // disabled: no full set, no click
		Assert.DoesNotContain("You must own all properties", Show());
		Board.Click("/2DCanvas/ButtonsCanvas/MortgageButton");
		Board.Click("Box 06");
		Board.Until(() => Board.Got("mortage_response") == 1);
		Assert.True(Board.Card(5).isMortaged);
		Assert.Equal("2100", Board.Money(1));
		Board.Click("MortgageRedeemPanel/Panel/CloseImage");
		Board.Wait(1.1f);
		Board.Click("/2DCanvas/ButtonsCanvas/RedeemButton");
		Board.Click("Box 06");
		Board.Until(() => Board.Got("mortage_response") == 2);
		Assert.False(Board.Card(5).isMortaged);
		Assert.Equal("1990", Board.Money(1));
	}

	/// <summary>
	/// Player1Button picks robot 1, as Player2Button shows Robot 2. The left holder is the human's
	/// side, and the right holder is the robot's. Giving land 1 and $100 for land 6 and $37 leaves
	/// 2000 - 100 + 37 = 1937, and the robot has 2063.
	/// </summary>
	[Fact]
	public void TradeLandsAndCashBothWaysWithAPickedRobotWhoAccepts()
	{
		JObject s = Board.State();
		Board.Own(s, 1, 1);
		Board.Own(s, -1, 6);
		Board.At(s, 20);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Board.Click("/2DCanvas/ButtonsCanvas/TradeButton");
		Assert.Contains("TradeButtons/Player2Button: Robot 2", Show());
		Board.Click("Player1Button");
		Board.Click("LeftHolderImage/ContentImage/TradeLandCard(Clone)");
		Board.Click("RightHolderImage/ContentImage/TradeLandCard(Clone)");
		// A Do step types 3, 7 on the right calculator after a short wait, once the calculator has
		// opened.
		Do("slide LeftSlider 120", "click RightCash/CalcImage", "wait 0.1", "click RightCalc/Buttons/3", "click RightCalc/Buttons/7", "click RightCalc/Buttons/Enter");
		string panel = Show();
		Assert.Contains("LeftCash/ValueText:   $100", panel);   // cash in steps of 50
		Assert.Contains("RightCash/ValueText:   $37", panel);   // a typed amount stays as typed
		Board.Click("OfferButton");
		Board.Until(() => Board.Got("trade_over") == 1);
		Board.Wait(0.5f);
		string screen = Show();
		Assert.Contains("TradePanel/Panel/OKButton [button]", screen);
		Assert.Contains("RightHolderImage/ContentImage/TradeLandCard(Clone)/PriceText: $80", screen);
		Assert.Equal(-1, Board.Card(1).ownerID);
		Assert.Equal(1, Board.Card(6).ownerID);
		Assert.Equal("1937", Board.Money(1));
		Assert.Equal("2063", Board.Money(-1));
		Board.Click("TradePanel/Panel/OKButton");
		Assert.False(Board.On(v => v.tradePanel));
		Board.Wait(1.1f);
		// The second offer is $1000 for land 1, now robot 1's. Accepting it takes the human from
		// 1937 to 937.
		Board.Click("/2DCanvas/ButtonsCanvas/TradeButton");    // $1000 for red 1 back: more than the money left after it
		Board.Click("Player1Button");
		Board.Click("RightHolderImage/ContentImage/TradeLandCard(Clone)");
		Do("slide LeftSlider 1000");
		Board.Click("OfferButton");
		Board.Until(() => Board.Got("trade_over") == 2);
		Board.Wait(0.5f);
		Assert.Contains("LeftCash/ValueText:   $1000", Show());
		Assert.Equal("937", Board.Money(1));
	}

	/// <summary>
	/// Lands 5 and 25 are both the human's. Starting on 5, Box 26 picks land 25 as the travel
	/// target.
	/// </summary>
	[Fact]
	public void TravelBetweenOwnStations()
	{
		JObject s = Board.State();
		Board.Own(s, 1, 5, 25);
		Board.At(s, 5);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.travelButton));
		Board.Click("TravelButton");
		Assert.Contains("TravelPanel/Panel/TitleText: TRAVEL", Show());
		Board.Click("Box 26");
		Board.Until(() => Board.Got("goto_land") == 1);
		Board.Wait(1);
		// After the move the travel button and panel are both gone, so the travel can't be
		// repeated in the same turn.
		Assert.Equal(25, Board.Plr(1).placeIndex);
		Assert.False(Board.On(v => v.travelButton));
		Assert.False(Board.On(v => v.travelPanel));
	}

	[Fact]
	public void SpeedDiceSixLetsThePlayerChooseADie()
	{
		JObject s = Board.State();
		s["speedDice"] = true;
		// The dice queue is 2, 5 and then a 6 on the speed die, which asks for a choice.
		Board.Resume(s, 2, 5, 6);
		Board.Click("RollButtonImage");
		Board.Until(() => Board.On(v => v.chooseDicePanel));
		Assert.Contains("ChooseDicePanel/Panel/TitleText: CHOOSE DICE", Show());
		Board.Click("ChooseDicePanel/Panel/Dice2");
		Board.Until(() => Board.On(v => v.forSalePanel));
		// Dice2 shows the 5, and it moves the human from the start to land 5, not the sum 7.
		Assert.Equal(5, Board.Plr(1).placeIndex);
		Assert.False(Board.On(v => v.chooseDicePanel));
	}

	[Fact]
	public void StrategyCardsShowAndOneIsPlayedOnAPlayer()
	{
		JObject s = Board.State();
		s["strategyCards"] = true;
		// The two cards are written straight into the human's data, so the strategy holder shows
		// them from the first turn.
		Board.P(s, 1)["strategyCards"] = new JArray("purple_steal", "brown_goforward3");
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.strategyCardsHolder));
		string screen = Show();
		Assert.Contains("StrategyCards/purple_steal/Text: " + Texts.inst.get("purple_steal"), screen);
		Assert.Contains("StrategyCards/brown_goforward3/Text: " + Texts.inst.get("brown_goforward3"), screen);
		Board.Click("StrategyCards/purple_steal/Image");
		Board.Wait(1);
		// Pawn Pink is robot 1's pawn, and stealing from it moves $250: the human has 2250 and
		// robot 1 has 1750.
		Board.Click("Pawn Pink");
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.Equal("2250", Board.Money(1));
		Assert.Equal("1750", Board.Money(-1));
		Assert.Contains("\"cardID\":\"purple_steal\"", Player.Output);
	}

	[Fact]
	public void WheelOfFortuneSpinsToTheServersResult()
	{
		JObject s = Board.State();
		Board.P(s, 1)["placeIndex"] = 28;
		// The queued 2 and 3 move the human five cells from 28.
		Board.Resume(s, 2, 3);
		Board.Click("RollButtonImage");
		// The spin is only clicked after the server's wheel_please message, and both conditions
		// are checked together.
		Board.Until(() => Board.On(v => v.wheelOfFortunePanel) && Board.Got("wheel_please") == 1);
		Board.Wait(0.1f);
		Board.Click("SpinButton");
		Board.Until(() => Board.Got("player_wheeled") == 1);
		Board.Until(() => GameObject.Find("CenterWinImage") != null || GameObject.Find("EdgeWinImage") != null, 10);
		// A rotated wheel shows the spin animation ran to the server's result rather than staying
		// at rest.
		Assert.NotEqual(0f, Board.View.wheelOfFortuneController.GetComponent<RectTransform>().eulerAngles.z);
		Board.Until(() => Board.On(v => v.finishTurnButton) && !Board.On(v => v.wheelOfFortunePanel));
	}

	[Fact]
	public void RussianRouletteTakesAtMostFiveBulletsEachRaisingTheWinAndShoots()
	{
		// With no bullets loaded the win is $100. Loading barrels 1 to 4 raises it to 200, 400,
		// 700 and 1000 in that order.
		Board.ToRoulette();
		Assert.Contains("WinAmountText: Win Amount: $100", Show());
		string[] wins = { "200", "400", "700", "1000" };
		for (int i = 0; i < 4; i++)
		{
			Board.Click("Barrel" + (i + 1) + "/HitArea");
			Assert.Contains("WinAmountText: Win Amount: $" + wins[i], Show());
		}
		Board.Click("Barrel5/HitArea");                          // a sixth bullet is refused
		Assert.False(GameObject.Find("Barrel/Barrel5").GetComponent<Image>().enabled);
		Assert.Contains("WinAmountText: Win Amount: $1000", Show());
		Board.Click("Barrel2/HitArea");                          // unloading one lowers the win
		Assert.Contains("WinAmountText: Win Amount: $700", Show());
		Board.Click("ShootButton");
		Board.Until(() => Board.Got("player_shooted") == 1);
		// The outcome comes from the server's reply. Survival pays the $700 win, giving 2700,
		// while a death leaves 2000.
		bool alive = Player.Output.Contains("\"isAlive\":true,\"numBullets\":\"110110\"");
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.Equal(alive ? "2700" : "2000", Board.Money(1));
	}

	[Fact]
	public void TornadoHitsTheChosenLandsHouse()
	{
		JObject s = Board.State();
		// Robot 1 owns lands 1 and 3 with two houses each, so the tornado has a choice of target.
		Board.Own(s, -1, 1, 3);
		Board.L(s, 1)["numHouses"] = 2;
		Board.L(s, 3)["numHouses"] = 2;
		// The chance deck is drawn in this order, so the first chance card drawn is the tornado.
		s["chanceCards"] = new JArray("chance_tornado", "chance_dividend");
		Board.P(s, 1)["placeIndex"] = 5;
		// From cell 5 the queued 1 and 2 take the human to the chance cell at 8.
		Board.Resume(s, 1, 2);
		Board.Click("RollButtonImage");
		Board.Until(() => Board.Got("tornado_please") == 1);
		Assert.Equal(Texts.inst.get("chance_tornado"), GameObject.Find("/LuckCardAnimation/TextCanvas/Text").GetComponent<Text>().text);
		Board.Click("Box 04");
		Board.Until(() => Board.Got("tornado") == 1);
		Board.Wait(1);
		Assert.Equal(1, ((LandVO)Board.Card(3)).numHouses);
		// Only the chosen land, 3, loses a house, while land 1 keeps its two.
		Assert.Equal(2, ((LandVO)Board.Card(1)).numHouses);
	}

	[Fact]
	public void ImmunityFromAChanceCardUsedWithTheButtonSavesTheRent()
	{
		JObject s = Board.State();
		Board.Own(s, -1, 11);
		s["chanceCards"] = new JArray("chance_immunity", "chance_dividend");
		Board.P(s, 1)["placeIndex"] = 5;
		// Dice in turn order: 1 and 2 take the human from 5 to 8, where the immunity card is
		// drawn. The robots then roll 4 and 6 each. Another 1 and 2 take the human from 8 to 11,
		// robot 1's land.
		Board.Resume(s, 1, 2, 4, 6, 4, 6, 1, 2);
		Board.RollToEnd();
		Board.Until(() => Board.On(v => v.immunityButton));
		// The immunity button can't be used in the turn in which the card was drawn, only from the
		// next turn on.
		Assert.False(Board.View.immunityButton.GetComponent<Button>().interactable);
		Board.Click("FinishTurnButton");
		Board.Until(() => Board.On(v => v.rollButtonImage));
		Assert.True(Board.View.immunityButton.GetComponent<Button>().interactable);
		Board.Click("ImmunityButton");
		Board.Until(() => Board.Got("immunity") == 1);
		Board.RollToEnd();
		Assert.Equal(11, Board.Plr(1).placeIndex);
		Assert.Equal("2000", Board.Money(1));
		// No rent was paid on land 11, so the money stays at 2000.
		Assert.Equal(0, Board.Got("pay_rent"));
	}

	[Fact]
	public void OptionsInfoMenuLandCardAndInventory()
	{
		JObject s = Board.State();
		Board.Own(s, -1, 1, 12);
		Board.Resume(s, 4, 6);
		Assert.Contains("[Audio] my_turn", Player.Output);
		bool music = SoundUtils.instance.hasMusic, mute = SoundUtils.instance.isMute;
		Board.Click("OptionsButton");
		// The music cue is heard only when music is switched on, so its presence must match
		// !music.
		Assert.Equal(!music, Player.Command("click MusicToggleButton").Contains("[Audio] music"));
		Assert.NotEqual(music, SoundUtils.instance.hasMusic);
		// disabledMusic stores 1 when music was on and has just been turned off.
		Assert.Equal(music ? 1 : 0, PlayerPrefs.GetInt("disabledMusic"));
		Board.Click("OptionsButton");
		Assert.Equal(music, Player.Command("click MusicToggleButton").Contains("[Audio] music"));
		Board.Click("OptionsButton");
		Board.Click("FXToggleButton");
		Assert.NotEqual(mute, SoundUtils.instance.isMute);
		// Records the output length so that only output after the FX toggle is checked for audio.
		int heard = Player.Output.Length;
		Board.RollToEnd();
		Assert.DoesNotContain("[Audio]", Player.Output.Substring(heard));
		int w = UnityEngine.Screen.width, h = UnityEngine.Screen.height;
		// 800 by 480 is a 5:3 screen. Switching the view twice must return to the first camera
		// state with the 3D camera at x 0.3.
		UnityEngine.Screen.SetResolution(800, 480, false);  // on a 5:3 screen the 3D camera stands 0.3 to the side, however often the view comes back
		Board.Click("ViewButton");
		bool flat = GameObject.Find("/2D Camera") != null;
		Board.Click("OptionsButton");
		Board.Click("ViewButton");
		Assert.NotEqual(flat, GameObject.Find("/2D Camera") != null);
		Assert.Equal(0.3f, GameObject.Find("/Main Camera").transform.position.x, 3);
		// The old resolution is restored before the info menu checks.
		UnityEngine.Screen.SetResolution(w, h, false);
		Board.Click("InfoButton");
		Board.Click("InfoMenu/fastGame");
		Assert.Contains("InfoMenu/Subtext: " + Texts.inst.get("Fast game"), Show());
		Board.Click("InfoButton");
		// Box 02 is land 1, which shows a price of $60 and rent of $2.
		Board.Click("Box 02");
		string screen = Show();
		Assert.Contains("LandInfoPanel/Panel/TitleText: " + Texts.inst.get("Regular price is") + " $60", screen);
		Assert.Contains("LandInfoPanel/Panel/LandCard/RentText: RENT $2", screen);
		Board.Click("LandInfoPanel/Panel/CloseImage");
		// PlayerB opens robot 1's inventory, holding land 1 and company 12.
		Board.Click("PlayerB");
		screen = Show();
		Assert.Contains("InventoryPanel/TitleText: Robot 1", screen);
		Assert.Contains("InventoryPanel/List/ContentImage/TradeLandCard(Clone)/PriceText: $60", screen);
		Assert.Equal("lamp", GameObject.Find("TradeCompanyCard(Clone)/IconImage").GetComponent<Image>().sprite.name);
	}

	/// <summary>
	/// Only the tutorial's direct children are scanned, and activeSelf ignores the parents, so a
	/// step counts as shown even if the tutorial itself were hidden.
	/// </summary>
	static bool Help(string id)
	{
		foreach (Transform t in Board.View.tutorial.transform)
			if (t.name == id && t.gameObject.activeSelf) return true;
		return false;
	}

	/// <summary>
	/// Offers $200 of the human's cash for the robot's only land card. It then waits for the OK
	/// button that follows the answer and closes the panel with it.
	/// </summary>
	static void Trade(string robotButton)
	{
		Board.Click("/2DCanvas/ButtonsCanvas/TradeButton");
		Board.Click(robotButton);
		Do("slide LeftSlider 200", "click RightHolderImage/ContentImage/TradeLandCard(Clone)");
		Board.Click("OfferButton");
		Board.Until(() => Board.On(v => v.tradePanel) && Show().Contains("TradePanel/Panel/OKButton [button]"));
		Board.Click("TradePanel/Panel/OKButton");
	}

	[Fact]
	public void TutorialFromTheRulesSceneFollowsTheScriptedDice()
	{
		// Starting from the rules scene, the tutorial runs on scripted dice and ignores any Dice
		// queue.
		Harness.Start("RulesScene");
		Board.Click("TutorialButton");
		Board.Until(() => Board.View != null && Board.View.tutorialMode && Help("Welcome"));
		Assert.False(Board.On(v => v.rollButtonImage));
		Board.Click("Welcome/Button");
		Assert.True(Help("Players"));
		Board.Click("Players/Button");
		Assert.True(Help("RollDice"));
		Board.Click("RollButtonImage");
		Board.Until(() => Board.On(v => v.forSalePanel));
		Assert.Equal(6, Board.Plr(1).placeIndex);                // 2 + 4: brown 1
		Board.Click("BuyButton");
		Board.Done();
		// The tutorial reaches TradeOpen only after both robots have played; robot 1 holds land 7
		// and robot 2 holds land 9.
		Board.Until(() => Help("TradeOpen"), 60);                // the robots bought brown 2 and 3
		Assert.Equal(-1, Board.Card(7).ownerID);
		Assert.Equal(-2, Board.Card(9).ownerID);
		Board.Wait(1.1f);
		Trade("Player1Button");
		Board.Until(() => Help("TradeOpen2"));
		Board.Wait(1.1f);
		Trade("Player2Button");
		Board.Until(() => Help("BuildPlease"));
		Board.Wait(1.1f);
		Board.Click("/2DCanvas/ButtonsCanvas/BuildButton");
		// Lands 6, 7 and 9 each get a house, then land 6 gets a second, which gives 4 build
		// responses.
		foreach (string box in new[] { "Box 07", "Box 08", "Box 10", "Box 07" })
		{
			Board.Click(box);
			Board.Wait(0.5f);
		}
		Board.Until(() => Board.Got("build_response") == 4);
		Board.Wait(0.5f);
		Board.Click("BuildSellPanel/Panel/CloseImage");
		Assert.True(Help("RollDice2"));
		Board.Click("RollButtonImage");
		Board.Until(() => Board.On(v => v.forSalePanel) && Help("BuyLand"));
		// From land 6 the next roll takes the human to land 11. The auction button is disabled
		// there.
		Assert.Equal(11, Board.Plr(1).placeIndex);               // 1 + 4: a $100 land
		Assert.Contains("AuctionButton [button, disabled]", Show());
		Board.Click("BuyButton");
		Board.Until(() => Help("TurnOver") && Board.On(v => v.finishTurnButton));
		Board.Click("FinishTurnButton");
		// Finishing the turn closes the last tutorial step.
		Board.Until(() => !Help("TurnOver"));
	}

	[Fact]
	public void TutorialOfferedOnTheFirstStart()
	{
		// A first start from the init scene: picking English brings up the tutorial offer.
		Harness.Start("InitScene");
		Board.Click("en");
		Assert.Contains("PopupText: " + Texts.inst.get("It seems you are new. Would you like to start the tutorial?"), Show());
		Board.Click("PopupButton0");
		Board.Until(() => Board.View != null && Board.View.tutorialMode && Help("Welcome"));
		// The offer is remembered in PlayerPrefs once it has been accepted.
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialOffered"));
		Board.Click("Welcome/Button");
		Board.Click("Players/Button");
		Board.Click("RollButtonImage");
		Board.Until(() => Board.On(v => v.forSalePanel));
		Assert.Equal(6, Board.Plr(1).placeIndex);
	}

	[Fact]
	public void AchievementShowsInTheGameCountsInMyAchievementsAndOwesCoins()
	{
		// This test builds the save through the menus rather than with State: two robots, three
		// players, then exit and accept.
		Harness.Start("SoloScene");
		PlayerPrefs.SetString("selLang", "en");
		Do("slide RobotsSlider 2");
		Board.Click("3Players");
		Board.Click("StartButton");
		Board.Until(() => Board.On(v => v.rollButtonImage));
		Board.Click("ExitButton");
		Board.Click("PopupButton0");                             // leaving saves the game
		JObject s = JObject.Parse(PlayerPrefs.GetString("savedGame1"));
		// The human holds all of brown (6, 7, 9) and red 1; robot 1 holds red 2, land 3.
		Board.Own(s, 1, 1, 6, 7, 9);
		Board.Own(s, -1, 3);
		Board.At(s, 20);
		// The XP is set so the award can be checked as 900 + 250 = 1150.
		PlayerPrefs.SetInt("xp", 900);
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Board.Click("/2DCanvas/ButtonsCanvas/TradeButton");
		Board.Click("Player1Button");
		Do("slide LeftSlider 150", "click RightHolderImage/ContentImage/TradeLandCard(Clone)");
		// Accepting $150 for land 3 completes the red set, which is the human's second full set.
		Board.Click("OfferButton");                              // red 2 makes the second full set
		Board.Until(() => Board.View.achievementsHolder.transform.childCount > 0);
		string screen = Show();
		Assert.Contains("AchievementItem/Text: " + Texts.inst.get("monopoly_2_colors"), screen);
		Assert.Contains("AchievementItem/XPText: + 250", screen);
		Assert.Contains("AchievementItem/CashIconText: + 5", screen);
		Assert.Equal(1150, PlayerPrefs.GetInt("xp"));
		// The five coins are only recorded as owed in coins_to_give.
		Assert.Equal(5, PlayerPrefs.GetInt("coins_to_give"));
		Board.Wait(0.1f);
		Board.Click("AchievementItem/CloseImage");
		Board.Click("TradePanel/Panel/OKButton");
		Board.Click("ExitButton");
		Board.Click("PopupButton0");
		Board.Wait(1);
		Board.Click("AchievementsButton");
		screen = Show();
		// The achievements screen counts 1 of 32 after the game is left, and the new item is
		// listed.
		Assert.Contains("MyAchievementsPanel/TotalProgressText: " + Texts.inst.get("completed") + " 1/32", screen);
		Assert.Contains("MyAchievementItem(Clone)/Text: " + Texts.inst.get("monopoly_2_colors"), screen);
	}
}
