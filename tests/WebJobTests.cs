/*
 * Runs the web site's jobs through the player: registration, login and guest access, profile,
 * rankings, the coin shop, promo codes, bug and exception reports, and what the menu shows on a
 * later start. Start wipes the site's data files and logs out before loading a scene, so each test
 * begins with no accounts. Menu, Offer and Lobby build on Start to set the player preferences or
 * the site's data file before the scene that reads them loads. Results come from the "show" dump,
 * the player's log, player preferences, or the site's files and its HTTP replies.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// The web site's jobs through the player: accounts, profile, rankings, the coin shop, bug and exception reports, offers.
public class WebJobTests
{
	static void Start(string scene)
	{
		// WebSite.Fresh deletes the accounts, reports and mail files, so the site starts empty.
		WebSite.Fresh();
		GameServer.Start();
		ModelLocator.getInstance().logout();
		Harness.Start(scene);
		// The language is stored only after the scene has loaded.
		PlayerPrefs.SetString("selLang", "en");
	}

	static bool Logged(string text, int times = 1)
	{
		// Splitting on text gives times + 1 pieces once it appears times times, so times 2 needs
		// two matching lines. Polling stops at the limit of 5.
		return Player.RunUntil(() => Player.Output.Split(text).Length > times, 5);
	}

	/// The menu on a later start: language chosen, this many opens so far, the once-a-process part run again.
	static void Menu(int opens, bool themedSeen = false)
	{
		// Start resets the site first. The preferences below are set before InitScene loads, so
		// that load reads them.
		Start("OnlineScene");
		PlayerPrefs.SetInt("numGameOpens", opens);
		// Marking both themed boards hidden keeps the themed panel from showing on this start.
		if (themedSeen)
			foreach (string id in new[] { "Christmas", "Helloween" })
				PlayerPrefs.SetString(id, "hidden");
		// Setting firstGameOpen again makes the loaded InitScene run its once-a-process part.
		InitScene.firstGameOpen = true;
		Player.LoadScene("InitScene");
	}

	/// What the site's operator puts on offer in its data file.
	static void Offer(string key, JToken value)
	{
		// Replaces a single key of the site's JSON data file and keeps every other key as it was.
		JObject site = JObject.Parse(File.ReadAllText(WebServer.AccountsFile));
		site[key] = value;
		File.WriteAllText(WebServer.AccountsFile, site.ToString());
	}

	/// A registered player logged in through the form, in the lobby.
	static void Lobby(string nick, int coinsToGive = 0)
	{
		Start("OnlineScene");
		// coins_to_give is set before the login. The coin-shop test shows it being added to the
		// balance and then reset to 0.
		PlayerPrefs.SetInt("coins_to_give", coinsToGive);
		Login(nick);
	}

	[Fact]
	public void Register_RefusesWhatTheFormChecks_ThenLogsTheNewPlayerIn()
	{
		Start("RegisterScene");
		// Submitting the empty form shows all five field errors together.
		Player.Command("click RegisterButton");
		string s = Player.Command("show");
		Assert.Contains("EmailErrorText: Invalid email", s);
		Assert.Contains("UsernameErrorText: Enter at least 4 symbols", s);
		Assert.Contains("PasswordErrorText: Enter at least 4 symbols", s);
		Assert.Contains("TermsErrorText: Please accept terms of use", s);
		Assert.Contains("ConsentErrorText: Please consent to privacy policy", s);
		// "joe 1" contains a space, so it is refused as not only letters and digits. The two
		// passwords also differ, while ticking both boxes clears the terms error.
		Do("type UsernameInput joe 1", "type PasswordInput pass1", "type Password2Input pass2", "type EmailInput joe@x.org", "click TermsToggle", "click ConsentToggle", "click RegisterButton");
		s = Player.Command("show");
		Assert.Contains("Enter only letters and digits", s);
		Assert.Contains("Password2ErrorText: Password does not match", s);
		Assert.DoesNotContain("TermsErrorText: Please", s);
		// joe_1 is created directly on the site so that the form reports the name as taken.
		WebSite.Register("joe_1", "pass9", "first@x.org");
		Do("type UsernameInput joe_1", "type Password2Input pass1", "click RegisterButton");
		Assert.Contains("UsernameErrorText: Username is taken", Screen("is taken"));
		Do("type PasswordInput pa/s?s#1 x", "type Password2Input pa/s?s#1 x");   // each value reaches the site whole
		Do("type UsernameInput joe_2", "click RegisterButton");
		Assert.Contains("NicknameText: joe_2", Screen("NicknameText"));
		// A successful registration turns rememberMe on.
		Assert.Equal(1, PlayerPrefs.GetInt("rememberMe"));
		Do("click BackButton", "wait 0.2", "click LoginRegisterButton", "type UsernameInput joe_2", "type PasswordInput pa/s?s#1 x", "click LoginButton");
		// The second entry into the lobby is counted, since registering already entered it once.
		Assert.True(Logged("[SCENE] LoggedLobbyScene", 2));
	}

	[Fact]
	public void Login_IsRememberedForTheNextVisit_AWrongPasswordIsRefusedAndForgotten()
	{
		Lobby("kim_1");
		Do("click BackButton", "wait 0.2", "click BackButton", "wait 0.2", "click OnlineButton");
		// The remembered login takes the player straight back into the lobby from the menu.
		Assert.True(Logged("[SCENE] LoggedLobbyScene", 2));
		Assert.Contains("NicknameText: kim_1", Screen("NicknameText"));
		Do("click BackButton", "wait 0.2", "click LoginRegisterButton", "type UsernameInput kim_1", "type PasswordInput pass2", "click LoginButton");
		Assert.Contains("PopupText: Wrong username or password", Screen("PopupText"));
		// A refused login turns rememberMe off.
		Assert.Equal(0, PlayerPrefs.GetInt("rememberMe"));
	}

	[Fact]
	public void Guest_ForgotPassword_Facebook_AndBackToTheMenu()
	{
		Start("OnlineScene");
		WebSite.Register("lee_1", "pass1", "lee@x.org");
		Do("click LostPasswordText", "type PopupInput who@x.org", "click PopupButton0");
		// An email with no account is refused.
		Assert.Contains("The email does not exist", Screen("does not exist"));
		Do("type PopupInput lee@x.org", "click PopupButton0");
		Assert.Contains("PopupText: New password was sent", Screen("was sent"));
		// A known email gets a new password, and the site writes the mail to its mail file.
		Assert.Contains("Your new password for lee_1", File.ReadAllText(WebServer.MailFile));
		Do("click PopupButton0", "click FacebookLoginButton", "wait 0.5");
		string s = Player.Command("show");
		Assert.Contains("FacebookLoginButton [button]", s);
		Assert.DoesNotContain("PopupText", s);
		// The Facebook attempt leaves the screen as it was: the button is still there, with no
		// popup and no waiting overlay.
		Assert.False(GameObject.Find("UI Canvas").transform.Find("WaitingCanvas").gameObject.activeSelf);
		string site = File.ReadAllText(WebServer.AccountsFile);
		File.WriteAllText(WebServer.AccountsFile, "{");   // the site fails once, then the guest tries again
		Player.Command("click GuestButton");
		Assert.Contains("PopupText: Guest login failed. Please try again", Screen("Guest login failed"));
		File.WriteAllText(WebServer.AccountsFile, site);
		Do("click PopupButton0");
		Player.Command("click GuestButton");
		Assert.Contains("NicknameText: Guest", Screen("NicknameText"));
		Player.Command("click ProfileButton");   // no profile for a guest
		Assert.Contains("PopupText: Guests cant access profile menu. Please register", Screen("Guests cant"));
		Do("click PopupButton0");
		// The guest's id is used to find its session on the game server.
		int id = ModelLocator.getInstance().selfPlayerInfo.id;
		// The lock on the game server's sync object is held while its sessions are read.
		Func<bool> connected = () => { lock (GameServer.instance.sync) return GameServer.instance.SessionOf(id) != null; };
		Assert.True(Real(connected, 5000));
		Do("click BackButton", "wait 0.2", "click BackButton");
		Assert.True(Real(() => !connected(), 5000));   // Back closed the socket
		Assert.True(Logged("[SCENE] InitScene"));
	}

	[Fact]
	public void Profile_ShowsTheStatsAndLastGamesOfThePlayer()
	{
		Lobby("max_1");
		// The third argument shows up as the game's length: 25 displays as "25min" and 0 as "Under
		// 1min". The player wins one game and loses the other.
		WebServer.RecordGame(new[] { "max_1", "Robot 1" }, "max_1", 0, true);
		WebServer.RecordGame(new[] { "max_1", "Robot 1", "Robot 2" }, "Robot 1", 25, true);
		Player.Command("click ProfileButton");
		string s = Screen("DurationText");
		Assert.Contains("WinsText: Wins: 1", s);
		Assert.Contains("LosesText: Loses: 1", s);
		Assert.Contains("EloText: ELO: 1000", s);
		Assert.Contains("VSText: max_1\\nRobot 1\\nRobot 2", s);
		Assert.Contains("DurationText: 25min", s);
		Assert.Contains("DurationText: Under 1min", s);
		// One row is shown for each recorded game.
		Assert.Equal(2, GameObject.Find("UI Canvas").transform.Find("LastGamesList/HolderImage").childCount);
		LoadImage avatar = GameObject.Find("UI Canvas").transform.Find("AvatarCanvas/AvatarImage").GetComponent<LoadImage>();
		// The avatar arrives later, so the test polls until its sprite is set.
		Assert.True(Player.RunUntil(() => avatar.sprite != null, 2));
	}

	[Fact]
	public void Rankings_ShowTop100AndEachPeriod()
	{
		Lobby("ned_1");
		WebSite.Register("oli_1", "pass1", "oli@x.org");
		// After oli_1 wins twice, the top 100 shows 1020 for oli_1 and 980 for ned_1, while the
		// first list shown holds 2.
		WebServer.RecordGame(new[] { "ned_1", "oli_1" }, "oli_1", 10, true);
		WebServer.RecordGame(new[] { "ned_1", "oli_1" }, "oli_1", 10, true);
		Player.Command("click RanksImage");
		string s = Screen("Top100Item");
		Assert.Contains("Top100Item(Clone)/Nickname: oli_1", s);
		Assert.Contains("Top100Item(Clone)/ELO Text: 2", s);
		Player.Command("click Top100Button");
		s = Screen("ELO Text: 1020");
		Assert.Contains("NumText: #2", s);
		Assert.Contains("ELO Text: 980", s);
		foreach (string tab in new[] { "TopDailyButton", "TopMonthlyButton" })
		{
			Player.Command("click " + tab);
			Assert.Contains("ELO Text: 2", Screen("ELO Text: 2"));
			// The daily and monthly lists show a single row, so no "#2" appears in them.
			Assert.DoesNotContain("NumText: #2", Player.Command("show"));
		}
		// A slow site: the daily list is still on its way when the top 100 is picked, so only the top 100's two rows show.
		using (var other = new System.Net.Sockets.TcpClient("127.0.0.1", new Uri(Config.WEB_URL).Port))
		{
			// This raw request promises a 1-byte body and holds it back. While it hangs,
			// TopDailyButton and then Top100Button are clicked, and after that the byte is sent so
			// the request can finish.
			other.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("POST /Games/top100 HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: 1\r\n\r\n"));
			System.Threading.Thread.Sleep(200);
			Do("click TopDailyButton", "click Top100Button");
			other.GetStream().WriteByte((byte)'x');
			Assert.Contains("ELO Text: 1020", Screen("ELO Text: 1020"));
		}
		Player.Command("wait 1");
		// After a further wait there are still exactly two rows, so the late daily reply added
		// none to the top 100.
		Assert.Equal(2, GameObject.Find("UI Canvas").transform.Find("RanksPanel/YellowPanel/Content/HolderImage").childCount);
		Player.Command("click RanksPanel/YellowPanel/CloseImage");
		Assert.DoesNotContain("Top100Item", Player.Command("show"));
	}

	[Fact]
	public void CoinShop_AchievementCoinsReachTheBalance_PawnAndDiceArePaidUnlockedAndSelected()
	{
		// Starting from 8 given coins, the ball pawn brings the balance to 5 and the black dice
		// brings it to 3. The site's balance for userID 1, the only account on the wiped site,
		// agrees with this.
		Lobby("pat_1", 8);
		Assert.Contains("CoinsButton: 8", Screen("CoinsButton: 8"));
		Assert.Equal(0, PlayerPrefs.GetInt("coins_to_give"));
		Do("click PawnButtonImage", "wait 0.5", "click /UI Canvas/PawnsImagePanel/PawnsMenu(Clone)/Content/HolderImage/ball/GetIcon");
		Assert.Contains("CoinsButton: 5", Screen("CoinsButton: 5"));
		Assert.Equal("ball", PlayerPrefs.GetString("selectedPawn"));
		Assert.Equal(1, PlayerPrefs.GetInt("ball"));
		Do("click DiceButtonImage", "wait 0.5", "click /UI Canvas/DicesImagePanel/DicesMenu/Content/HolderImage/DiceBlack/GetIcon");
		Assert.Contains("CoinsButton: 3", Screen("CoinsButton: 3"));
		Assert.Equal("DiceBlack", PlayerPrefs.GetString("selectedDice"));
		Assert.Equal("200 3", WebSite.Post("/Users/mobilecoins", "userID", "1"));
	}

	[Fact]
	public void CoinShop_BoardAndNameSetAreBoughtAfterConfirmation_AndSelected()
	{
		// Starting from 45 coins, the confirmed FancyBoard brings the balance to 30 and the usa
		// name set brings it to 1.
		Lobby("rae_1", 45);
		Assert.Contains("CoinsButton: 45", Screen("CoinsButton: 45"));
		string tabs = "/UI Canvas/BoardsImagePanel/BoardMenu(Clone)/TabsIcons/";
		Do("click BoardButtonImage", "wait 0.5", "click " + tabs + "Tab1/Content/HolderImage/FancyBoard");
		Assert.Contains("PopupText: Are you sure ?", Screen("PopupText"));
		Player.Command("click PopupButton0");
		Assert.Contains("CoinsButton: 30", Screen("CoinsButton: 30"));
		Assert.Equal("FancyBoard", ModelLocator.getInstance().gameType);
		Do("click " + tabs + "TabButton1", "click " + tabs + "Tab2/NamesContent/HolderImage/usa", "wait 0.5", "click PopupButton0");
		Assert.Contains("CoinsButton: 1", Screen("CoinsButton: 1"));
		Assert.Equal("usa", PlayerPrefs.GetString("current_name_type"));
		Assert.Equal("200 1", WebSite.Post("/Users/mobilecoins", "userID", "1"));
	}

	[Fact]
	public void CoinShop_TooFewCoinsOpenTheCoinsPanel_APromoCodeIsRefusedUnlessOnOffer_ThenRedeemedOnce()
	{
		Lobby("quin_1");
		// With no coins, the red dice stays locked and the coins panel opens at the promo-code row
		// instead.
		Do("click DiceButtonImage", "wait 0.5", "click /UI Canvas/DicesImagePanel/DicesMenu/Content/HolderImage/DiceRed/GetIcon");
		string s = Screen("APPLY PROMO CODE");
		Assert.Contains("ItemCanvas0/BuyButton: APPLY PROMO CODE", s);
		Assert.Equal(0, PlayerPrefs.GetInt("DiceRed"));
		// A code that is not on offer is refused, and the balance stays at 0.
		Do("type /UI Canvas/CoinsPanel/YellowPanel/Content/ItemCanvas0/CodeInputField GIFT2024", "click /UI Canvas/CoinsPanel/YellowPanel/Content/ItemCanvas0/BuyButton");
		Assert.Contains("PopupText: Invalid code", Screen("PopupText"));
		Assert.Contains("CoinsButton: 0", Player.Command("show"));
		// Once the code is on offer for 40 coins, the same input, still holding it, redeems it on
		// the next click.
		Offer("promoCodes", new JObject { ["GIFT2024"] = 40 });
		Do("click PopupButton0", "click /UI Canvas/CoinsPanel/YellowPanel/Content/ItemCanvas0/BuyButton");
		Assert.Contains("CoinsButton: 40", Screen("CoinsButton: 40"));
		Do("click CoinsButton", "type /UI Canvas/CoinsPanel/YellowPanel/Content/ItemCanvas0/CodeInputField GIFT2024", "click /UI Canvas/CoinsPanel/YellowPanel/Content/ItemCanvas0/BuyButton");
		// The second redemption is refused, and the site balance stays at 40.
		Assert.Contains("PopupText: This code is already used", Screen("already used"));
		Assert.Equal("200 40", WebSite.Post("/Users/mobilecoins", "userID", "1"));
	}

	[Fact]
	public void BugReport_FromTheMenuFeedbackAndFromTheBoard_ReachesTheSite()
	{
		Menu(1, true);
		// On this start, PopupButton1 and then PopupButton0 lead from the prompt to the menu's
		// bug-report panel.
		Do("click PopupButton1", "wait 1", "click PopupButton0");
		Do("type /Init Canvas/BugReportPanel/YellowPanel/InputField The menu music is too loud", "type EmailInputField me@x.org", "click SendButton");
		Assert.True(Logged("Upload complete: ok"));
		Do("click /Init Canvas/ButtonsCanvas/SoloButton", "wait 0.5", "click StartButton", "wait 2", "click OptionsButton", "click BugButton");
		Do("type /2DCanvas/BugReportPanel/YellowPanel/InputField Robots never buy stations", "click /2DCanvas/BugReportPanel/YellowPanel/SendButton");
		Assert.True(Logged("Upload complete: ok", 2));
		// Reports are separated by "--- ", and Skip(1) drops the text before the first separator.
		string[] reports = File.ReadAllText(WebServer.ReportsFile).Split("--- ").Skip(1).ToArray();
		Assert.Equal(2, reports.Length);
		Assert.Contains("subject: The menu music is too loud", reports[0]);
		// The email given in the form appears on the report's username line.
		Assert.Matches("username: .*me@x.org", reports[0]);
		Assert.DoesNotContain("image:", reports[0]);
		Assert.Contains("subject: Robots never buy stations", reports[1]);
		Assert.Contains("[SCENE] MonopolyScene", reports[1]);
		// Only the report sent from the board carries the scene log and a PNG screenshot as base64
		// with a non-zero length.
		Assert.Matches(@"image: \[PNG, [1-9]\d* base64", reports[1]);
	}

	class Faulty : MonoBehaviour
	{
		/// <summary>
		/// Throws on every frame while the object is active.
		/// </summary>
		void Update() { throw new InvalidOperationException("broken script"); }
	}

	[Fact]
	public void AnExceptionInAScript_IsReportedOnce()
	{
		Start("InitScene");
		GameObject go = new GameObject("Faulty");
		go.AddComponent<Faulty>();
		Player.Frames(1);
		// Deactivating the object after one frame stops Update, and the second's wait shows no
		// further report arriving.
		go.SetActive(false);
		Assert.True(Player.RunUntil(() => File.Exists(WebServer.ReportsFile), 3));
		Player.Command("wait 1");
		string reports = File.ReadAllText(WebServer.ReportsFile);
		// The per-report game marker occurs once, so exactly one report was written.
		Assert.Single(reports.Split("game: monopoli").Skip(1));
		Assert.Contains("EXCEPTION: InvalidOperationException: broken script", reports);
	}

	[Fact]
	public void SecondStart_NoPromoOnOffer_ThemedBoardByMonthElseTheRatePrompt_APromoPutOnOfferShows()
	{
		Menu(1);
		Player.Command("wait 1");
		string s = Player.Command("show");
		// Whether the themed board shows depends on the month. In October or December the themed
		// panel shows, and otherwise the rate prompt does.
		bool themed = DateTime.Now.Month == 10 || DateTime.Now.Month == 12;
		Assert.Equal(themed, s.Contains("ThemedBoardPanel"));
		Assert.Equal(!themed, s.Contains("PopupText: Do you like our game?"));
		Assert.DoesNotContain("PromoPanel", s);
		// The count of opens goes up from 1 to 2 on this start.
		Assert.Equal(2, PlayerPrefs.GetInt("numGameOpens"));
		InitScene.firstGameOpen = true;
		// Hiding both themed boards and resetting rateShown makes the rate prompt show in any
		// month.
		PlayerPrefs.SetString("Christmas", "hidden");
		PlayerPrefs.SetString("Helloween", "hidden");
		PlayerPrefs.SetInt("rateShown", 0);
		Player.LoadScene("InitScene");
		Assert.Contains("PopupText: Do you like our game?", Screen("PopupText"));
		// firstGameOpen is not set again before this load, so the once-a-process part does not run
		// and no prompt appears.
		Player.LoadScene("InitScene");
		Assert.DoesNotContain("PopupText", Player.Command("show"));
		// Promos are keyed by language, and each is one pipe-separated record whose title and
		// message the panel shows.
		Offer("promos", new JObject { ["EN"] = "|Winter cup|Double coins all week|PLAY|OnlineScene|yes|yes|1.0|monopoli|no|no" });
		InitScene.firstGameOpen = true;
		PlayerPrefs.SetInt("rateShown", 0);
		Player.LoadScene("InitScene");
		Assert.Contains("PromoPanel/YellowPanel/MessageText: Double coins all week", Screen("Winter cup"));
		Assert.DoesNotContain("PopupText", Player.Command("show"));   // the rating prompt waits for a start without a promo
		// rateShown is left at 0, so the prompt can still show on a later start.
		Assert.Equal(0, PlayerPrefs.GetInt("rateShown"));
	}
}
