/*
 * Drives the main menu, the solo and pass-to-play set-up scenes, the rules and the achievements
 * panel through Player commands, then checks the screen text, the parameters handed to
 * MonopolyScene and the PlayerPrefs kept for the next start. Each test starts from Menu, which
 * resets the engine and loads InitScene. Clicks that change scene go through Go or At, so the
 * assertions that follow run only once the new scene has started. Player, PlayerPrefs and Scenes
 * are shared static state, which the harness's disabled test parallelization keeps to one test at
 * a time.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Oblalin.Server;
using UnityEngine;
using Xunit;
using static Harness;

/// The jobs of the main menu, the solo and pass-to-play set-up, the rules and My achievements, through the player.
public class MenuScenesTests
{
	/// A fresh engine on the menu; with a language the menu shows at once and the tutorial offer is answered.
	internal static void Menu(bool withLang = true)
	{
		// The reset clears objects, the clock and the in-memory PlayerPrefs, so any prefs this
		// helper sets must come after it.
		Player.Reset();
		// A new Texts instance replaces the shared one before InitScene loads, rather than reusing
		// the instance an earlier test left.
		Texts.inst = new Texts();
		if (withLang)
		{
			// Both keys preset skip the first-start flow, the language list and the tutorial
			// offer, which Menu(false) leaves for the first test to walk through.
			PlayerPrefs.SetString("selLang", "en");
			PlayerPrefs.SetInt("tutorialOffered", 1);
		}
		Player.LoadScene("InitScene");
	}

	[Fact]
	public void FirstStartShowsTheLanguagesThenTheMenuInTheChosenOneAndKeepsIt()
	{
		// With selLang unset, InitScene shows the language list instead of the menu buttons.
		Menu(false);
		string s = Show();
		Assert.Contains("/Init Canvas/LanguageSelectorCanvas/HolderCanvas/en [button]", s);
		Assert.DoesNotContain("PLAY SOLO", s);

		Player.Command("click en");
		Assert.Equal("en", PlayerPrefs.GetString("selLang"));
		// The red2 key resolving to "Red 2" shows that the chosen language's texts were loaded,
		// not just the pref stored.
		Assert.Equal("Red 2", Texts.inst.get("red2"));
		s = Show();
		Assert.Contains("PopupText: It seems you are new. Would you like to start the tutorial?", s);
		// tutorialOffered is still unset here, so the offer appears; answering it stores 1 so it
		// is not asked again.
		Player.Command("click PopupButton1");
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialOffered"));
		s = Show();
		Assert.Contains("/Init Canvas/ButtonsCanvas/SoloButton: PLAY SOLO", s);
		Assert.Contains("/Init Canvas/ButtonsCanvas/RulesButton: Rules", s);
		Assert.DoesNotContain("HolderCanvas/en", s);
		Assert.DoesNotContain("PopupText", s);

		// The language button brings the list back and hides the menu until a language is picked.
		Player.Command("click ChangeLangButton");
		s = Show();
		Assert.Contains("HolderCanvas/en [button]", s);
		Assert.DoesNotContain("PLAY SOLO", s);

		// The next start reads the kept choice: the menu at once.
		Player.Reset();
		// Reset cleared the in-memory prefs, so the kept choice is written again before InitScene
		// loads, as a next start would find it.
		PlayerPrefs.SetString("selLang", "en");
		Player.LoadScene("InitScene");
		s = Show();
		Assert.Contains("SoloButton: PLAY SOLO", s);
		Assert.DoesNotContain("HolderCanvas/en", s);
	}

	[Fact]
	public void MenuButtonsLoadTheirScenesAndExitOrEscapeEndTheProgram()
	{
		Menu();
		Go("SoloButton", "SoloScene");
		Assert.Contains("/TitleText: NEW GAME", Show());
		Go("BackButton", "InitScene");
		Go("PassNPlayButton", "PassToPlayScene");
		Assert.Contains("Name1InputField [input]: Player 1", Show());
		// Escape here returns to InitScene without a click, so At is used to wait for the scene
		// change.
		Player.Command("key Escape");
		At("InitScene");
		Go("RulesButton", "RulesScene");
		Assert.Contains("/Init Canvas/DesktopView/TitleText: Rules", Show());
		Go("BackButton", "InitScene");
		Player.Frames(2);

		// Escape with the language list open closes the list; with the menu shown it ends the program.
		Player.Command("click ChangeLangButton");
		Player.Command("key Escape");
		// Player.Output collects the engine log; "[Quit]" in it marks the program ending, and its
		// absence shows the first Escape only closed the list.
		Assert.DoesNotContain("[Quit]", Player.Output);
		Assert.Contains("SoloButton: PLAY SOLO", Show());
		Player.Command("key Escape");
		Assert.Contains("[Quit]", Player.Output);

		Menu();
		Player.Command("click ExitButton");
		Assert.Contains("[Quit]", Player.Output);
	}

	[Fact]
	public void SoloSetUpStartsTheGameWithItsParametersAndKeepsThem()
	{
		Menu();
		Go("SoloButton", "SoloScene");
		// No savedGame1 exists yet, so Resume starts disabled.
		Assert.Contains("/ResumeButton [button, disabled]", Show());
		Player.Command("click 5Players");
		// The money slider keeps whole hundreds: 2560 is shown and passed on as 2600, just as 3040
		// becomes 3000 in pass-to-play.
		Player.Command("slide MoneySlider 2560");
		// Slider value 2 reads "Hard" and gives each of the four robots (five players minus the
		// human) level 2, hence robotLevels=2|2|2|2.
		Player.Command("slide RobotsSlider 2");
		Player.Command("click RentImprovedToggle");
		GameObject.Find("AuctionModeToggle").GetComponent<ImprovedToggle>().snapTime = 0.02f;  // a snap shorter than a frame ends on the side chosen
		Player.Command("click AuctionModeToggle");
		// The wait lets the auction toggle finish its short snap before the screen is read.
		Player.Command("wait 0.1");
		string s = Show();
		Assert.Contains("/Solo Canvas/MoneySlider/ValueText: $ 2600", s);
		Assert.Contains("/Solo Canvas/RobotsSlider/ValueText: Hard", s);
		// Clicking the combo's icons opens its list; Item1 of the capitals list is 3600 and Item2
		// of the rentals list is 2000, the capitalWin and rentalWin expected below.
		Player.Command("click /Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/ComboboxIcons");
		Assert.Contains("ListViewIcons/Item1: 3600", Show());
		Player.Command("click /Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/ListViewIcons/Item1");
		Player.Command("click /Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ComboboxIcons");
		Player.Command("click /Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ListViewIcons/Item2");
		Player.Command("type NameInputField Ann");
		Go("StartButton", "MonopolyScene");

		var expected = new[] {
			"isSinglePlayer=true", "startMoney=2600", "numPlayers=5", "isRobots=true", "robotLevels=2|2|2|2",
			"rentInJail=true", "parkingPays=true", "fastMode=false", "speedDice=false", "preboughtLands=false",
			"auctionMode=true", "strategyCards=false", "capitalWin=3600", "rentalWin=2000", "playerName=Ann" };
		// Each check compares "key=value" strings, so a failing assertion names the parameter as
		// well as both values.
		foreach (string kv in expected)
			Assert.Equal(kv, kv.Split('=')[0] + "=" + Scenes.getParam(kv.Split('=')[0]));
		Assert.Equal(5, PlayerPrefs.GetInt("soloNumPlayers"));
		Assert.Equal(2600, PlayerPrefs.GetInt("soloMoney"));
		// The robot setting is kept as the slider value (2), not as the level name.
		Assert.Equal(2, PlayerPrefs.GetInt("soloRobotSetting"));
		Assert.Equal("Ann", PlayerPrefs.GetString("soloPlayerName"));
		Assert.Equal(1, PlayerPrefs.GetInt("soloRentInJail"));
		Assert.Equal(1, PlayerPrefs.GetInt("soloAuctionMode"));
		Assert.Equal(0, PlayerPrefs.GetInt("soloFastMode"));

		// Next time the set-up comes back as it was; a saved game enables Resume.
		PlayerPrefs.SetString("savedGame1", "{\"saved\":1}");
		Player.LoadScene("SoloScene");
		s = Show();
		Assert.Contains("/Solo Canvas/MoneySlider [slider 2600]", s);
		Assert.Contains("/Solo Canvas/RobotsSlider [slider 2]", s);
		Assert.Contains("/NameInputField [input]: Ann", s);
		Assert.Contains("/RentImprovedToggle [slider 1]", s);
		Assert.Contains("/ResumeButton [button]", s);
		Go("ResumeButton", "MonopolyScene");
		// Resume hands the saved text on unchanged as restoreGame; numPlayers is not set on this
		// path, so getParam gives an empty string.
		Assert.Equal("{\"saved\":1}", Scenes.getParam("restoreGame"));
		Assert.Equal("true", Scenes.getParam("isRobots"));
		Assert.Equal("", Scenes.getParam("numPlayers"));
	}

	[Fact]
	public void RandomRobotLevelsAreEachBetweenEasyAndHard()
	{
		Menu();
		Go("SoloButton", "SoloScene");
		Player.Command("click 6Players");
		// Slider value 3 is "Random": with six players each of the five robots gets its own level
		// from 0 to 2, so the pattern is one digit followed by four more after a bar.
		Player.Command("slide RobotsSlider 3");
		Assert.Contains("RobotsSlider/ValueText: Random", Show());
		Go("StartButton", "MonopolyScene");
		Assert.Matches(new Regex("^[012](\\|[012]){4}$"), Scenes.getParam("robotLevels"));
	}

	[Fact]
	public void PassToPlaySetUpStartsWithTheNamesAndRobotsAndResumes()
	{
		Menu();
		Go("PassNPlayButton", "PassToPlayScene");
		Player.Command("click 4Players");
		string s = Show();
		Assert.Contains("Name4InputField [input]: Player 4", s);
		Assert.DoesNotContain("Name5InputField", s);
		// One robot takes the last shown seat, so seat 4 of four is renamed "Robot 1".
		Player.Command("slide RobotsNumSlider 1");
		Assert.Contains("Name4InputField [input]: Robot 1", Show());
		Player.Command("type Name1InputField Ann");
		Player.Command("type Name2InputField Bob");
		Player.Command("slide MoneySlider 3040");
		Player.Command("click SpeedDiceImprovedToggle");
		Player.Command("wait 0.1");
		Go("StartButton", "MonopolyScene");

		// Pass-to-play sends isRobots=false and puts the robot count in ptpAddRobots instead; with
		// no win chosen both win limits are 0.
		var expected = new[] {
			"isSinglePlayer=true", "startMoney=3000", "numPlayers=4", "isRobots=false", "ptpAddRobots=1", "rentInJail=false",
			"parkingPays=true", "speedDice=true", "preboughtLands=false", "auctionMode=false", "strategyCards=false",
			"capitalWin=0", "rentalWin=0" };
		foreach (string kv in expected)
			Assert.Equal(kv, kv.Split('=')[0] + "=" + Scenes.getParam(kv.Split('=')[0]));
		// playerNames always lists six names: seats past numPlayers keep their defaults ("Player
		// 5", "Player 6") and the robot sits in seat 4.
		Assert.Equal(new[] { "Ann", "Bob", "Player 3", "Robot 1", "Player 5", "Player 6" }, SinglePlayerServer.playerNames);
		Assert.Equal(4, PlayerPrefs.GetInt("ptpNumPlayers"));
		Assert.Equal(1, PlayerPrefs.GetInt("ptpNumRobots"));
		Assert.Equal("Bob", PlayerPrefs.GetString("ptpPlrName2"));

		// Pass-to-play saves live under savedPassGame1, apart from the solo savedGame1.
		PlayerPrefs.SetString("savedPassGame1", "{\"saved\":2}");
		Player.LoadScene("PassToPlayScene");
		s = Show();
		Assert.Contains("Name2InputField [input]: Bob", s);
		Assert.Contains("/Solo Canvas/RobotsNumSlider [slider 1]", s);
		Go("ResumeButton", "MonopolyScene");
		Assert.Equal("{\"saved\":2}", Scenes.getParam("restoreGame"));
		// Unlike the solo resume, the pass-to-play resume leaves isRobots unset.
		Assert.Equal("", Scenes.getParam("isRobots"));
	}

	[Fact]
	public void PassToPlayRobotsTakeTheLastSeatsWithFiveOrSixPlayers()
	{
		Menu();
		Go("PassNPlayButton", "PassToPlayScene");
		Player.Command("click 6Players");
		Player.Command("type Name3InputField Cy");
		// With six seats the two robots take seats 5 and 6, while Cy typed into seat 3 stays.
		Player.Command("slide RobotsNumSlider 2");
		string s = Show();
		Assert.Contains("Name3InputField [input]: Cy", s);
		Assert.Contains("Name5InputField [input]: Robot 1", s);
		Assert.Contains("Name6InputField [input]: Robot 2", s);
		// Lowering to one robot gives seat 5 back its default "Player 5", as the names checked
		// after Start show.
		Player.Command("slide RobotsNumSlider 1");
		Go("StartButton", "MonopolyScene");
		Assert.Equal("1", Scenes.getParam("ptpAddRobots"));
		Assert.Equal(new[] { "Player 1", "Player 2", "Cy", "Player 4", "Player 5", "Robot 1" }, SinglePlayerServer.playerNames);
	}

	[Fact]
	public void RulesShowTheTextOfTheLanguageAndStartTheTutorial()
	{
		Menu();
		Go("RulesButton", "RulesScene");
		Assert.Contains("/Init Canvas/DesktopView/HolderImage/Content_EN/Text: Every player starts with the same money.", Show());
		// This entry and the non-regular gameType are set beforehand, so the assertions after
		// Start show that the tutorial start replaced both.
		RollGenerator.tutorialDiceIndexes[1] = 2;
		ModelLocator.getInstance().gameType = "ChristmasBoard";
		Go("TutorialButton", "MonopolyScene");
		Assert.Equal("true", Scenes.getParam("tutorialMode"));
		// The tutorial runs with two robots, both at level 0, and $2000 each.
		Assert.Equal("0|0", Scenes.getParam("robotLevels"));
		Assert.Equal("2000", Scenes.getParam("startMoney"));
		Assert.Equal("regular", ModelLocator.getInstance().gameType);
		Assert.False(RollGenerator.tutorialDiceIndexes.ContainsKey(1) && RollGenerator.tutorialDiceIndexes[1] == 2);
	}

	[Fact]
	public void MyAchievementsListsEveryAchievementWithItsStateProgressAndXP()
	{
		Menu();
		// One completed achievement (win_online_game) and one in progress: 12 of 30 solo wins is
		// 40%.
		PlayerPrefs.SetInt("win_online_game", 1);
		PlayerPrefs.SetInt("win_30_solo_games", 12);
		Player.Command("click AchievementsButton");
		string s = Show();
		// Every listed achievement has one XPText line, so counting them counts the items: 32.
		int total = Regex.Matches(s, "/XPText: ").Count;
		Assert.Equal(32, total);
		Assert.Contains("MyAchievementsPanel/TitleText: My achievements", s);
		Assert.Contains("MyAchievementsPanel/TotalProgressText: completed 1/32", s);
		// XP 100 comes from the single completed achievement; the grey item in progress adds
		// nothing.
		Assert.Contains("MyAchievementsPanel/XPTotalProgressText: XP 100", s);
		Assert.Contains("Holder/MyAchievementItem(Clone)/Text: Win an online game", s);
		Assert.Contains("Holder/MyAchievementItemGrey(Clone)/Text: Win 30 solo games", s);
		Assert.Contains("Holder/MyAchievementItemGrey(Clone)/PercentText: 40%", s);

		// Opened again it lists them once; the close image hides it.
		Player.Command("click AchievementsButton");
		// Opening the panel a second time must not add the items again: the count stays 32.
		Player.Frames(1);
		Assert.Equal(32, Regex.Matches(Show(), "/XPText: ").Count);
		Player.Command("click /Init Canvas/MyAchievementsPanel/CloseImage");
		Assert.DoesNotContain("XPText", Show());
	}
}
