using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

/// The web-site stand-in's answers and refusals per endpoint, in the forms the scenes parse.
public class WebServerTests
{
	static readonly HttpClient http = new HttpClient();

	/// A fresh site: no accounts, games, reports or mails.
	public static void Fresh()
	{
		WebServer.Start();
		foreach (string f in new[] { WebServer.AccountsFile, WebServer.ReportsFile, WebServer.MailFile })
			File.Delete(f);
	}

	public static string Get(string path)
	{
		HttpResponseMessage r = http.GetAsync(Config.WEB_URL + path).Result;
		return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
	}

	public static string Post(string path, params string[] kv)
	{
		var d = new Dictionary<string, string>();
		for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
		HttpResponseMessage r = http.PostAsync(Config.WEB_URL + path, new FormUrlEncodedContent(d)).Result;
		return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
	}

	public static string Register(string user, string pass, string email, string pass2 = null)
	{
		return Get("/Auth/registermobile/aff/android_monopoli/username/" + user + "/password/" + pass + "/password2/" + (pass2 ?? pass) + "/email/" + email);
	}

	static JObject Login(string user, string pass, bool restore = true)
	{
		string r = Get("/Auth/loginmobile/username/" + user + "/password/" + pass + "/gameID/monopoli/restoreIAP/" + restore);
		return r == "200 1" ? null : JObject.Parse(r.Substring(4));
	}

	[Fact]
	public void Register_AnswersEachCodeTheSceneHandles()
	{
		Fresh();
		Assert.Equal("200 1", Register("ann_1", "pass1", "ann@x.org", "pass2"));
		Assert.Equal("200 2", Register("a-b", "pass1", "ann@x.org"));
		Assert.Equal("200 9", Register("ann_1", "pass1", "ann@x.org"));
		Assert.Equal("200 3", Register("ann_2", "pass1", "ANN@x.org"));
		Assert.Equal("200 4", Register("Ann_1", "pass1", "other@x.org"));
		for (int i = 2; i <= 20; i++)
			Assert.Equal("200 9", Register("ann_" + i + "x", "pass1", "ann" + i + "@x.org"));
		Assert.Equal("200 5", Register("ann_late", "pass1", "late@x.org"));
	}

	[Fact]
	public void Login_RefusesAWrongPassword_AndRestoresPurchasesOnlyWhenAsked()
	{
		Fresh();
		Register("ben_1", "pass1", "ben@x.org");
		Assert.Null(Login("ben_1", "nope"));
		Assert.Null(Login("nobody", "pass1"));
		JObject me = Login("ben_1", "pass1");
		Assert.Equal("2", (string)me["role"]);
		Assert.Equal("0", (string)me["external_id"]);
		Post("/Users/mobilecoins", "userID", (string)me["id"], "reload", "5");
		Post("/Users/mobilecoins", "userID", (string)me["id"], "charge", "3", "productID", "ball");
		Assert.Equal("ball", (string)Login("ben_1", "pass1")["purchases"]);
		Assert.Equal("", (string)Login("ben_1", "pass1", false)["purchases"]);
		JObject guest = JObject.Parse(Get("/Auth/guestmobilelogin").Substring(4));
		Assert.StartsWith("Guest", (string)guest["nickname"]);
		Assert.Equal("1", (string)guest["role"]);
		Assert.Equal((string)guest["nickname"], (string)Login((string)guest["nickname"], (string)guest["password"])["nickname"]);
	}

	[Fact]
	public void Coins_BalanceReloadAndCharge_RefuseOverdraftsNegativeAmountsAndStrangers()
	{
		Fresh();
		Register("cat_1", "pass1", "cat@x.org");
		Assert.Equal("200 0", Post("/Users/mobilecoins", "userID", "1"));
		Assert.Equal("200 7", Post("/Users/mobilecoins", "userID", "1", "reload", "7"));
		Assert.Equal("200 4", Post("/Users/mobilecoins", "userID", "1", "productID", "DiceBlue", "charge", "3"));
		Assert.Equal("402 not_enough_coins", Post("/Users/mobilecoins", "userID", "1", "productID", "usa", "charge", "29"));
		Assert.Equal("400 bad_amount", Post("/Users/mobilecoins", "userID", "1", "productID", "x", "charge", "-50"));
		Assert.Equal("400 bad_amount", Post("/Users/mobilecoins", "userID", "1", "reload", "-2"));
		Assert.Equal("404 no_user", Post("/Users/mobilecoins", "userID", "99"));
		Assert.Equal("200 4", Post("/Users/mobilecoins", "userID", "1"));
	}

	[Fact]
	public void NothingOnOffer_PromoCodesAreRefused()
	{
		Fresh();
		Register("dan_1", "pass1", "dan@x.org");
		foreach (string code in new[] { "FREE", "1234", "dan_1" })
			Assert.Equal("200 invalid_code", Get("/Users/promocoins/playerID/1/code/" + code));
		Assert.Equal("200 0", Post("/Users/mobilecoins", "userID", "1"));
		Assert.Equal("200 ", Get("/Games/getpromo/lang/EN/gameID/monopoli/os/android/version/1.0/store/google"));
		Assert.Equal("200 0", Get("/Games/enableglass"));
		Assert.StartsWith("404", Get("/Games/translations"));
	}

