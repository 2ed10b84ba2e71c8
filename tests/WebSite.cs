/*
 * Helpers through which tests reach the web server directly over HTTP at Config.WEB_URL. Each
 * reply is turned into a "status body" string such as "200 3", so tests can compare it with a
 * single Assert.Equal. Fresh starts the server and deletes its accounts, reports and mail files.
 * Register creates an account through a GET whose path carries the values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

/// What the tests ask of the web-site stand-in directly: a fresh site, an account.
public static class WebSite
{
	/// <summary>
	/// A single HttpClient is shared by every call.
	/// </summary>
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
		// .Result blocks until the reply arrives, so the calling test waits for it.
		HttpResponseMessage r = http.GetAsync(Config.WEB_URL + path).Result;
		return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
	}

	public static string Post(string path, params string[] kv)
	{
		var d = new Dictionary<string, string>();
		// kv holds names and values in turn. A repeated name keeps its last value, and an odd
		// count throws when kv[i + 1] is read.
		for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
		HttpResponseMessage r = http.PostAsync(Config.WEB_URL + path, new FormUrlEncodedContent(d)).Result;
		return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
	}

	public static string Register(string user, string pass, string email, string pass2 = null)
	{
		// The values go into the path segments as given, and pass2 defaults to pass so that both
		// passwords match.
		return Get("/Auth/registermobile/aff/android_monopoli/username/" + user + "/password/" + pass + "/password2/" + (pass2 ?? pass) + "/email/" + email);
	}
}
