/// <summary>
/// Holds static settings read across the client: game server host and port, web endpoints,
/// timeouts, chat and image sizes, store links and service keys. Static fields initialize in
/// textual order, so each derived URL is built once from WEB_URL, HOST, OS or GAME_ID. Those fields
/// must stay declared above their users, and changing one later leaves already-built URLs
/// unchanged. The environment variables GAME_SERVER_HOST, GAME_WEB_URL and GAME_SERVER_PORT
/// override the built-in host, web root and port.
/// </summary>
public class Config{
    public static string GS = "android.";
    public static string HOST = "play-hub.example";
    /// <summary>
    /// Without GAME_SERVER_HOST this is GS followed by HOST. The ?? operator only falls back on
    /// null, so a variable that is set but empty gives an empty host.
    /// </summary>
    public static string BGO_HOST = System.Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? Config.GS + Config.HOST;
    
    public static string WEB_URL = System.Environment.GetEnvironmentVariable("GAME_WEB_URL") ?? "https://"+Config.HOST;
	public static string CHINA_HOST = "203.0.113.10";
	/// <summary>
	/// Derived from CHINA_HOST above and uses plain http, unlike WEB_URL.
	/// </summary>
	public static string CHINA_WEBHOST = "http://"+Config.CHINA_HOST;
	public static string NOTIFICATION_SERVER = "http://play-hub.example:8080";
    public static string OS = "android";
	public static bool ENABLE_IAP = true;
	public static bool ALWAYS_SHOW_ADS = true;

	/// <summary>
	/// A missing, empty or non-numeric GAME_SERVER_PORT makes TryParse return false, so the port
	/// becomes 16100.
	/// </summary>
	public static int GAME_PORT = int.TryParse(System.Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int port) ? port : 16100;
	public static string ANDROID_STORE = "google";
	public static string PRESELECTED_LANG = "";
	public static string GAME_ID = "monopoli";

	public static int FOR_SALE_PANEL_TIMEOUT = 10;
	public static int ROLL_TIMEOUT = 10;
	public static int AUCTION_TIMEOUT_SECONDS = 10;
	//#################################################################################
	//ADS
	public static string AD_ID = "YOUR_AD_APP_ID";
	public static string AD_ID_IOS = "YOUR_AD_APP_ID_IOS";
	public static string AD_VIDEO_ID_ANDROID = "YOUR_AD_VIDEO_ID_ANDROID";
	public static string AD_VIDEO_ID_IOS = "YOUR_AD_VIDEO_ID_IOS";
	public static string ADINCUBE_KEY = "YOUR_ADINCUBE_KEY";
	public static string ADINCUBE_IOS_KEY = "YOUR_ADINCUBE_IOS_KEY";
	public static string ADMOB_UNIT_ID = "YOUR_ADMOB_UNIT_ID";
    //###############################################################
    //URLs
    public static string RELOAD_COINS_URL = Config.WEB_URL + "/Users/mobilecoins";
    /// <summary>
    /// This URL and others such as RULES_URL, RANKINGS_URL, PROFILE_URL, UPLOAD_AVATAR_URL and
    /// PROMO_COINS_URL end in a slash. A nickname, language, period or ID is appended to them at
    /// the point of use.
    /// </summary>
    public static string STATS_URL = Config.WEB_URL + "/Users/user/mobile/true/nickname/";
    public static string TERMS_URL = Config.WEB_URL + "/Help/terms";
    public static string PRIVACY_POLICY_URL = Config.WEB_URL + "/Help/privacypolicy";
    public static string RULES_URL = Config.WEB_URL + "/Help/mobilemonopolihelp/v2/true/lang/";
    public static string SUGGEST_URL = Config.WEB_URL + "/Help/gameerr";
    public static string TOP100_URL = Config.WEB_URL + "/Games/top100/game/monopoli";
    public static string RANKINGS_URL = Config.WEB_URL + "/Games/topperiod/game/monopoli/period/";
    public static string PROFILE_URL = Config.WEB_URL + "/Users/user/userID/";
    /// <summary>
    /// The registration URLs tag the source with OS and the game name, giving android_monopoli with
    /// the values above. OS must therefore stay declared before them.
    /// </summary>
    public static string REGISTER_URL = Config.WEB_URL + "/Auth/registermobile/aff/" + Config.OS + "_monopoli";
    public static string REGISTER_FB_URL = Config.WEB_URL + "/Auth/registermobilefacebook/aff/" + Config.OS + "_monopoli";
    public static string REGISTER_STEAM_URL = Config.WEB_URL + "/Auth/registersteam/aff/" + Config.OS + "_monopoli";
    public static string LOGIN_URL = Config.WEB_URL + "/Auth/loginmobile";
    public static string GET_STEAM_FRIENDS_URL = Config.WEB_URL + "/Auth/steamfriendsonrento";
    public static string FORGOT_URL = Config.WEB_URL + "/Auth/mobileforgot";
    public static string AVATARS_URL = Config.WEB_URL + "/avatars/";
    public static string UPLOAD_AVATAR_URL = Config.WEB_URL + "/Users/upload-picture/userID/";
    public static string PASSWORD_URL = Config.WEB_URL + "/Auth/changepassmobile";
    public static string GUEST_URL = Config.WEB_URL + "/Auth/guestmobilelogin";
	/// <summary>
	/// Built from GAME_ID, which is declared above for the same initialization-order reason.
	/// </summary>
	public static string GOOGLE_LOGIN_URL = Config.WEB_URL + "/Auth/registergoogle/gameID/" + Config.GAME_ID;
	public static string CHANGE_NICK_URL = Config.WEB_URL + "/Users/changemobileusername";
	public static string PROMO_COINS_URL = Config.WEB_URL + "/Users/promocoins/playerID/";
	public static string SET_FB_GOOGLE_PASS_URL = Config.WEB_URL + "/Auth/setfbpass/";

