using UnityEngine;

/// <summary>
/// Main menu; the other scenes read only its settings.
/// </summary>
public class MainScript : MonoBehaviour {
	
	public static bool ShowInterstitialAfterPlayIsPressed = true;
	public static bool InterstitialShownAfterPlayIsPressed = false;
	
	public static bool AskToRate = true;
	public static int RatePoppingFrequency = 3;
	public static string RateAddress = "market://details?id=com.example.parkinggame";
	
	public static int FontSizeBasePopUpWindow_DorroRo = 22;
}
