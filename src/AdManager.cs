/*
 * Static gate for all ad calls. AreAdActive reads purchase flags from PlayerPrefs, and each show
 * method checks it before calling AdJpController.Instance. Start keeps this object and addObject
 * alive across scene loads; after a one-second delay it activates addObject, shows the banner and
 * loads an interstitial. SetScene moves the current screen into prevScreen on the controller, and
 * ShowFullScreen reads that value to decide on between-level ads. Other full-screen requests are
 * throttled by the static lastInterstitialTime stamp.
 */
using System.Collections;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class AdManager : MonoBehaviour
{
	public static string prevEditorScene = string.Empty;
	public static string curEditorScene = string.Empty;
	public GameObject addObject;
	/// <summary>
	/// Minimum seconds between full-screen ads, compared against Time.realtimeSinceStartup.
	/// </summary>
	static int minInterstitialTime = 120;
	/// <summary>
	/// Seconds since startup of the last recorded full-screen request, truncated to int; -1 means
	/// none yet.
	/// </summary>
	static int lastInterstitialTime = -1;

	public virtual void Start()
	{
		// Keeps this object and addObject alive across the Application.LoadLevel calls made by the
		// menus.
		Object.DontDestroyOnLoad(gameObject);
		Object.DontDestroyOnLoad(addObject);
		StartCoroutine(Init());
	}

	public virtual IEnumerator Init()
	{
		yield return new WaitForSeconds(1);
		addObject.SetActive(true);
		// Gives the just-activated object one frame before AdJpController.Instance is used.
		yield return null;
		if (AreAdActive())
		{
			AdJpController.Instance.DisplayBanner("banner1");
		}
		AdJpController.Instance.LoadInterstitial();
		AdJpController.Instance.InitPush();
	}
	
	public static string GetPrevScene()
	{
		return AdJpController.Instance.prevScreen;
	}
	
	public static void SetScene(string sceneName)
	{
		// Scene changes requested before the controller exists are dropped, so prevScreen keeps
		// its old value.
		if (AdJpController.Instance == null)
		{
			return;
		}
		AdJpController.Instance.prevScreen = AdJpController.Instance.curScreen;
		AdJpController.Instance.curScreen = sceneName;
		AdJpController.GA_LogScreen(("Scene_" + sceneName));
	}
	
	public static void CheckBannerOff()
	{
		if (!AreAdActive())
		{
			HideBanner();
		}
	}
	
	public static string GetVendorName()
	{
		return string.Empty;
	}
	
	public static bool AreAdActive()
	{
		// Any one of the three keys counts as a purchase; all three are then written so that later
		// checks on any single key also see it.
		if (PlayerPrefs.HasKey("shopMapPack1") || PlayerPrefs.HasKey("Upgrade110") || PlayerPrefs.HasKey("Upgrade170"))
		{
			PlayerPrefs.SetInt("shopMapPack1", 173);
			PlayerPrefs.SetInt("Upgrade110", 1);
			PlayerPrefs.SetInt("Upgrade170", 1);
			return false;
		}
		return true;
	}
	
	public static bool IsVendorReady()
	{
		return AdJpController.Instance.IsInterstitialReady();
	}
	
	public static void ResetTime()
	{
	}
	
	public static bool CanShowNextFullScreenAd()
	{
		// Example: with a last stamp of 10 and a minimum of 120, a call at 100 seconds gives 100 <
		// 130 and returns false, while a call at 140 returns true.
		if (Time.realtimeSinceStartup < lastInterstitialTime + minInterstitialTime)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	public static bool ShowIcons(string placement, bool show)
	{
		if (!AreAdActive())
		{
			return false;
		}
		AdJpController.Instance.ShowIcons(placement, show);
		return false;
	}
	
	public static bool ShowFullScreen(string mytype)
	{
		if (!AreAdActive())
		{
			return false;
		}
		// Between-level ads ignore the cooldown and show only when the previous screen was
		// loading; this branch returns false and leaves the stamp unchanged.
		if (mytype == "levels")
		{
			if (GetPrevScene() == "loading")
			{
				AdJpController.Instance.ShowMainBetweenLevelsInterstitial();
			}
		}
		else
		{
			// While the stamp is still -1 the cooldown check is skipped.
			if (lastInterstitialTime >= 0 && !CanShowNextFullScreenAd())
			{
				return false;
			}
			// The first non-level request only records the time, so the earliest main menu ad
			// comes on a later request made at least 120 seconds after it.
			if (lastInterstitialTime >= 0 && mytype == "mainmenu")
			{
				AdJpController.Instance.ShowMainMenuInterstitial();
			}
			// Any type other than levels refreshes the stamp here, even when no ad was shown.
			lastInterstitialTime = (int)Time.realtimeSinceStartup;
			return true;
		}
		return false;
	}
	
	public static void HideBanner()
	{
		if (AdJpController.Instance)
		{
			AdJpController.Instance.HideBanner("banner1");
		}
	}
	
	public static bool ShowBanner()
	{
		if (!AreAdActive())
		{
			return false;
		}
		AdJpController.Instance.DisplayBanner("banner1");
		return false;
	}
	
	public static bool IsVideoReady()
	{
		return false;
	}
	
	public static void StartVideo()
	{
	}
	
}
