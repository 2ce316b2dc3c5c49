/*
 * Drives the main menu. Start shows cash, fades in and asks AdManager for a main menu ad. The
 * navigation methods share the loading flag, so only the first request loads a scene, mostly after
 * a short fade. Leaderboards initializes Play Games and authenticates. OnSignedIn then submits
 * each per-difficulty total that exceeds the last submitted one, counting pending reports in
 * isAllReported. Update opens the leaderboard UI once sign-in succeeded and that count is back to
 * zero. SetLanguage switches Trl and retranslates loaded text objects.
 */
using System.Collections;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class MainMenu : MonoBehaviour
{
	public bool exitOnBack = true;
	public GameObject videoButton;
	public TextMesh cashText;
	/// <summary>
	/// Static, so the sign-in result and the pending report count survive a reload of this scene.
	/// </summary>
	static bool isSigned;
	static int isAllReported;
	bool loading;

	public virtual void Start()
	{
		Debug.Log("MainMenu.js Start #1");
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on in the menu.
		Screen.sleepTimeout = -1;
		Application.targetFrameRate = 30;
		cashText.text = GlobalUtilities.getCurrentCash();
		gameObject.SendMessage("FadeIn", 0.3f);
		StartCoroutine(VideoButtonCheck());
		AdManager.CheckBannerOff();
		Debug.Log("MainMenu.js Start #2");
		// Throttled in AdManager: its first call only starts the 120-second cooldown.
		AdManager.ShowFullScreen("mainmenu");
	}

	public virtual void UpdateCash()
	{
		cashText.text = GlobalUtilities.getCurrentCash();
	}
	
	public virtual void DailyRewardClaimed()
	{
		cashText.text = GlobalUtilities.getCurrentCash();
	}

	public virtual IEnumerator VideoButtonCheck()
	{
		// Without a video button, the polling loop is skipped entirely.
		if (!videoButton)
		{
			yield break;
		}
		for (; ; )
		{
			videoButton.SetActive(AdManager.IsVideoReady());
			yield return new WaitForSeconds(1);
		}
	}
	
	public virtual void SaveSettings()
	{
		MUI_data.Save();
	}

	public virtual void SetLanguage(int i)
	{
		// Resets to English first, so index 0 or any value without a case leaves English selected.
		Trl.SetLanguage("EN");
		switch (i)
		{
			case 1:
				Trl.SetLanguage("PL");
				break;
			case 2:
				Trl.SetLanguage("RU");
				break;
			case 3:
				Trl.SetLanguage("ES");
				break;
			case 4:
				Trl.SetLanguage("GE");
				break;
			case 5:
				Trl.SetLanguage("FR");
				break;
			case 6:
				Trl.SetLanguage("TR");
				break;
			case 7:
				Trl.SetLanguage("PT");
				break;
			case 8:
				Trl.SetLanguage("IT");
				break;
		}
		// FindObjectsOfTypeAll also returns inactive objects, so hidden panels are retranslated
		// too.
		foreach (ch translatable in (ch[])Resources.FindObjectsOfTypeAll(typeof(ch)))
		{
			translatable.Translate();
		}
		foreach (MUI_setup_TextArea textArea in (MUI_setup_TextArea[])Resources.FindObjectsOfTypeAll(typeof(MUI_setup_TextArea)))
		{
			textArea.TextChanged();
		}
	}
	
	public virtual void OpenBookLink()
	{
		Application.OpenURL("https://store.example/books/details?id=BOOK_ID");
	}

	public virtual void StartMainMenu()
	{
		// Once set, loading blocks every further navigation request on this instance.
		if (loading)
		{
			return;
		}
		loading = true;
		AdManager.SetScene("mainmenu");
		// Loads immediately, without the fade used by the coroutine-based navigation methods.
		Application.LoadLevel("mainmenu");
	}

	public virtual void StartSettings()
	{
		if (loading)
		{
			return;
		}
		loading = true;
		AdManager.SetScene("languageSelect");
		Application.LoadLevel("languageSelect");
	}

	public virtual void Update()
	{
		// Waits until every score callback has returned before opening the UI, and clears isSigned
		// so the UI opens only once.
		if (isSigned && isAllReported == 0)
		{
			isSigned = false;
			GooglePlayGames.PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(null);
			AdJpController.GA_LogEvent("Leaderboard", "Clicked", "Main Menu Leaderboard Clicked", 0L);
			Social.ShowLeaderboardUI();
		}
	}

	public virtual void OnReportScore(bool success)
	{
		// Called from each score callback, whether or not the report succeeded.
		isAllReported--;
	}

	public virtual void OnSignedIn(bool success)
	{	
		Debug.Log("Signed in: " + success);
		string[] lb=new string[]{"LEADERBOARD_ID_1","LEADERBOARD_ID_2","LEADERBOARD_ID_3","LEADERBOARD_ID_4"};
		long[] si=new long[4];
		long[] lss=new long[4];
		for(int dif=0; dif<4; dif++){
			si[dif]=MissionManager.GetTotalScore(dif);
			// A missing key reads as 0, so any positive total is submitted the first time.
			if(PlayerPrefs.HasKey("lastSubmittedScore"+dif)){
				lss[dif]=PlayerPrefs.GetInt("lastSubmittedScore"+dif);
			} else {
				lss[dif]=0;
			}
			if(si[dif]>0 && lss[dif]<si[dif]){
				isAllReported++;
				// Copies the loop variable, because a lambda capturing dif itself would see its
				// final value.
				int d=dif;
				// On success the submitted total is saved, so the next sign-in skips it unless the
				// score has grown.
				Social.ReportScore(si[dif], lb[dif], ok => { if(ok) PlayerPrefs.SetInt("lastSubmittedScore"+d, (int)si[d]); OnReportScore(ok); });
			}
		}
		
		// Set after the reports are started; a failed sign-in leaves it false, so the leaderboard
		// UI is not opened.
		isSigned = success;
	}

	public virtual void Leaderboards()
	{	
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration cc = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(cc);
		GooglePlayGames.PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(OnSignedIn);
	}

	public virtual IEnumerator Cloud()
	{
		if (loading)
		{
			yield break;
		}
		loading = true;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("ImportExport");
		Application.LoadLevel("ImportExport");
	}
	
	public virtual IEnumerator StartGetMoney()
	{
		if (loading)
		{
			yield break;
		}
		loading = true;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("getMoney");
		Application.LoadLevel("getMoney");
	}

	public virtual IEnumerator LoadSetLanguage()
	{
		if (loading)
		{
			yield break;
		}
		loading = true;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("languageSelect");
		Application.LoadLevel("languageSelect");
	}

	public virtual IEnumerator StartGame(int dif)
	{
		if (loading)
		{
			yield break;
		}
		MissionManager.difficulty = dif;
		loading = true;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("missions");
		Application.LoadLevel("missions");
	}

	public virtual IEnumerator Upgrades(int dif)
	{
		if (loading)
		{
			yield break;
		}
		MissionManager.difficulty = dif;
		loading = true;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.35f);
		// A difficulty above 0 opens the gold upgrade menu.
		if (dif > 0)
		{
			AdManager.SetScene("menuGold");
			Application.LoadLevel("menuGold");
		}
		else
		{
			AdManager.SetScene("menu");
			Application.LoadLevel("menu");
		}
	}

	public virtual IEnumerator Shop()
	{
		if (loading)
		{
			yield break;
		}
		loading = true;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.35f);
		AdManager.SetScene("shop");
		Application.LoadLevel("shop");
	}

	public virtual void Exit()
	{
		if (!AdManager.AreAdActive())
		{
			Application.Quit();
		}
		else
		{
			// A false result from ShowExitInterstital means no exit ad is showing, so the app
			// quits right away.
			if (AdManager.AreAdActive() && !AdJpController.Instance.ShowExitInterstital())
			{
				Application.Quit();
			}
		}
	}

	public virtual void Recommended()
	{
		Debug.Log("Recommended");
		if (AdJpController.Instance != null)
		{
			AdJpController.Instance.DisplayRecommendedApps();
		}
	}
	
}
