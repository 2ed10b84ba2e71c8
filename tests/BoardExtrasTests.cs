/*
 * Tests strategy cards, the auction card, immunity, the online fast-game timers and achievements,
 * mostly by resuming solo games from edited saved states. A typical test takes Board.State,
 * changes players, lands or the human's hand through Board.P, Board.L, Board.Own and Board.At, and
 * calls Board.Resume. It then waits on board views or received messages with Board.Until and
 * asserts on money, places, message counts and screen text. Player 1 is the human and negative ids
 * are robots. The online test instead logs in, creates a room, lets a Raw rival join and swaps the
 * static RollGenerator.random. The achievement tests also use PlayerPrefs and the web site.
 */
using FireSocket.Packets;
using Newtonsoft.Json.Linq;
using Oblalin.server;
using Oblalin.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// The rules under strategy cards, the roulette, immunity and achievements, in solo games through the player
/// (the jobs themselves: BoardJobsTests).
public class BoardExtrasTests
{
	/// The state with strategy cards on and the human holding these.
	static JObject Hand(params string[] cards)
	{
		JObject s = Board.State();
		// Hand sets both the game-wide flag and player 1's card list, and returns the state
		// unresumed, so a test can keep editing it before Board.Resume.
		s["strategyCards"] = true;
		Board.P(s, 1)["strategyCards"] = new JArray(cards);
		return s;
	}

	static void Play(string card)
	{
		// The card's Image is clicked only once the holder view is on, so Play can be called right
		// after Resume.
		Board.Until(() => Board.On(v => v.strategyCardsHolder));
		Board.Click("StrategyCards/" + card + "/Image");
	}

	// Strategy cards