    public static int RECONNECT_TIME = 8000;
    public static string TEXTS_URL = Config.WEB_URL + "/Games/translations";

    public static string INFO_EDIT_URL = Config.WEB_URL + "/Users/mobileedit";
    public static string REPORT_BUG_URL = Config.WEB_URL + "/Help";
    public static string ERROR_URL = Config.WEB_URL + "/Help/reporterror";
    //#################################################################################
    //Security
    public static string SECURITY_HASH_STRING = "YOUR_SECURITY_HASH_STRING";
    //###############################################################
    
    // GLOBALS
    public static int ELAPSE_SECONDS_TRESHHOLD = 10;
    public static int TURN_SOUND_TRESHHOLD = 180;
    public static int CHAT_MESSAGE_MAX = 200;
    public static int CHAT_BALOON_HIDE_TIMEOUT_MS = 3500;
    public static int AD_WIDTH = 640;
    public static int AD_HEIGHT = 100;
    public static int THUMB_WIDTH = 64;
    public static int THUMB_HEIGHT = 64;
    public static int AVATAR_WIDTH = 256;
    public static int AVATAR_HEIGHT = 256;
    public static int SEEK_ROOM_TIMEOUT_MS = 30000;
    public static string YOUTUBE_GAMEPLAY = "https://youtu.be/_Sir7iz_Yss";
    //###############################################################
    
    //##############################################################
    // NEW VERSION OF MONOPOLY
    public static int CHAT_LIMIT_MESSAGES = 50;
	public static int CHAT_MSG_MAX_LENGHT = 200;
    public static int ANNOUNCES_HIDE_SECS = 12;
	//##############################################################
	// FB
	public static string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";// Oblalin desktop
	/// <summary>
	/// These two use BGO_HOST, not WEB_URL, with a fixed https scheme. They follow GAME_SERVER_HOST
	/// rather than GAME_WEB_URL.
	/// </summary>
	public static string FACEBOOK_DESKTOP_LOGIN_URL = "https://"+Config.BGO_HOST+"/Facebook/loginregisterdesktopapp";
	public static string FACEBOOK_DESKTOP_GET_TOKEN_URL = "https://"+Config.BGO_HOST+"/Facebook/desktopappgettoken";
	/// <summary>
	/// Copies WEB_URL as it stood at initialization.
	/// </summary>
	public static string FACEBOOK_APP_ORIGIN = Config.WEB_URL;
	public static string[] FACEBOOK_PERMISSIONS = new string[] {"email", "public_profile", "user_friends"};
	public static string GOOGLE_LICENSE_KEY = "YOUR_GOOGLE_LICENSE_KEY";
	//##############################################################
	//URLs STORES
	public static string GOOGLE_PLAY_URL = "market://details?id=air.bg.lan.Monopoli";// your android store
	/// <summary>
	/// The string pieces join with no separator added between them, so each ampersand has to stay
	/// inside a literal.
	/// </summary>
	public static string APPLE_STORE_URL = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?" +
	"id=1231737310&pageNumber=0&" +
	"sortOrdering=2&" +
	"type=Purple+Software" +
	"&mt=8";// your IOS store
	
	public static string AMAZON_STORE_URL = "amzn://apps/android?asin=B00QQMHAP4";// your amazon store
	public static string SAMSUNG_STORE_URL = "samsungapps://ProductDetail/air.bg.lan.Monopoli";// your samsung store
	public static string WINDOWS_STORE_URL = "ms-windows-store://pdp/?ProductId=9nblggh4x4gn";

	public static string APPLE_OSX_STORE_URL = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?" +
	"id=1132217230&pageNumber=0&" +
	"sortOrdering=2&" +
	"type=Purple+Software" +
	"&mt=8";// your IOS osx store
	

	public static string STEAM_STORE_URL = "http://store.steampowered.com/app/663390/Oblalin_Fortune__Multiplayer_Board_Game/"; 

	public static string DISCORD_GLOBAL_CHANNEL = "https://discord.gg/Patwtbv";
	public static string DISCORD_CHINA_CHANNEL = "https://discord.gg/BpJMzrS";

	/// <summary>
	/// Browser https counterparts of the scheme-based store links above.
	/// </summary>
	public static string GOOGLE_PLAY_URL_WEB = "https://play.google.com/store/apps/details?id=air.bg.lan.Monopoli";
	public static string APPLE_STORE_URL_WEB = "https://itunes.apple.com/us/app/oblalin-fortune-dice-board-game/id1231737310?ls=1&mt=8";
	public static string WINDOWS_STORE_URL_WEB = "https://www.microsoft.com/store/apps/9nblggh4x4gn";
	//##############################################################
	//FLURRY
	public static string FLURRY_ANDROID_API_KEY = "YOUR_FLURRY_ANDROID_API_KEY";
	public static string FLURRY_IOS_API_KEY = "YOUR_FLURRY_IOS_API_KEY";
}
