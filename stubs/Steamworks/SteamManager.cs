// Stand-in for Steamworks.NET's SteamManager: this program never runs on Steam.
public static class SteamManager
{
	public static bool Initialized
	{
		get { return false; }
	}
}
