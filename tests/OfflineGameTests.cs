/*
 * Plays offline games end to end through the player. A test either starts a new game from
 * SoloScene or PassToPlayScene with the dice fixed through RollGenerator.random, or builds a saved
 * game as JSON, edits it and resumes it through ResumeSolo. Robots and animations run on engine
 * time, so the tests wait with Until on conditions over the board view instead of fixed delays.
 * The human is id 1 and robots are -1, -2; the human sits in the last player panel (PlayerB of
 * two, PlayerC of three, PlayerD of four). Checks read the money texts, placeIndex and property
 * ownerIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Oblalin.Model;
using Oblalin.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Board;
using static Harness;

/// The offline game through the player: SoloScene (or PassToPlayScene) -> Start/Resume -> MonopolyScene.
public class OfflineGameTests
{
	/// A panel or button of the board, shown.
	static bool Shown(Func<MonopolyScene, GameObject> part)
	{
		// View is null before MonopolyScene and not started while it sets up; part is called
		// twice, once for null and once for being active.
		return View != null && View.gameStarted && part(View) != null && part(View).activeInHierarchy;
	}

	/// <summary>
	/// This is the model's current player, so in pass-to-play it changes with whoever holds the
	/// turn.
	/// </summary>
	static PlayerVO Me { get { return ModelLocator.getInstance().player; } }

	/// <summary>
	/// The roll button being shown is taken as the human's turn.
	/// </summary>
	static bool MyTurn() { return Shown(v => v.rollButtonImage); }

	/// SoloScene with n players (robots easy), then Start; returns once the human may roll.
	static void StartSolo(int players, int money, params int[] dice)
	{
		Harness.Start("SoloScene");
		// The dice are set before Start, so the first roll already uses them; they are consumed in
		// order, one pair per roll.
		RollGenerator.random = new Board.Dice(dice);
		Player.Command("slide MoneySlider " + money);
		// Slider value 0 makes every robot easy.
		Player.Command("slide RobotsSlider 0");
		Click(players + "Players");
		Click("StartButton");
		Until(MyTurn);
	}

	static void Roll()
	{
		Click("RollButtonImage");
		Until(() => !MyTurn(), 5);
	}

	[Fact]
	public void SoloGameAgainstRobotsStarts()
	{
		StartSolo(4, 1500);
		string s = Show();
		Assert.Contains("PlayerD/UsernameText: Player", s);
		foreach (string p in new[] { "A", "B", "C" })
			Assert.Contains("Player" + p + "/UsernameText: Robot " + (3 - "ABC".IndexOf(p)), s);
		Assert.Equal(4, s.Split('\n').Count(l => l.EndsWith("MoneyText: 1500")));
		foreach (string pawn in new[] { "Blue", "Pink", "Green", "Yellow" })
			Assert.True(View.playerPawns[pawn.ToLower()].activeSelf);
		// The fifth pawn, grey, stays hidden with four players.
		Assert.False(View.playerPawns["grey"].activeSelf);
		Assert.Equal(SinglePlayerServer.PLAYER_ID, ModelLocator.getInstance().view.currentPlayerID);
		Assert.EndsWith("panel_selected", View.playerViews["PlayerD"].GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void RollMovesDoublesRollAgainThreeDoublesGoToJail()
	{
		// 2+2 reaches index 4 (the tax) and, as a double, rolls again; 3+3 reaches 10; the third
		// double, 4+4, sends the pawn to prison instead of moving it.
		StartSolo(2, 1500, 2, 2, 3, 3, 4, 4);
		Roll();
		Assert.Contains("PlayerB/MoneyText: 1500", Show());   // the tax comes when the pawn has moved
		Until(MyTurn);
		Assert.Equal(4, Me.placeIndex);
		Assert.Equal(2, ModelLocator.getInstance().view.lastDice1Value);
		// The $200 tax has now been taken: 1500 - 200 = 1300.
		Assert.Contains("PlayerB/MoneyText: 1300", Show());
		Roll();
		Until(MyTurn);
		Assert.Equal(10, Me.placeIndex);
		Roll();
		Until(() => Shown(v => v.finishTurnButton));
		// After the third double the pawn does not move, so it still stands at 10.
		Assert.Equal(10, Me.placeIndex);
		Assert.Contains("goto_prison", Player.Output);
		Click("FinishTurnButton");
		Until(MyTurn);
		Assert.True(Shown(v => v.jailPanel));
	}

	static string Money(string panel)
	{
		return View.playerViews[panel].transform.Find("MoneyText").GetComponent<Text>().text;
	}

	[Fact]
	public void LandingBuysPaysRentDrawsCardsPaysTaxAndGoesToJail()
	{
		// Pairs: human 2+2 to 4 and 2+2 to 8; human 1+2 from start to red2, robot 1+2 also to
		// red2; 3+4 each to 10; 6+4 each to 20; human 5+5 to 30. Money: red2 costs $60 and its
		// rent is $4, so 1500 - 60 + 4 = 1444 and 1500 - 4 = 1496; the $200 parking pot then gives
		// 1644.
		StartSolo(2, 1500, 2, 2, 2, 2, 1, 2, 1, 2, 3, 4, 3, 4, 6, 4, 6, 4, 5, 5);
		Roll();                                   // 4: tax $200 to the parking pot
		Until(MyTurn);
		Assert.Equal("1300", Money("PlayerB"));
		Roll();                                   // 8: chance, the first card takes the player to start
		Until(MyTurn);
		Assert.Equal(Texts.inst.get("chance_start"), GameObject.Find("/LuckCardAnimation/TextCanvas/Text").GetComponent<Text>().text);
		Assert.Equal(0, Me.placeIndex);
		Assert.Equal("1500", Money("PlayerB"));
		Roll();                                   // 3: red2 for sale
		Until(() => Shown(v => v.forSalePanel));
		Click("/2DCanvas/ForSalePanel/Panel/BuyButton");
		Done();
		Until(MyTurn);                            // the robot landed on red2 and paid the rent
		Assert.Equal(1, View.getPropertyCardByID("land3").ownerID);
		Assert.Equal("1444", Money("PlayerB"));
		Assert.Equal("1496", Money("PlayerA"));
		Roll();                                   // 10: just visiting
		Done();
		Until(MyTurn);
		Roll();                                   // 20: free parking pays the pot
		Until(() => Shown(v => v.finishTurnButton));
		Assert.Equal("1644", Money("PlayerB"));
		Done();
		Until(MyTurn);
		Roll();                                   // 30: go to jail
		Done();
		Until(MyTurn);
		Assert.Equal(10, Me.placeIndex);
		Assert.True(Shown(v => v.jailPanel));
	}

	/// A saved two-player game (the human, then an easy robot), edited, resumed from SoloScene.
	static void ResumeSolo(Action<JObject> edit, params int[] dice) { ResumeSolo(2, edit, dice); }

	static void ResumeSolo(int players, Action<JObject> edit, params int[] dice)
	{
		// The saved game is built for the given player count with $1500 each, changed by edit and
		// resumed with the given dice.
		JObject game = State(players, 1500, true);
		edit(game);
		Resume(game, dice);
		Wait(1);
	}

	static void Jailed(JObject g, int turns, bool card)
	{
		// Player 0 is the human; index 10 is the jail square.
		g["players"][0]["data"]["placeIndex"] = 10;
		g["players"][0]["data"]["jailNumTurnsSkip"] = turns;
		g["players"][0]["data"]["hasJailCard"] = card;
	}

	[Fact]
	public void JailPayUseCardRollDoublesOrWaitThreeTurns()
	{
		// The card frees the human and the 4+6 roll moves the pawn from 10 to 20.
		ResumeSolo(g => Jailed(g, 3, true), 4, 6);
		Assert.Contains("JailPanel/Panel/TitleText: " + Texts.inst.get("YOU ARE IN JAIL"), Show());
		Assert.Contains("JailPanel/Panel/UseCardButton [button]", Show());
		Click("/2DCanvas/JailPanel/Panel/UseCardButton");
		Roll();
		Until(() => Shown(v => v.finishTurnButton));
		Assert.Equal(20, Me.placeIndex);

		ResumeSolo(g => Jailed(g, 3, false), 4, 6);
		Assert.Contains("JailPanel/Panel/UseCardButton [button, disabled]", Show());
		Click("/2DCanvas/JailPanel/Panel/Pay100Button");
		// Paying the $100 fine: 1500 - 100 = 1400.
		Until(() => Money("PlayerB") == "1400");
		Roll();
		Until(() => Shown(v => v.finishTurnButton));
		Assert.Equal(20, Me.placeIndex);

		ResumeSolo(g => Jailed(g, 3, false), 5, 5);
		Click("/2DCanvas/JailPanel/Panel/RollDoublesButton");
		Roll();
		Until(() => Shown(v => v.finishTurnButton));
		Assert.Equal(20, Me.placeIndex);

		// One turn left to skip: 1+2 is not a double, so the pawn stays at 10 but the jail panel
		// is gone; the robot then uses 1+3, and the human's next 4+6 reaches 20.
		ResumeSolo(g => Jailed(g, 1, false), 1, 2, 1, 3, 4, 6);
		Click("/2DCanvas/JailPanel/Panel/RollDoublesButton");
		Roll();                                   // the third turn without doubles: still in jail
		Done();
		Until(MyTurn);
		Assert.False(Shown(v => v.jailPanel));
		Assert.Equal(10, Me.placeIndex);
		Roll();
		Until(() => Shown(v => v.finishTurnButton));
		Assert.Equal(20, Me.placeIndex);
	}

	[Fact]
	public void FinishTurnThenTheRobotsPlay()
	{
		// Human 1+3; robot -1 rolls 1+2 to red2 and buys it for $60 (1440); robot -2 rolls 3+4 to
		// land7 and buys it for $80 (1420).
		StartSolo(3, 1500, 1, 3, 1, 2, 3, 4);
		Roll();
		Done();
		Until(MyTurn);
		Assert.Equal(3, Plr(-1).placeIndex);
		Assert.Equal(7, Plr(-2).placeIndex);
		Assert.Equal(-1, View.getPropertyCardByID("land3").ownerID);
		Assert.Equal(-2, View.getPropertyCardByID("land7").ownerID);
		string s = Show();
		Assert.Contains("PlayerB/MoneyText: 1440", s);
		Assert.Contains("PlayerA/MoneyText: 1420", s);
		Assert.DoesNotContain("Receiving: buy_auction_please", Player.Output);   // the robots' offers stay with the robots
	}

	[Fact]
	public void BankruptcyEndsInGameOverWithResults()
	{
		// Robot 1 (players[1], $10) moves first and rolls 1+3 onto the $200 tax; robot 2 rolls 1+2
		// and buys red2 (1440); the human rolls 1+2 from 35 to 38, where a $100 tax on $50 leaves
		// -$50.
		ResumeSolo(3, g => {
			g["currentPlayerID"] = -1;
			g["players"][0]["data"]["money"] = 50;
			g["players"][0]["data"]["placeIndex"] = 35;
			g["players"][1]["data"]["money"] = 10;
			g["players"][1]["data"]["doublesRolled"] = 4;
		}, 1, 3, 1, 2, 1, 2);
		Until(() => Plr(-1).bancrpted);           // robot 1 paid a tax it could not afford
		Until(MyTurn);
		Roll();
		Until(() => Shown(v => v.bankruptButton));  // the human's tax leaves -$50
		Click("BankruptButton");
		// The popup after BankruptButton is answered with its first button.
		Click("PopupButton0");
		Until(() => Shown(v => v.gameOverPanel));
		string s = Show();
		// Results rank robot 2 first, then the human, then robot 1, who went bankrupt first; its
		// doublesRolled of 4 from the saved game shows in its row.
		Assert.Contains("GameOverPanel/Panel/Player1/UsernameText: Robot 2", s);
		Assert.Contains("GameOverPanel/Panel/Player2/UsernameText: Player", s);
		Assert.Contains("GameOverPanel/Panel/Player3/UsernameText: Robot 1", s);
		Assert.Contains("GameOverPanel/Panel/Player1Values/MoneyValue: $ 1440", s);
		Assert.Contains("GameOverPanel/Panel/Player3Values/DoublesValue: 4", s);
	}

	[Fact]
	public void CapitalAndRentalWinsEndTheGame()
	{
		ResumeSolo(g => {
			// From 36, a 2+2 roll wraps past 39 to index 0, and the $200 start bonus gives 1700,
			// at least the 1600 limit.
			g["capitalWin"] = 1600;
			g["players"][0]["data"]["placeIndex"] = 36;
		}, 2, 2);
		Roll();                                   // lands on start: $1700
		Until(() => Shown(v => v.gameOverPanel));
		Assert.Contains("GameOverPanel/Panel/Player1/UsernameText: Player", Show());
		Assert.True(GameObject.Find("capitalWin").activeInHierarchy);

		ResumeSolo(g => {
			g["rentalWin"] = 300;
			g["currentPlayerID"] = -1;
			// properties[1] is red2, the square the robot reaches with 1+2 from start; a hotel
			// there makes the rent $450, at least the 300 rental limit.
			g["properties"][1]["ownerID"] = 1;
			g["properties"][1]["hasHotel"] = true;
		}, 1, 2);
		Until(() => Shown(v => v.gameOverPanel));  // the robot pays $450 on red2
		Assert.Contains("GameOverPanel/Panel/Player1/UsernameText: Player", Show());
		Assert.True(GameObject.Find("rentalWin").activeInHierarchy);
	}

	[Fact]
	public void LeavingSavesAndSoloSceneResumesTheBoard()
	{
		StartSolo(2, 1500, 1, 2, 3, 4, 1, 3);
		Roll();
		Until(() => Shown(v => v.forSalePanel));
		Click("/2DCanvas/ForSalePanel/Panel/BuyButton");
		Done();
		Until(MyTurn);
		bool late = false;
		// The timeout is registered before leaving; late staying false shows it has not fired by
		// the time the resumed board is checked.
		EasyTimer.SetTimeout(() => late = true, 1000, true);
		Click("ExitButton");
		// Confirming the exit saves the game under savedGame1 and returns to InitScene, whose
		// "[SCENE]" log line is awaited.
		Click("PopupButton0");
		Until(() => Player.Output.Contains("[SCENE] InitScene"));
		Player.LoadScene("SoloScene");
		Click("ResumeButton");
		Until(MyTurn);
		string s = Show();
		Assert.Contains("PlayerB/MoneyText: 1440", s);
		Assert.Contains("PlayerA/MoneyText: 1420", s);
		Assert.Equal(1, View.getPropertyCardByID("land3").ownerID);
		Assert.Equal(-1, View.getPropertyCardByID("land7").ownerID);
		Assert.Equal(3, Me.placeIndex);
		Assert.Equal(7, Plr(-1).placeIndex);
		Assert.False(late);

		// Resumed in debt after a roll (1+3, the rent made more than the money): a mortgage brings Done back.
		Roll();
		Until(() => Shown(v => v.finishTurnButton));
		Click("ExitButton");
		Click("PopupButton0");
		JObject g = JObject.Parse(PlayerPrefs.GetString("savedGame1"));
		// Setting the saved money to -20 makes the resumed game start in debt, so the bankrupt
		// button shows in place of Done.
		g["players"][0]["data"]["money"] = -20;
		PlayerPrefs.SetString("savedGame1", g.ToString());
		Player.LoadScene("SoloScene");
		Click("ResumeButton");
		Until(() => Shown(v => v.bankruptButton));
		Click("/2DCanvas/ButtonsCanvas/MortgageButton");
		Click("Box 04");
		Done();
		// The turn passing to robot -1 shows the mortgage cleared the debt and Done was accepted.
		Until(() => View.currentPlayerID == -1);
	}

	static string PassedTo()
	{
		Until(() => Shown(v => v.passToPlayerPanel));
		// The name of the player the device goes to is read before OK hands it over.
		string name = View.passToPlayerPanel.transform.Find("Panel/RightUsernameImage").GetComponentInChildren<Text>().text;
		Click("/2DCanvas/PassToPlayerPanel/Panel/OKButton");
		return name;
	}

	[Fact]
	public void PassToPlayHandsOverTurnsBidsAndTradesThenResumes()
	{
		Harness.Start("PassToPlayScene");
		// Ann rolls 1+2 to red2, Bob 3+4 to brown2 (land7), the robot 1+3 to 4.
		RollGenerator.random = new Board.Dice(1, 2, 3, 4, 1, 3);
		Player.Command("slide MoneySlider 1500");
		Click("3Players");
		Player.Command("type Name1InputField Ann");
		Player.Command("type Name2InputField Bob");
		Player.Command("slide RobotsNumSlider 1");
		Click("StartButton");
		Until(MyTurn);
		Assert.Equal("Ann", Me.username);
		Roll();                                   // red2: Ann buys it
		Until(() => Shown(v => v.forSalePanel));
		Click("/2DCanvas/ForSalePanel/Panel/BuyButton");
		Done();
		Until(MyTurn);
		Assert.Equal("Bob", Me.username);
		Roll();                                   // brown2: Bob sends it to auction
		Until(() => Shown(v => v.forSalePanel));
		Click("/2DCanvas/ForSalePanel/Panel/AuctionButton");
		// Bob's bid hands the device to Ann; after she cancels, the robot bids and the device goes
		// back to Bob.
		Click("/2DCanvas/AuctionPanel/Panel/BidButton");
		Assert.Equal("Ann", PassedTo());
		Assert.Equal("Ann", Me.username);
		Click("/2DCanvas/AuctionPanel/Panel/CancelButton");
		Assert.Equal("Bob", PassedTo());        // after the robot's bid
		// Bob's cancel leaves the robot's bid standing, so land7 goes to robot -1.
		Click("/2DCanvas/AuctionPanel/Panel/CancelButton");
		Until(() => View.getPropertyCardByID("land7").ownerID == -1);
		Done();
		Until(MyTurn);                            // the robot played its turn
		Assert.Equal("Ann", Me.username);
		Assert.Equal(4, Plr(-1).placeIndex);

		Player.RunUntil(() => false, 1);          // the buttons follow the turn once a second
		Click("TradeButton");                     // Ann sells red2 to Bob for $100
		Click("Player1Button");
		Click("/2DCanvas/TradePanel/Panel/LeftHolderImage/ContentImage/TradeLandCard(Clone)");
		Player.Command("slide /2DCanvas/TradePanel/Panel/RightSlider 100");
		Click("/2DCanvas/TradePanel/Panel/OfferButton");
		Assert.Equal("Bob", PassedTo());
		Click("/2DCanvas/TradePanel/Panel/AcceptButton");
		// Owner 2 is Bob, Ann being 1, so red2 has changed hands.
		Until(() => View.getPropertyCardByID("land3").ownerID == 2);
		Until(() => Me.username == "Ann");
		Click("ExitButton");
		Click("PopupButton0");
		Until(() => Player.Output.Contains("[SCENE] InitScene"));
		Player.LoadScene("PassToPlayScene");
		Click("ResumeButton");
		Until(MyTurn);
		Assert.Equal("Ann", Me.username);
		Assert.Equal(2, View.getPropertyCardByID("land3").ownerID);
		// Ann paid $60 for red2 and got $100 for it: 1500 - 60 + 100 = 1540.
		Assert.Equal(1540, Me.money);
	}
}
