// Stand-in for the AdMob plugin's AdMobAndroid class, which can't be had here: it shows no ad and only
// tells the host of each call.
using UnityEngine;

public class AdMobAndroid
{
	public static void displayInterstital() { Engine.Say("ad: displayInterstital"); }

	public static void hideBanner(bool shouldHide) { Engine.Say("ad: hideBanner(" + shouldHide.ToString().ToLower() + ")"); }
}
