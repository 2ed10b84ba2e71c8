// Stands in for the game's web site (accounts, coins, promo codes and offers, profile, rankings, reports): a plain HttpListener on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

public static class WebServer
{
	class Account
	{
		public int id, role = 2, coins, elo_points = 1000;
		public string nickname, password, email = "", external_id = "0", first_name = "", last_name = "", ip = "";
		public DateTime created = DateTime.UtcNow;
		public List<string> purchases = new List<string>();
		public List<string> usedCodes = new List<string>();
	}

	class Game
	{
		public string[] participants;
		public string winner;
		public int minutes;
		public bool finished;
		public DateTime date_end = DateTime.UtcNow;
	}

	class Site
	{
		public int nextId = 1;
		public List<Account> users = new List<Account>();
		public List<Game> games = new List<Game>();
		public Dictionary<string, int> promoCodes = new Dictionary<string, int>();
		public Dictionary<string, string> promos = new Dictionary<string, string>();
		public bool enableGlass;
	}

	const int REGISTRATIONS_PER_HOUR = 20;
	const string AVATAR = "/avatars/default.png";
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
	static HttpListener listener;
	static readonly Random random = new Random();

	public static string DataDir { get { string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR"); return string.IsNullOrEmpty(d) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data") : d; } }
	public static string AccountsFile { get { return Path.Combine(DataDir, "web_accounts.json"); } }
	public static string ReportsFile { get { return Path.Combine(DataDir, "web_reports.txt"); } }
	public static string MailFile { get { return Path.Combine(DataDir, "web_mail.txt"); } }

	/// <summary>Starts listening on Config.WEB_URL when it names this machine; a port already served is left to its server.</summary>
	public static void Start()
	{
		Uri uri = new Uri(Config.WEB_URL);
		if (listener != null || !uri.IsLoopback)
			return;
		listener = new HttpListener();
		listener.Prefixes.Add("http://" + uri.Host + ":" + uri.Port + "/");
		try {
			listener.Start();
		} catch (HttpListenerException) {
			return;
		}
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>What the game server reports when an online game ends: the players, the winner, its length.</summary>
	public static void RecordGame(string[] participants, string winner, int minutes, bool finished)
	{
		lock (listener ?? new object()) {
			Directory.CreateDirectory(DataDir);
			Site s = Load();
			s.games.Add(new Game { participants = participants, winner = winner, minutes = minutes, finished = finished });
			foreach (Account a in s.users.Where(u => finished && participants.Contains(u.nickname)))
				a.elo_points += a.nickname == winner ? 10 * (participants.Length - 1) : -10;
			Save(s);
		}
	}

	static void Serve()
	{
		while (listener.IsListening) {
			HttpListenerContext c;
			try {
				c = listener.GetContext();
			} catch (Exception) {
				return;
			}
			int status = 200;
			byte[] body;
			try {
				lock (listener)
					body = Answer(c.Request, ref status);
			} catch (Exception e) {
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			c.Response.StatusCode = status;
			c.Response.ContentLength64 = body.Length;
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
	}

	static byte[] Answer(HttpListenerRequest req, ref int status)
	{
		if (req.Url.AbsolutePath.StartsWith("/avatars/"))
			return blankPng;
		string[] seg = req.Url.AbsolutePath.Substring(1).Split('/').Select(Uri.UnescapeDataString).ToArray();
		Dictionary<string, string> f = new Dictionary<string, string>();
		for (int i = 2; i + 1 < seg.Length; i += 2)
			f[seg[i]] = seg[i + 1];
		if (req.HasEntityBody) {
			string form = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			foreach (string kv in form.Split('&').Where(kv => kv.Contains("=")))
				f[WebUtility.UrlDecode(kv.Substring(0, kv.IndexOf('=')))] = WebUtility.UrlDecode(kv.Substring(kv.IndexOf('=') + 1));
		}
		string ep = seg.Length >= 2 ? seg[0] + "/" + seg[1] : string.Empty;
		string ip = req.RemoteEndPoint.Address.ToString();
		Directory.CreateDirectory(DataDir);
		Site s = Load();
		string reply;
		switch (ep) {
			case "Auth/registermobile": reply = Register(s, f, ip); break;
			case "Auth/registermobilefacebook": reply = RegisterFacebook(s, f, ip); break;
			case "Auth/loginmobile": reply = Login(s, f); break;
			case "Auth/guestmobilelogin": reply = LoginReply(Add(s, new Account { nickname = "Guest" + s.nextId, password = Code(8), role = 1, ip = ip }), false); break;
			case "Auth/mobileforgot": reply = Forgot(s, f); break;
			case "Auth/setfbpass": reply = SetSocialPassword(s, f); break;
			case "Users/changemobileusername": reply = ChangeNickname(s, f); break;
			case "Users/mobilecoins": reply = Coins(s, f, ref status); break;
			case "Users/promocoins": reply = PromoCoins(s, f, ref status); break;
			case "Users/user": reply = Stats(s, f); break;
			case "Games/top100": reply = JsonConvert.SerializeObject(s.users.Where(u => u.role > 1).OrderByDescending(u => u.elo_points).Take(100).Select(u => new { u.nickname, avatar_thumb = AVATAR, u.elo_points })); break;
			case "Games/topperiod": reply = Period(s, f, ref status); break;
			case "Games/getpromo": reply = s.promos.FirstOrDefault(p => p.Key.Equals(Get(f, "lang"), StringComparison.OrdinalIgnoreCase)).Value ?? string.Empty; break;
			case "Games/enableglass": reply = s.enableGlass ? "1" : "0"; break;
			case "Help/gameerr": reply = Report(f); break;
			default: status = 404; reply = "not_found"; break;
		}
		Save(s);
		return Encoding.UTF8.GetBytes(reply);
	}

	static string Register(Site s, Dictionary<string, string> f, string ip)
	{
		string u = Get(f, "username"), p = Get(f, "password"), e = Get(f, "email");
		if (p != Get(f, "password2"))
			return "1";
		if (!Regex.IsMatch(u, "^[a-zA-Z0-9_]{4,16}$"))
			return "2";
		if (s.users.Any(a => a.email.Equals(e, StringComparison.OrdinalIgnoreCase)))
			return "3";
		if (Find(s, u) != null)
			return "4";
		if (TooMany(s, ip))
			return "5";
		Add(s, new Account { nickname = u, password = p, email = e, ip = ip });
		return "9";
	}

	static string RegisterFacebook(Site s, Dictionary<string, string> f, string ip)
	{
		string ext = Get(f, "id");
		if (ext == string.Empty)
			return "1";
		Account a = s.users.FirstOrDefault(x => x.external_id == ext);
		if (a == null) {
			if (TooMany(s, ip))
				return "6";
			a = Add(s, new Account { nickname = "f_" + ext, password = Code(5), external_id = ext, email = Get(f, "email"), first_name = Get(f, "first_name"), last_name = Get(f, "last_name"), ip = ip });
		}
		return "9," + a.nickname + "," + a.external_id + "," + a.id;
	}

	static string Login(Site s, Dictionary<string, string> f)
	{
		Account a = Find(s, Get(f, "username"));
		bool ok = a != null && (f.ContainsKey("external_id") ? a.external_id != "0" && a.external_id == f["external_id"] : a.password == Get(f, "password"));
		return ok ? LoginReply(a, Get(f, "restoreIAP") == "True") : "1";
	}

	static string LoginReply(Account a, bool restore)
	{
		return JsonConvert.SerializeObject(new {
			a.nickname, a.password, id = a.id + "", a.first_name, a.last_name, avatar_thumb = AVATAR, coins = a.coins + "", age = "0", gender = "",
			elo_points = a.elo_points + "", a.external_id, role = a.role + "", purchases = restore ? string.Join(",", a.purchases) : string.Empty });
	}

	static string Forgot(Site s, Dictionary<string, string> f)
	{
		Account a = s.users.FirstOrDefault(x => x.email != string.Empty && x.email.Equals(Get(f, "email"), StringComparison.OrdinalIgnoreCase));
		if (a == null)
			return "1";
		a.password = Code(6);
		File.AppendAllText(MailFile, "To: " + a.email + "\nYour new password for " + a.nickname + ": " + a.password + "\n\n");
		return "9";
	}

	static string SetSocialPassword(Site s, Dictionary<string, string> f)
	{
		Account a = s.users.FirstOrDefault(x => x.external_id != "0" && x.external_id == Get(f, "ext_id"));
		string p = Get(f, "newpass");
		if (a == null)
			return "not_logged";
		if (a.password != Get(f, "currentpass"))
			return "wrong_password";
		if (p.Length < 6 || p.Length > 16)
			return "invalid_password";
		a.password = p;
		return "ok";
	}

	static string ChangeNickname(Site s, Dictionary<string, string> f)
	{
		Account a = s.users.FirstOrDefault(x => x.id + "" == Get(f, "id"));
		string n = Get(f, "new_nickname");
		if (a == null)
			return "not_logged";
		if (!Regex.IsMatch(n, "^[a-zA-Z0-9_]{4,16}$"))
			return "invalid_nickname";
		if (Find(s, n) != null)
			return "nickname_taken";
		a.nickname = n;
		return "ok";
	}

	static string Coins(Site s, Dictionary<string, string> f, ref int status)
	{
		Account a = s.users.FirstOrDefault(x => x.id + "" == Get(f, "userID"));
		int charge, reload;
		int.TryParse(Get(f, "charge"), out charge);
		int.TryParse(Get(f, "reload"), out reload);
		if (a == null || charge < 0 || reload < 0 || charge > a.coins) {
			status = a == null ? 404 : charge > a.coins ? 402 : 400;
			return a == null ? "no_user" : charge > a.coins ? "not_enough_coins" : "bad_amount";
		}
		a.coins += reload - charge;
		if (f.ContainsKey("productID") && !a.purchases.Contains(f["productID"]))
			a.purchases.Add(f["productID"]);
		return a.coins + "";
	}

	static string PromoCoins(Site s, Dictionary<string, string> f, ref int status)
	{
		Account a = s.users.FirstOrDefault(x => x.id + "" == Get(f, "playerID"));
		string code = Get(f, "code");
		if (a == null) {
			status = 404;
			return "no_user";
		}
		if (!s.promoCodes.ContainsKey(code))
			return "invalid_code";
		if (a.usedCodes.Contains(code))
			return "used_code";
		a.usedCodes.Add(code);
		a.coins += s.promoCodes[code];
		return a.coins + "";
	}

	static string Stats(Site s, Dictionary<string, string> f)
	{
		Account a = Find(s, Get(f, "nickname"));
		if (a == null)
			return "{\"stats\":[],\"history\":[]}";
		List<Game> mine = s.games.Where(g => g.participants.Contains(a.nickname)).ToList();
		int rank = Math.Max(1, Math.Min(6, (a.elo_points - 600) / 200));
		return JsonConvert.SerializeObject(new {
			stats = new[] { new { game_id = Config.GAME_ID, num_games_won = mine.Count(g => g.winner == a.nickname), num_games = mine.Count, a.elo_points, rank } },
			history = mine.AsEnumerable().Reverse().Take(10).Select(g => new {
				game_id = Config.GAME_ID, date_end = g.date_end.ToLocalTime().ToString("yyyy-MM-dd HH:mm"), duration = g.minutes + "",
				participants = string.Join(",", g.participants), is_broken_game = g.finished ? "1" : "0", iWon = g.winner == a.nickname ? "true" : "false" }) });
	}

	static string Period(Site s, Dictionary<string, string> f, ref int status)
	{
		int days = Array.IndexOf(new[] { "daily", "weekly", "monthly" }, Get(f, "period"));
		if (days < 0) {
			status = 404;
			return "unknown_period";
		}
		DateTime from = DateTime.UtcNow.AddDays(-new[] { 1, 7, 30 }[days]);
		return JsonConvert.SerializeObject(s.games.Where(g => g.finished && g.winner != null && g.date_end >= from).GroupBy(g => g.winner)
			.Select(w => new { nickname = w.Key, avatar_thumb = AVATAR, wins = w.Count() }).OrderByDescending(w => w.wins).Take(100));
	}

	static string Report(Dictionary<string, string> f)
	{
		StringBuilder sb = new StringBuilder("--- " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\n");
		foreach (KeyValuePair<string, string> kv in f)
			sb.Append(kv.Key + ": " + (kv.Key == "image" ? "[PNG, " + kv.Value.Length + " base64 chars]" : kv.Value) + "\n");
		File.AppendAllText(ReportsFile, sb.ToString());
		return "ok";
	}

	static Account Add(Site s, Account a)
	{
		a.id = s.nextId++;
		s.users.Add(a);
		return a;
	}

	static Account Find(Site s, string nickname)
	{
		return s.users.FirstOrDefault(a => a.nickname.Equals(nickname, StringComparison.OrdinalIgnoreCase));
	}

	static bool TooMany(Site s, string ip)
	{
		return s.users.Count(a => a.ip == ip && a.role > 1 && a.created > DateTime.UtcNow.AddHours(-1)) >= REGISTRATIONS_PER_HOUR;
	}

	static string Get(Dictionary<string, string> f, string key)
	{
		return f.ContainsKey(key) ? f[key] : string.Empty;
	}

	static string Code(int length)
	{
		return new string(Enumerable.Range(0, length).Select(i => "abcdefghkmnpqrstuvwxyz23456789"[random.Next(30)]).ToArray());
	}

	static Site Load()
	{
		return File.Exists(AccountsFile) ? JsonConvert.DeserializeObject<Site>(File.ReadAllText(AccountsFile)) : new Site();
	}

	static void Save(Site s)
	{
		File.WriteAllText(AccountsFile, JsonConvert.SerializeObject(s, Formatting.Indented));
	}
}
