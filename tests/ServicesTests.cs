/*
 * Drives the running game through the player to check the coin store, ad removal, sharing and push
 * registration from start to finish. Menu starts the web and game servers, logs out, marks the
 * next InitScene load as a first open and picks English. The tests then send text commands and
 * read the results from Player.Output or the "show" dump. A purchase succeeds only while the
 * static Store.paid is true, so each test that sets it clears it again in finally. Balance asks
 * the site for the logged-in player's coins.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Harness;

/// The service jobs through the player: the coin store, removing ads, sharing, push registration.
public class ServicesTests
{
	/// <summary>
	/// Splitting the whole log on text gives one more piece than there are matches. For example, "a
	/// x b x" split on "x" gives three pieces, so the count is 2.
	/// </summary>
	static int Count(string text)
	{
		return Player.Output.Split(text).Length - 1;
	}

	static void Menu()
	{
		WebServer.Start();
		GameServer.Start();
		ModelLocator.getInstance().logout();
		// Setting firstGameOpen before the load makes InitScene take its first-open path, where
		// "click en" then picks the language.
		InitScene.firstGameOpen = true;
		Harness.Start("InitScene");
		Do("click en");
	}

	static string Balance()
	{
		// The reply comes back as "status body". Before any paid purchase it is "200 0", and after
		// the 300 pack it is "200 300", so the body is the coin count.
		return WebSite.Post("/Users/mobilecoins", "userID", ModelLocator.getInstance().selfPlayerInfo.id + "");
	}

	[Fact]
	public void BuyCoins_PriceListShows_AnUnpaidPurchaseChangesNothing_APaidOneCreditsTheCoins()
	{
		Menu();
		Do("click OnlineButton", "wait 0.2");
		Login("buyer_" + Environment.TickCount % 100000);
		Player.Command("click CoinsButton");
		string s = Screen("BUY FOR");
		Assert.Contains("ItemCanvas1/coins_50: BUY FOR $0.99", s);
		Assert.Contains("ItemCanvas3/coins_700: BUY FOR $9.99", s);
		Do("click coins_50", "wait 1");
		// An unpaid purchase is logged, but the coin button and the site balance both stay at 0.
		Assert.Contains("[Store] purchase coins_50: unpaid", Player.Output);
		Assert.Contains("CoinsButton: 0", Player.Command("show"));
		Assert.Equal("200 0", Balance());
		// Store.paid is static and would make purchases in the other tests succeed if it were left
		// true.
		try {
			Store.paid = true;
			Do("click CoinsButton", "click coins_300");
			Assert.Contains("CoinsButton: 300", Screen("CoinsButton: 300"));
			Assert.Equal("200 300", Balance());
		} finally {
			Store.paid = false;
		}
	}

	[Fact]
	public void RemoveAds_UnpaidLeavesThemOn_AnAdAskedForAfterAGameShowsNothing_PaidTurnsThemOff()
	{
		Menu();
		Do("click SoloButton", "wait 0.2", "click RemoveADSButton", "wait 1.1");
		Assert.Contains("[Store] purchase remove_ads: unpaid", Player.Output);
		Assert.Contains("/RemoveADSButton [button]", Player.Command("show"));
		Do("click StartButton", "wait 1", "click ExitButton", "click PopupButton0");
		// While ads are still on, leaving the game asks for an ad once and logs that none is
		// available. RunUntil polls the log until that single line appears.
		Assert.True(Player.RunUntil(() => Count("[Appodeal] show 3: no ad") == 1, 3));
		try {
			Store.paid = true;
			Do("click SoloButton", "wait 0.2", "click RemoveADSButton", "wait 1.1");
			Assert.DoesNotContain("RemoveADSButton", Player.Command("show"));
			Do("click StartButton", "wait 1", "click ExitButton", "click PopupButton0", "wait 1");
			// Only the log after the last scene marker is checked, which shows that leaving the
			// game ended in InitScene.
			Assert.Contains("[SCENE] InitScene", Player.Output.Substring(Player.Output.LastIndexOf("[SCENE]")));
			// The count is still the 1 from the unpaid round, so after the paid removal no ad was
			// asked for.
			Assert.Equal(1, Count("[Appodeal] show"));
		} finally {
			Store.paid = false;
			// Billing.getInstance() is shared across tests, so its adsDisabled flag is cleared
			// together with Store.paid.
			Billing.getInstance().adsDisabled = false;
		}
	}

	[Fact]
	public void Share_FromTheMenu_AndFromTheWaitingRoomWithTheRoomsInviteCode()
	{
		Menu();
		Player.Command("click ShareButton");
		Assert.Contains("SharePanel/Panel/Holder/Share/Text: Share", Player.Command("show"));
		Assert.Contains("[NativeShare] Come to play Oblalin https://game.example/inv/\n", Player.Command("click SharePanel/Panel/Holder/Share"));
		Assert.DoesNotContain("SharePanel", Player.Command("show"));

		Do("click OnlineButton", "wait 0.2");
		Login("host_" + Environment.TickCount % 100000);
		Do("click CreateRoomButton", "wait 0.2", "click CreateButton");
		Assert.Contains("InviteFriendsButton", Screen("InviteFriendsButton"));
		Do("click InviteFriendsButton");
		// The room must have a real id for the invite link to carry it.
		Assert.NotEqual("0", Scenes.getParam("roomID"));
		// The invite code is SimpleCrypto.Crypt of "room" plus the room id, so room 12 encrypts
		// "room12". The trailing newline checks that the code ends the shared line.
		Assert.Contains("/inv/" + SimpleCrypto.Crypt("room" + Scenes.getParam("roomID")) + "\n", Player.Command("click InvitePanel/Panel/Holder/Share"));
		Do("click BackButton", "wait 0.5");
	}

	[Fact]
	public void Share_FromTheGameOverPanel()
	{
		// The saved two-player game is altered (capitalWin 1600, player 0 on square 36) so that
		// the next roll leads to the game-over panel, which the test waits for below.
		JObject game = Board.State(2, 1500, true);
		game["capitalWin"] = 1600;
		game["players"][0]["data"]["placeIndex"] = 36;
		Board.Resume(game, 2, 2);
		// Waits until the resumed board's view exists and its roll button is active, because
		// clicking it any earlier would hit nothing.
		Assert.True(Player.RunUntil(() => Board.View != null && Board.View.rollButtonImage.activeInHierarchy, 60));
		Player.Command("click RollButtonImage");
		Assert.Contains("GameOverPanel/Panel/ShareButton [button]", Screen("GameOverPanel/Panel/ShareButton"));
		Assert.Contains("[UniShare] screenshot", Player.Command("click GameOverPanel/Panel/ShareButton"));
	}

	[Fact]
	public void Push_RegistersThePlayerAtTheLobby_AsAGuestToo()
	{
		Menu();
		Do("click OnlineButton", "wait 0.2");
		Login("push_" + Environment.TickCount % 100000);
		// The newline right after the id shows that a registered player is registered without the
		// guest suffix.
		Assert.Contains("[UTNotifications] register " + ModelLocator.getInstance().selfPlayerInfo.id + "\n", Player.Output);
		Do("click BackButton", "wait 0.2", "click GuestButton");
		Assert.Contains("NicknameText: Guest", Screen("NicknameText: Guest"));
		// A guest's registration carries the same id form followed by " guest".
		Assert.Contains("[UTNotifications] register " + ModelLocator.getInstance().selfPlayerInfo.id + " guest", Player.Output);
	}
}
