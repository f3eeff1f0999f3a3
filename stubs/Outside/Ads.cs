// Stand-in for the ad services (Chartboost SDK and Vungle): a small stand-in, not the real SDKs.
// No ad is ever available, cached or visible, so showing or playing one does nothing.

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;
		public CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		public static bool isImpressionVisible() { return false; }
		public static void showInterstitial(CBLocation location) { }
	}
}

public static class Vungle
{
	public static bool isAdvertAvailable() { return false; }
	public static void playAdWithOptions() { }
}
