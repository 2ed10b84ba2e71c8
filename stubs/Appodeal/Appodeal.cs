// Stand-in for the Appodeal ads plugin: no ad network here, so an ad asked for shows nothing.
namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 3;

		public static void disableLocationPermissionCheck()
		{
		}

		public static void initialize(string appKey, int adTypes)
		{
		}

		public static void show(int adTypes)
		{
			UnityEngine.Debug.Log("[Appodeal] show " + adTypes + ": no ad");
		}
	}
}
