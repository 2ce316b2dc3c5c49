// Stand-in for the ad and analytics SDK's controller (AdJpController): holds only what the scripts call.
// Ads are recorded in `requests` (e.g. "DisplayBanner banner1") and never shown; no interstitial is ever ready;
// the GA_Log* analytics only log (Debug.Log).
using System.Collections.Generic;
using UnityEngine;

public class AdJpController : MonoBehaviour
{
	public static AdJpController Instance;
	public string prevScreen = string.Empty;
	public string curScreen = string.Empty;
	public readonly List<string> requests = new List<string>();

	void Awake() { Instance = this; }

	public void DisplayBanner(string name) { requests.Add("DisplayBanner " + name); }
	public void HideBanner(string name) { requests.Add("HideBanner " + name); }
	public void LoadInterstitial() { requests.Add("LoadInterstitial"); }
	public bool IsInterstitialReady() { return false; }
	public void ShowMainMenuInterstitial() { requests.Add("ShowMainMenuInterstitial"); }
	public void ShowMainBetweenLevelsInterstitial() { requests.Add("ShowMainBetweenLevelsInterstitial"); }
	public bool ShowExitInterstital() { requests.Add("ShowExitInterstital"); return false; }
	public void ShowIcons(string placement, bool show) { requests.Add("ShowIcons " + placement + " " + show); }
	public void InitPush() { requests.Add("InitPush"); }
	public void DisplayRecommendedApps() { requests.Add("DisplayRecommendedApps"); }

	public static void GA_LogScreen(string screen) { Debug.Log("GA screen: " + screen); }
	public static void GA_LogEvent(string category, string action, string label, long value) { Debug.Log("GA event: " + category + ", " + action + ", " + label + ", " + value); }
	public static void GA_LogSocial(string network, string action, string target) { Debug.Log("GA social: " + network + ", " + action + ", " + target); }
	public static void GA_LogTransaction(string sku, double price) { Debug.Log("GA transaction: " + sku + ", " + price); }
}
