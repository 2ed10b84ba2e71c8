/*
 * Tests the pieces the scenes are built on, each by itself. Scenes.Load keeps only the parameters
 * of the latest call and gives "" for one that is absent; a Load made on another thread takes
 * effect on a later frame. Texts loads key=value lines, fills in [name] placeholders and puts a
 * common file over the language file. PopupManager calls back with the index of the button
 * pressed, and WWWClient requests are checked against a local HttpListener that answers, fails
 * with 500, or never replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Elnovex;
using UnityEngine;
using Xunit;
using static Harness;

/// The rules the menu and board jobs rest on: scene parameters, translations, popups and web requests.
public class PlumbingRulesTests
{
	[Fact]
	public void SceneParametersLastUntilTheNextLoadAndAnAbsentOneIsEmpty()
	{
		Scenes.Load("MonopolyScene", new Dictionary<string, string> { { "roomID", "7" }, { "isWatch", "true" } });
		// Load only stores the scene name as pending and does not switch at once.
		Assert.Equal("MonopolyScene", Oblalin.Client.OblalinMonoBehaviour.pendingScene);
		Assert.Equal("7", Scenes.getParam("roomID"));
		Assert.Equal("", Scenes.getParam("isRestore"));

		// The loose key, value pairs replace the dictionary from the first load, so isWatch is
		// gone.
		Scenes.Load("MonopolyScene", "roomID", "8", "isRestore", "true");
		Assert.Equal("8", Scenes.getParam("roomID"));
		Assert.Equal("", Scenes.getParam("isWatch"));

		Scenes.Load("OnlineScene", "dontLogin", "true");
		Assert.Equal("true", Scenes.getParam("dontLogin"));
		Assert.Equal("", Scenes.getParam("roomID"));

		// A null parameter set still clears the parameters of the earlier load.
		Scenes.Load("InitScene", null);
		Assert.Equal("", Scenes.getParam("dontLogin"));
		Scenes.Load("OnlineScene", "dontLogin", "true");
		Scenes.Load("InitScene");
		Assert.Equal("", Scenes.getParam("dontLogin"));
		// The pending name is cleared so the scene loads above do not run in later tests.
		Oblalin.Client.OblalinMonoBehaviour.pendingScene = "";
	}

	[Fact]
	public void ALoadFromTheSocketThreadChangesTheSceneOnTheNextFrame()
	{
		MenuScenesTests.Menu();
		var t = new Thread(() => Scenes.Load("WaitingOpenScene", "roomID", "12"));
		t.Start();
		t.Join();
		// The change is applied by the frame loop, which Player.RunUntil drives here with a limit
		// of 1.
		Assert.True(Player.RunUntil(() => Scenes.currentSceneName == "WaitingOpenScene", 1));
		Assert.Equal("12", Scenes.getParam("roomID"));
		Player.Reset();
	}

	[Fact]
	public void TextsTranslateByKeyWithPlaceholdersAndLayersTheCommonFile()
	{
		var texts = new Texts();
		// A key that is not loaded comes back as itself, and null comes back as "".
		Assert.Equal("PLAY SOLO", texts.get("PLAY SOLO"));
		Assert.Equal("", texts.get(null));

		// Lines are split on \r\n or \n, and the two characters \ and n in a value become a real
		// line break.
		texts.Load("red2=Red Road\r\nchance_red2=Advance to [red2] and [red2]\r\nbad line\r\n=x\r\nmulti=a\\nb", "de");
		// The language code is stored in upper case.
		Assert.Equal("DE", texts.lang);
		Assert.True(texts.isEngABC);
		Assert.Equal("Red Road", texts.get("red2"));
		Assert.Equal("a\nb", texts.get("multi"));
		var repl = new Dictionary<string, string> { { "red2", texts.get("red2") } };
		// Each [name] is replaced every time it appears; without a replacement table the
		// placeholders are left in place.
		Assert.Equal("Advance to Red Road and Red Road", texts.get("chance_red2", repl));
		Assert.Equal("Advance to [red2] and [red2]", texts.get("chance_red2", null));
		Assert.Equal("Check out our new Christmas themed game board",
			texts.get("Check out our new [board] themed game board", new Dictionary<string, string> { { "board", "Christmas" } }));

		// COMMON goes over the language; a new language replaces both.
		texts.Load("OK=Okay\nred2=Red Street", "de", false);
		Assert.Equal("Okay", texts.get("OK"));
		Assert.Equal("Red Street", texts.get("red2"));
		Assert.Equal("Advance to [red2] and [red2]", texts.get("chance_red2"));
		// Loading another language drops the common layer as well, so OK falls back to its own
		// key.
		texts.Load("red2=Красная", "ru");
		Assert.Equal("RU", texts.lang);
		Assert.False(texts.isEngABC);
		Assert.Equal("OK", texts.get("OK"));
	}

	[Fact]
	public void TheEnglishFileNamesEveryLandAndCardOfTheBoard()
	{
		var texts = new Texts();
		texts.Load(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Langs", "en")), "en");
		string[] keys = { "brown1", "darkblue2", "red2", "train4", "water", "lamp", "chance_immunity", "chest_birthday",
			"yellow_trap", "purple_steal", "win_online_game", "my_achievements", "rules" };
		// Each key must translate to something other than its own name, which is what get returns
		// for a missing key.
		foreach (string k in keys)
			Assert.NotEqual(k, texts.get(k));
		// Station initials are the two letters after the name's space (TradePanel).
		for (int i = 1; i <= 4; i++)
			Assert.True(texts.get("train" + i).Length - texts.get("train" + i).IndexOf(' ') > 2);
	}

	[Fact]
	public void APopupShowsItsTextAndButtonsAndAnswersWithTheButtonPressed()
	{
		MenuScenesTests.Menu();
		var answers = new List<string>();
		PopupManager.instance.ShowPopup("Sure?", "Yes", "No", i => answers.Add("two:" + i));
		string s = Show();
		Assert.Contains("/Init Canvas/PopupManager/PopupPanel/PopupText: Sure?", s);
		Assert.Contains("PopupButton0/Text: Yes", s);
		Assert.Contains("PopupButton1/Text: No", s);
		// Button 1 answers with index 1 and closes the popup.
		Player.Command("click PopupButton1");
		Assert.DoesNotContain("PopupText", Show());

		// Without a callback the popup gets a single OK button and no input field.
		PopupManager.instance.ShowPopup("Saved");
		s = Show();
		Assert.Contains("PopupButton0/Text: OK", s);
		Assert.DoesNotContain("PopupButton1", s);
		Assert.DoesNotContain("PopupInput", s);
		Player.Command("click PopupButton0");

		PopupManager.instance.ShowPopup("Failed", i => answers.Add("one:" + i));
		Player.Command("click PopupButton0");
		PopupManager.instance.ShowPopup("Dropped", "OK", i => answers.Add("ok:" + i));
		Player.Command("click PopupButton0");

		// Input popups pass the typed text together with the button index.
		PopupManager.instance.ShowInputPopup2("Password:", "", "", "JOIN", "Cancel", (text, i) => answers.Add(text + ":" + i));
		Player.Command("type PopupInput secret");
		Player.Command("click PopupButton0");
		PopupManager.instance.ShowInputPopup("Select username", "", "", "OK", (text, i) => answers.Add(text + ":" + i));
		Assert.Contains("PopupInput [input]: ", Show());
		Player.Command("type PopupInput bob");
		Player.Command("click PopupButton0");
		// The answers come in the order the buttons were pressed: "No" gave 1, and every
		// single-button popup gave 0.
		Assert.Equal(new[] { "two:1", "one:0", "ok:0", "secret:0", "bob:0" }, answers);

		PopupManager.instance.ShowPopup("Waiting", "OK", i => answers.Add("hidden"));
		// HidePopup closes the popup without calling its callback, so the count stays 5.
		PopupManager.instance.HidePopup();
		Assert.DoesNotContain("PopupText", Show());
		Assert.Equal(5, answers.Count);
	}

	[Fact]
	public void AWebRequestGetsOrPostsAndEndsInDoneFailOrTimeout()
	{
		int port = Harness.FreePort();
		var http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + port + "/");
		http.Start();
		var seen = new List<string>();
		// Each request is recorded as method, path and body; /slow is recorded but never answered
		// or closed.
		new Thread(() => {
			while (http.IsListening)
			{
				HttpListenerContext c;
				try { c = http.GetContext(); } catch (Exception) { return; }
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				lock (seen) seen.Add(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + body);
				if (c.Request.Url.AbsolutePath == "/slow") continue;
				c.Response.StatusCode = c.Request.Url.AbsolutePath == "/fail" ? 500 : 200;
				byte[] b = System.Text.Encoding.UTF8.GetBytes("reply " + body);
				c.Response.OutputStream.Write(b, 0, b.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		try
		{
			MenuScenesTests.Menu();
			MonoBehaviour host = ModelLocator.getInstance().currentMonoScene;
			string url = "http://127.0.0.1:" + port;
			var results = new List<string>();

			var get = new WWWClient(host, url + "/get");
			get.Request();
			// The handlers are set after Request(); results only come in while frames run in
			// Player.RunUntil below, so they are still caught.
			get.OnDone = www => results.Add("done " + www.text);
			get.OnFail = www => results.Add("fail");
			get.Timeout = 8;
			var post = new WWWClient(host, url + "/post");
			post.AddData("game", "monopoli");
			// The form fields are sent as "game=monopoli&msg=a+b", with the space encoded as +.
			post.AddData("msg", "a b");
			post.Request();
			post.OnDone = www => results.Add("posted " + www.text);
			var fail = new WWWClient(host, url + "/fail");
			fail.Request();
			fail.OnDone = www => results.Add("done?");
			fail.OnFail = www => results.Add("failed");
			var slow = new WWWClient(host, url + "/slow");
			slow.Request();
			slow.OnDone = www => results.Add("slow done?");
			slow.OnDisposed = () => results.Add("timeout");
			// /slow never replies, so only the 0.3 second timeout ends it, through OnDisposed and
			// not OnDone.
			slow.Timeout = 0.3f;

			Assert.True(Player.RunUntil(() => results.Count == 4, 60), string.Join(",", results));
			// Thirty more frames make sure no request reports twice; the count must stay 4.
			Player.Frames(30);
			Assert.Contains("done reply ", results);
			Assert.Contains("posted reply game=monopoli&msg=a+b", results);
			Assert.Contains("failed", results);
			Assert.Contains("timeout", results);
			Assert.Equal(4, results.Count);
			Assert.Contains("GET /get ", seen);
			Assert.Contains("POST /post game=monopoli&msg=a+b", seen);
		}
		finally
		{
			// Stopping the listener makes GetContext throw, which ends the background thread.
			http.Stop();
		}
	}
}