	[Fact]
	public void ForgotPassword_MailsANewOne_OnlyToAKnownAddress()
	{
		Fresh();
		Register("eve_1", "pass1", "eve@x.org");
		Assert.Equal("200 1", Get("/Auth/mobileforgot/email/who@x.org"));
		Assert.False(File.Exists(WebServer.MailFile));
		Assert.Equal("200 9", Get("/Auth/mobileforgot/email/eve@x.org"));
		string mail = File.ReadAllText(WebServer.MailFile);
		string pass = mail.Substring(mail.LastIndexOf(": ") + 2).Trim();
		Assert.Contains("To: eve@x.org", mail);
		Assert.Null(Login("eve_1", "pass1"));
		Assert.NotNull(Login("eve_1", pass));
	}

	[Fact]
	public void Facebook_SignUp_NicknameChange_AndSocialPassword()
	{
		Fresh();
		Register("fay_1", "pass1", "fay@x.org");
		string fb = Get("/Auth/registermobilefacebook/aff/android_monopoli/id/777/is_new_scoped_id/yep/gender//first_name/Fay/last_name/B/atoken/t");
		Assert.Equal("200 9,f_777,777,2", fb);
		Assert.Equal(fb, Get("/Auth/registermobilefacebook/aff/android_monopoli/id/777/is_new_scoped_id/yep/gender//first_name/Fay/last_name/B/atoken/t"));
		Assert.Equal("200 not_logged", Post("/Users/changemobileusername", "id", "9", "new_nickname", "fay_fb"));
		Assert.Equal("200 invalid_nickname", Post("/Users/changemobileusername", "id", "2", "new_nickname", "f b"));
		Assert.Equal("200 nickname_taken", Post("/Users/changemobileusername", "id", "2", "new_nickname", "FAY_1"));
		Assert.Equal("200 ok", Post("/Users/changemobileusername", "id", "2", "new_nickname", "fay_fb"));
		JObject me = JObject.Parse(Get("/Auth/loginmobile/username/fay_fb/external_id/777/gameID/monopoli/restoreIAP/True").Substring(4));
		Assert.Equal(5, ((string)me["password"]).Length);
		Assert.Equal("200 1", Get("/Auth/loginmobile/username/fay_fb/external_id/778/gameID/monopoli/restoreIAP/True"));
		Assert.Equal("200 1", Get("/Auth/loginmobile/username/fay_1/external_id/0/gameID/monopoli/restoreIAP/True"));
		Assert.Equal("200 not_logged", Post("/Auth/setfbpass/", "currentpass", (string)me["password"], "newpass", "longer1", "ext_id", "0"));
		Assert.Equal("200 wrong_password", Post("/Auth/setfbpass/", "currentpass", "xxxxx", "newpass", "longer1", "ext_id", "777"));
		Assert.Equal("200 invalid_password", Post("/Auth/setfbpass/", "currentpass", (string)me["password"], "newpass", "short", "ext_id", "777"));
		Assert.Equal("200 ok", Post("/Auth/setfbpass/", "currentpass", (string)me["password"], "newpass", "longer1", "ext_id", "777"));
		Assert.NotNull(Login("fay_fb", "longer1"));
	}

	[Fact]
	public void Rankings_CountWinsInTheirPeriod_StatsForUnknownPlayersAreEmpty()
	{
		Fresh();
		Register("gus_1", "pass1", "gus@x.org");
		Register("hal_1", "pass1", "hal@x.org");
		WebServer.RecordGame(new[] { "gus_1", "hal_1" }, "hal_1", 20, true);
		string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
		File.WriteAllText(WebServer.AccountsFile, File.ReadAllText(WebServer.AccountsFile).Replace(today, DateTime.UtcNow.AddDays(-3).ToString("yyyy-MM-dd")));
		WebServer.RecordGame(new[] { "gus_1", "hal_1", "Robot" }, "gus_1", 30, true);
		WebServer.RecordGame(new[] { "gus_1", "hal_1" }, "hal_1", 1, false);
		JArray daily = JArray.Parse(Get("/Games/topperiod/game/monopoli/period/daily").Substring(4));
		JArray weekly = JArray.Parse(Get("/Games/topperiod/game/monopoli/period/weekly").Substring(4));
		Assert.Equal("[{\"nickname\":\"gus_1\",\"avatar_thumb\":\"/avatars/default.png\",\"wins\":1}]", daily.ToString(Newtonsoft.Json.Formatting.None));
		Assert.Equal(2, weekly.Count);
		Assert.StartsWith("404", Get("/Games/topperiod/game/monopoli/period/yearly"));
		JArray top = JArray.Parse(Get("/Games/top100/game/monopoli").Substring(4));
		Assert.Equal("gus_1 1010, hal_1 1000", top[0]["nickname"] + " " + top[0]["elo_points"] + ", " + top[1]["nickname"] + " " + top[1]["elo_points"]);
		Assert.Equal("200 {\"stats\":[],\"history\":[]}", Get("/Users/user/mobile/true/nickname/nobody"));
	}
}