	[Fact]
	public void AvoidBankruptcyGlowsOnlyInDebtAndBringsTheMoneyToOneDollar()
	{
		JObject s = Hand("blue_avoidbankruptcy");
		// A negative balance is the debt case in which the card's Glow child must be active; from
		// -50, playing the card must leave exactly 1.
		Board.P(s, 1)["money"] = -50;
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.strategyCardsHolder));
		Assert.True(GameObject.Find("StrategyCards/blue_avoidbankruptcy/Glow").activeSelf);
		Play("blue_avoidbankruptcy");
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.Equal("1", Board.Money(1));
		Assert.Contains("FinishTurnButton: DONE", Show());
	}

	[Fact]
	public void SwapPlacesMovesBothAndTheCardPlayerLandsThere()
	{
		JObject s = Hand("brown_swap_place_with_other_player");
		Board.P(s, 1)["placeIndex"] = 5;
		Board.P(s, -1)["placeIndex"] = 16;
		Board.Resume(s);
		Play("brown_swap_place_with_other_player");
		// The card then waits for a target. Clicking the pink pawn picks the other player, and the
		// assertions show that player -1 is the one that moves to 5.
		Board.Wait(1);
		Board.Click("Pawn Pink");
		Board.Until(() => Board.On(v => v.forSalePanel));
		Assert.Equal(16, Board.Plr(1).placeIndex);
		Assert.Equal(5, Board.Plr(-1).placeIndex);
		Assert.Equal("2000", Board.Money(1));                  // forward past no start
	}

	[Fact]
	public void EveryOtherPlayerPaysAHundredForEachBuiltLand()
	{
		JObject s = Hand("purple_100_per_house");
		// Player -1 has two built lands: three houses on land 1 and a hotel on land 3, while land
		// 5 is bare. It pays 2 × 100, going from 2000 to 1800. Player -2 has one built land, a
		// house on 9, and pays 100, going to 1900. The number of houses on a land does not
		// multiply the charge.
		Board.Own(s, -1, 1, 3, 5);
		Board.L(s, 1)["numHouses"] = 3;
		Board.L(s, 3)["hasHotel"] = true;
		Board.Own(s, -2, 6, 7, 9);
		Board.L(s, 9)["numHouses"] = 1;
		Board.Resume(s);
		Play("purple_100_per_house");
		Board.Until(() => Board.On(v => v.finishTurnButton));
		Assert.Equal("1800", Board.Money(-1));
		Assert.Equal("1900", Board.Money(-2));
	}

	[Fact]
	public void ABankLandPutUpForAuctionStartsAtOneDollarWithTheCardPlayerHighest()
	{
		JObject s = Hand("grey_auction");
		Board.Resume(s);
		Play("grey_auction");
		Board.Wait(1);
		// The box named 40 is land 39 in the bid message and in Board.Card, as the assertions
		// below use.
		Board.Click("Box 40");
		Board.Until(() => Board.Got("player_bid") >= 1);
		Assert.Contains("\"landID\":39,\"bid\":1,\"playerID\":1,\"currentBidderID\":-1", Player.Output);
		Board.Until(() => Show().Contains("BiddingPlayerItem/LabelText: Player is bidding"));
		Assert.Contains("BidListItem3/LabelText: Player - $1", Show());
		Board.Click("AuctionPanel/Panel/CancelButton");
		Board.Until(() => Board.Card(39).ownerID != 0);          // the robots outbid each other by $40
		Assert.Equal(-2, Board.Card(39).ownerID);
		// 1759 is 2000 minus 241: the $1 opening plus six raises of $40, the last of them by the
		// winner, player -2.
		Board.Until(() => Board.Money(-2) == "1759");
	}

	[Fact]
	public void ACardPlayedOnATargetItDoesNotOfferIsRefusedAndTheTurnRollsOn()
	{
		JObject s = Hand("purple_steal");
		// With 1 and 2 passed to Resume, the roll that follows takes the human to place 3, as
		// checked below.
		Board.Resume(s, 1, 2);
		Board.Until(() => Board.On(v => v.strategyCardsHolder));
		// The request goes straight to the game with option 1, skipping the card's own target
		// choice, so the game must reject it with the wrong-option error.
		Board.View.sendGame("play_strategy_card", new PlayStrategyCardRequestCmd("purple_steal", 1));
		Board.Until(() => Board.Got("player_rolled") == 1);
		Assert.Contains("Receiving: play_strategy_card_response data: {\"errorCode\":" + SinglePlayerServer.ERRCODE_STRATEGY_CARD_WRONG_OPTION, Player.Output);
		Assert.Equal(0, Board.Got("strategy_card_played"));
		Board.Until(() => Board.On(v => v.forSalePanel));
		Assert.Equal(3, Board.Plr(1).placeIndex);
		// Player -1 still has 2000, so the refused steal took nothing.
		Assert.Equal("2000", Board.Money(-1));
	}

	// Immunity

	[Fact]
	public void TheImmunityCardShieldsTheRollItMakesByItself()
	{
		JObject s = Hand("yellow_immunity");
		// Land 3, where the card's own roll ends, belongs to player -1, so without the shield the
		// human would owe rent there.
		Board.Own(s, -1, 3);
		Board.Resume(s, 1, 2);
		Play("yellow_immunity");
		Board.Until(() => Board.Got("immunity") == 1);
		Board.Until(() => Board.On(v => v.finishTurnButton));   // no roll clicked
		Assert.Equal(3, Board.Plr(1).placeIndex);
		Assert.Equal(0, Board.Got("pay_rent"));
		Assert.Equal("2000", Board.Money(1));
	}

	// The fast-game timer (it runs only online)

	[Fact]
	public void OnlineTheFastGameTimerRollsByItselfAndTheForSaleTimerOpensTheAuction()
	{
		ModelLocator model = ModelLocator.getInstance();
		Login();
		Go("CreateRoomButton", "CreateRoomScene");
		Do("click 2Players", "slide FastToggle 1", "click CreateButton");
		At("WaitingOpenScene");
		int room = Utils.parseInt(Scenes.getParam("roomID"));
		var rival = new Raw("rival");
		Assert.Equal(0, rival.Join(room));
		At("MonopolyScene");
		// Fixed dice 3 and 6 should take the self player to place 9, as checked below.
		// RollGenerator.random is static, so the finally block puts back a plain Random to keep
		// later tests from rolling these dice.
		RollGenerator.random = new Board.Dice(3, 6);
		try
		{
			rival.Send("ready", new { to_room_id = room, extras = new { } });
			Assert.True(Real(() => Board.Got("player_rolled") == 1));   // no click: the roll bar ran out
			Assert.Contains("[INFO]#onGreenBarComplete\nROLL curPlr:" + model.selfPlayerInfo.id, Player.Output);
			Assert.True(Real(() => Board.On(v => v.auctionPanel)));     // no click: the for-sale bar ran out
			Assert.Equal(9, Board.Plr(model.selfPlayerInfo.id).placeIndex);
			Assert.DoesNotContain("SEAT OUT", Player.Output);
		}
		finally { RollGenerator.random = new System.Random(); }
	}

	// Achievements

	/// The human (800 XP, this web account), owning red and brown, buys one more land: a second full set.
	static void SecondSet(int robotLevel, int account)
	{
		JObject s = Board.State(4);
		foreach (JToken p in s["players"])
			p["level"] = (int)p["id"] < 0 ? robotLevel : 0;
		Board.Own(s, 1, 1, 3, 6, 7, 9);
		// The human stands on land 11, so resuming opens its for-sale panel and the BuyButton
		// click buys it.
		Board.At(s, 11);
		PlayerPrefs.SetInt("xp", 800);
		PlayerPrefs.SetInt("online_player_id", account);   // kept by the lobby of a logged-in player
		Board.Resume(s);
		Board.Until(() => Board.On(v => v.forSalePanel));
		Board.Click("BuyButton");
		Board.Until(() => Board.On(v => v.finishTurnButton));
	}

	[Fact]
	public void SoloAchievementsNeedHardRobotsAlsoInAGameResumedAfterARelaunchAndTheirCoinsReachAKnownAccount()
	{
		SecondSet(0, 0);
		// The wait gives a popup time to appear. With level-0 robots none may appear, and
		// monopoly_2_colors stays 0.
		Board.Wait(2.5f);
		Assert.Equal(0, Board.View.achievementsHolder.transform.childCount);
		Assert.Equal(0, PlayerPrefs.GetInt("monopoly_2_colors"));

		WebSite.Fresh();
		// "200 9" is the HTTP status followed by the registration reply. On the fresh site this
		// first account gets id 1, the account passed to SecondSet below.
		Assert.Equal("200 9", WebSite.Register("ach_1", "pass1", "ach@x.org"));
		SinglePlayerServer.robotLevels = new int[] { 0 };       // as at a relaunch
		Texts.inst.Load(Resources.Load<TextAsset>("Langs/en").text, "en");
		SecondSet(2, 1);
		Board.Until(() => Board.View.achievementsHolder.transform.childCount > 0);
		Board.Wait(0.1f);
		Assert.Contains("AchievementItem/TitleText: Achievement", Show());
		Assert.Equal(1, PlayerPrefs.GetInt("monopoly_2_colors"));
		Board.Until(() => PlayerPrefs.GetInt("coins_to_give") == 0 && ModelLocator.getInstance().numCoins == 5, 5);
		// A mobilecoins post with no charge or reload only reads the balance, so "200 5" shows
		// that the achievement's 5 coins reached account 1.
		Assert.Equal("200 5", WebSite.Post("/Users/mobilecoins", "userID", "1"));
	}

	[Fact]
	public void EachXPStepOwesItsCoinsOnceOneStepAnAchievement()
	{
		Harness.Start("SoloScene");
		AchievementsManager m = AchievementsManager.getInstance();
		PlayerPrefs.SetInt("xp", 4800);
		m.getAchievementByID("monopoly_3_colors").complete();  // 5100: the 5000 step
		Assert.Equal(20, PlayerPrefs.GetInt("coins_to_give"));
		m.getAchievementByID("rent_500").complete();            // 5200: the 1000 step passed with it
		Assert.Equal(25, PlayerPrefs.GetInt("coins_to_give"));
		// The rise from 20 to 25 on the second completion equals this achievement's coinsGive.
		Assert.Equal(5, m.getAchievementByID("rent_500").coinsGive);
		m.getAchievementByID("build_7_hotels").complete();       // 6200: no step left below 10000
		Assert.Equal(25, PlayerPrefs.GetInt("coins_to_give"));
		// MonopolyScene.achievementsToShow is static, so it is cleared so that nothing completed
		// here is left for later tests.
		MonopolyScene.achievementsToShow.Clear();
	}
}
