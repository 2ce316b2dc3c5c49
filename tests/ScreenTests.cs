// The main menu and small screens, each built as its scene holds it and tapped
// through Button; then the rules they rest on (MissionManager's stars, totals and counts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Make;

public class ScreenTests
{
	// a fresh game: the engine, the statics the tests touch, and a builder that records the levels loaded
	static List<string> Start(Action<string> build)
	{
		// Besides the Host, the game statics read by the screens are reset here, so each test
		// starts from the same state.
		Host.Reset();
		Button.Unlock();
		Trl.changed = false;
		MissionManager.difficulty = 0;
		AdJpController.Instance = null;
		// lastInterstitialTime is private and static, so reflection sets it to -1 for each new
		// start.
		typeof(AdManager).GetField("lastInterstitialTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		var levels = new List<string>();
		Host.SceneBuilder = level => { levels.Add(level); build(level); };
		return levels;
	}

	// the main menu: MainMenu with its cash text and fade; the first one also holds AdManager and the ad controller
	static MainMenu MainMenu()
	{
		GameObject go = Obj("MainMenu");
		MainMenu menu = go.AddComponent<MainMenu>();
		menu.cashText = Obj("CashText", go, "").GetComponent<TextMesh>();
		go.AddComponent<FadeInOut>();
		// Only the first menu built in a run finds no AdManager, so it makes one, with its ad
		// controller object kept inactive.
		if (UnityEngine.Object.FindObjectsOfType(typeof(AdManager)).Length == 0)
		{
			AdManager ads = Obj("AdManager").AddComponent<AdManager>();
			ads.addObject = Obj("AdJpController");
			ads.addObject.SetActive(false);
			ads.addObject.AddComponent<AdJpController>();
		}
		return menu;
	}

	[Fact]
	public void MainMenuShowsTheCashAndEachButtonFadesToItsScreen()
	{
		var buttons = new Dictionary<string, GameObject>();
		Start(level =>
		{
			GameObject menu = MainMenu().gameObject;
			// Each name ends in its param digit; the text before the digit is the message. For
			// example, StartGame2 sends StartGame with 2.
			foreach (string b in new[] { "StartGame2", "Upgrades0", "Upgrades1", "Shop0", "Cloud0", "StartGetMoney0", "LoadSetLanguage0", "StartSettings0", "StartMainMenu0", "Exit0", "Recommended0" })
				buttons[b] = Btn(menu, b.Substring(0, b.Length - 1), b[b.Length - 1] - '0');
		});
		PlayerPrefs.SetInt("Cash", 1234567);
		Host.Load("mainmenu");
		Host.Run(1.1f);
		// 1234567 is shown with a dollar sign and a space between each group of three digits.
		Assert.Equal("$1 234 567", GameObject.Find("CashText").GetComponent<TextMesh>().text);
		// Each button is tapped on a freshly loaded main menu. After 0.4 s, its fade must have
		// loaded the level, told the ad controller the screen, and left the listed difficulty.
		foreach (var (button, level, dif) in new[] { ("StartGame2", "missions", 2), ("Upgrades0", "menu", 0), ("Upgrades1", "menuGold", 1),
			("Shop0", "shop", 1), ("Cloud0", "ImportExport", 1), ("StartGetMoney0", "getMoney", 1), ("LoadSetLanguage0", "languageSelect", 1),
			("StartSettings0", "languageSelect", 1), ("StartMainMenu0", "mainmenu", 1) })
		{
			Host.Load("mainmenu");
			Host.Tap(buttons[button]);
			Host.Run(0.4f);
			Assert.Equal(level, Host.LastLevel);
			Assert.Equal(level, AdJpController.Instance.curScreen);
			Assert.Equal(dif, MissionManager.difficulty);
		}
		// Recommended only sends a request to the ad controller; Exit asks the Host to quit.
		Host.Tap(buttons["Recommended0"]);
		Host.Tap(buttons["Exit0"]);
		Assert.Contains("DisplayRecommendedApps", AdJpController.Instance.requests);
		Assert.True(Host.QuitAsked);
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(-1, 0, 0, 3000, 1)] // first time
	[InlineData(0, 1, 2, 4000, 3)] // the next day: a streak
	[InlineData(0, 1, 6, 5000, 5)] // a long streak: at most 2000 more
	[InlineData(0, 0, 3, 0, 0)] // the same day: nothing, the next popup
	[InlineData(0, 2, 3, 3000, 1)] // a gap of days
	[InlineData(1, 0, 3, 3000, 1)] // a new month: a gap, but on its first day a streak
	public void DailyRewardGivesMoreForEachDayOfAStreakAndNothingTwiceADay(int monthsAgo, int daysAgo, int row, int add, int ticks)
	{
		// The expected amounts follow 3000 plus 500 per earlier streak day, capped at 5000, with
		// row + 1 ticks, capped at 5. For example, row 3 on a streak gives 4500 and 4 ticks.
		if (monthsAgo > 0 && DateTime.Now.Day == 1) (add, ticks) = (4500, 4);
		DailyReward daily = null;
		MainMenu menu = null;
		Start(level =>
		{
			menu = MainMenu();
			GameObject popup = Obj("DailyReward", menu.gameObject);
			daily = popup.AddComponent<DailyReward>();
			daily.parentWindow = menu.gameObject;
			daily.nextWindow = Obj("NextPopup", menu.gameObject);
			daily.nextWindow.SetActive(false);
			daily.tick = Enumerable.Range(0, 5).Select(i => Obj("Tick" + i, popup)).ToArray();
			foreach (GameObject t in daily.tick) t.AddComponent<MeshRenderer>();
			Btn(popup, "OK");
		});
		PlayerPrefs.SetInt("Cash", 500);
		// A monthsAgo of -1 leaves no saved date, which counts as the first time.
		if (monthsAgo >= 0)
		{
			PlayerPrefs.SetInt("LastPlayedM", DateTime.Now.Month - monthsAgo);
			PlayerPrefs.SetInt("LastPlayedD", DateTime.Now.Day - daysAgo);
			PlayerPrefs.SetInt("LastPlayedRow", row);
		}
		Host.Load("mainmenu");
		// The popup is destroyed later, so its ticks and next window are read before running.
		GameObject[] tick = daily.tick;
		GameObject next = daily.nextWindow;
		Host.Run(0.1f);
		Assert.Equal(500 + add, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(GlobalUtilities.getCurrentCash(), menu.cashText.text);
		Assert.Equal(ticks, tick.Count(t => t && t.renderer.enabled));
		// When nothing is given, the next popup opens at once; otherwise it opens only after OK.
		Assert.Equal(add == 0, next.activeSelf);
		if (add > 0) Host.Tap(GameObject.Find("MainMenu/DailyReward/OK0"));
		Host.Frame();
		Assert.True(next.activeSelf);
		// The destroyed popup converts to false through Unity's bool operator.
		Assert.False(daily);
		Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("LastPlayedD"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EachLanguageSwitchesEveryText()
	{
		// Trl.txt is tab-separated: a key followed by one column per language, and the first line
		// names the languages. row(key) finds the line starting with the key and a tab, and turns
		// each escaped \n into a space.
		string[] table = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Trl.txt"));
		Func<string, string[]> row = key => table.First(l => l.StartsWith(key + "\t")).Replace("\\n", " ").Split('\t');
		var buttons = new List<GameObject>();
		TextMesh title = null, area = null, language = null;
		Start(level =>
		{
			GameObject menu = MainMenu().gameObject;
			for (int i = 0; i < 9; i++) buttons.Add(Btn(menu, "SetLanguage", i));
			title = Obj("Title", menu, "tPlay").GetComponent<TextMesh>();
			title.gameObject.AddComponent<ch>();
			area = Obj("Hint", menu, "tHint10").GetComponent<TextMesh>();
			area.gameObject.AddComponent<ch>();
			area.gameObject.AddComponent<MUI_setup_TextArea>();
			language = Obj("Language", menu, "").GetComponent<TextMesh>();
			language.gameObject.AddComponent<UpdateLanguageName>();
		});
		Host.Load("languageSelect");
		Host.Run(0.2f);
		// Languages are tapped from 8 down to 0, so the last one set is column 1.
		for (int i = 8; i >= 0; i--)
		{
			Host.Tap(buttons[i]);
			Host.Frame();
			// The hint area wraps its text with line breaks and the language name carries " >>",
			// so both are normalised before comparing.
			foreach (var (key, text) in new[] { ("tPlay", title.text), ("tHint10", area.text.Replace('\n', ' ')), ("tLanguage", language.text.Replace(" >>", "")) })
			{
				string[] cells = row(key);
				Assert.True(cells.Length > i + 1 && cells[i + 1].Length > 0, table[0].Split('\t')[i + 1] + " lacks " + key);
				// Every language after the first must differ from column 1 for these keys.
				if (i > 0) Assert.NotEqual(cells[1], cells[i + 1]);
				Assert.Equal(cells[i + 1], text);
			}
			Assert.Contains('\n', area.text);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SettingsAreOnUntilChangedAndSavedAndTheTapSoundFollowsThem()
	{
		GameObject save = null, sounds = null;
		Start(level =>
		{
			save = Btn(MainMenu().gameObject, "SaveSettings");
			sounds = Obj("Sounds");
			sounds.AddComponent<AudioSource>();
			sounds.AddComponent<MUI_Sound>().sound = new[] { new AudioClip("tap", 0) };
		});
		// Before anything is saved, every setting from 1 to 7 reads as on, with value 1.
		Assert.All(Enumerable.Range(1, 7), i => Assert.True(MUI_data.Get(i) && MUI_data.GetFloat(i) == 1));
		// Setting 4's value becomes the tap sound's volume. Once setting 4 is off and the screen
		// reloads, a tap plays nothing.
		PlayerPrefs.SetFloat("MUI_dataF4", 0.5f);
		Host.Load("languageSelect");
		Host.Frame();
		Host.Tap(save);
		Assert.Equal((true, 0.5f), (sounds.audio.isPlaying, sounds.audio.volume));
		PlayerPrefs.SetInt("MUI_data4", 0);
		Host.Tap(save);
		Host.Load("languageSelect");
		Host.Frame();
		Host.Tap(save);
		Assert.False(sounds.audio.isPlaying);
		Assert.False(MUI_data.Get(4));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AMissionChosenForTheDifficultyLoadsThroughTheLoadingScreen()
	{
		GameObject mission5 = null;
		List<string> levels = Start(level =>
		{
			if (level == "missions")
			{
				GameObject screen = Obj("Missions");
				screen.AddComponent<MissionManager>();
				screen.AddComponent<FadeInOut>();
				mission5 = Btn(screen, "StartMission", 4);
			}
			if (level == "loading") Obj("Loading", null, "tLoading").AddComponent<Loading>();
		});
		// Starting mission index 4 at difficulty 2 must give mIndexD 2004, reset the wave from 7
		// to 0, and load level5 through the loading screen.
		MissionManager.difficulty = 2;
		MissionManager.wave = 7;
		Host.Load("missions");
		Host.Frame();
		Host.Tap(mission5);
		Host.Run(0.4f);
		Assert.Equal(new[] { "missions", "loading", "level5" }, levels);
		Assert.Equal((4, 2004, 0), (MissionManager.mIndex, MissionManager.mIndexD, MissionManager.wave));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LoadingShowsItsTextAndLoadsTheSceneOrOnlyDotsWhenExiting()
	{
		// Each pass starts fresh. With exitApp, the text shows only the dots and no further scene
		// is loaded.
		foreach (bool exit in new[] { false, true })
		{
			TextMesh text = null;
			List<string> levels = Start(level =>
			{
				if (level != "loading") return;
				text = Obj("Loading", null, "").GetComponent<TextMesh>();
				text.gameObject.AddComponent<Loading>().exitApp = exit;
			});
			// sceneToLoad names the scene that Loading goes on to.
			PlayerPrefs.SetString("sceneToLoad", "saveQuestion");
			Host.Load("loading");
			Host.Run(0.5f);
			Assert.Equal(exit ? "..." : "Loading...", text.text);
			Assert.Equal(exit ? new[] { "loading" } : new[] { "loading", "saveQuestion" }, levels);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ExtrasOpenTheirLinksAndTheFirstPays2000Once()
	{
		GameObject teaser = null;
		Start(level =>
		{
			GameObject screen = Obj("Extras");
			screen.AddComponent<ExtrasScreen>().teaser = new[] { teaser = Obj("Teaser", screen) };
			foreach (string b in new[] { "OpenLink1", "Facebook", "OpenLink2" }) Btn(screen, b);
		});
		PlayerPrefs.SetInt("Cash", 100);
		Host.Load("extras");
		Host.Frame();
		Assert.True(teaser.activeSelf);
		// Tapping the first link twice pays only once: 100 + 2000 = 2100. On the next load the
		// teaser is hidden.
		Host.Tap(GameObject.Find("Extras/OpenLink10"));
		Host.Tap(GameObject.Find("Extras/OpenLink10"));
		Assert.Equal(2100, PlayerPrefs.GetInt("Cash"));
		Host.Load("extras");
		Host.Frame();
		Assert.False(teaser.activeSelf);
		Host.Tap(GameObject.Find("Extras/Facebook0"));
		Host.Tap(GameObject.Find("Extras/OpenLink20"));
		// Four opens across both loads but three distinct URLs, since the first link was opened
		// twice.
		Assert.Equal(4, Host.OpenedURLs.Count);
		Assert.Equal(3, Host.OpenedURLs.Distinct().Count());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AdsFollowTheirRulesAndStopOnceAdsAreRemoved()
	{
		// Counts how many times one request name appears in the ad controller's log.
		Func<string, int> count = r => AdJpController.Instance.requests.Count(x => x == r);
		TextMesh moneyInfo = null;
		Start(level =>
		{
			if (level == "loading") Obj("Loading", null, "").AddComponent<Loading>();
			if (level != "mainmenu") return;
			MainMenu().videoButton = Obj("Video");
			moneyInfo = Obj("GetMoneyInfo", null, "x").GetComponent<TextMesh>();
			moneyInfo.gameObject.AddComponent<GetMoneyInfo>();
		});
		Host.Load("mainmenu");
		Host.Run(1.1f);
		// The first main menu asks, in this order, for a banner, an interstitial load and push
		// set-up, and nothing else.
		Assert.Equal(new[] { "DisplayBanner banner1", "LoadInterstitial", "InitPush" }, AdJpController.Instance.requests);
		Assert.Equal("", moneyInfo.text);
		Assert.False(GameObject.Find("MainMenu").GetComponent<MainMenu>().videoButton.activeSelf);
		Host.Load("mainmenu");
		Host.Frame();
		// A second load right away shows no interstitial; after 119 more frames, the third load
		// shows one.
		Assert.Equal(0, count("ShowMainMenuInterstitial"));
		Host.Frame(119);
		Host.Load("mainmenu");
		Host.Frame();
		Assert.Equal(1, count("ShowMainMenuInterstitial"));
		PlayerPrefs.SetString("sceneToLoad", "menu");
		// Passing from loading to menu, the two ShowFullScreen calls produce one between-levels
		// interstitial.
		AdManager.SetScene("loading"); // a mission's end (WaveManager) -> loading -> the upgrades map
		Host.Load("loading");
		Host.Frame();
		AdManager.ShowFullScreen("levels"); // as the upgrades map (Menu) starts
		AdManager.SetScene("menu");
		AdManager.ShowFullScreen("levels");
		Assert.Equal(1, count("ShowMainBetweenLevelsInterstitial"));
		// Owning any one of these keys stops ads. The log keeps the load and push set-up and hides
		// the banner, with no interstitial or icon requests even after 130 frames.
		foreach (string owned in new[] { "shopMapPack1", "Upgrade110", "Upgrade170" })
		{
			Start(level => MainMenu());
			PlayerPrefs.SetInt(owned, 1);
			Host.Load("mainmenu");
			Host.Run(1.1f);
			Host.Frame(130);
			Host.Load("mainmenu");
			Host.Frame();
			AdManager.ShowBanner();
			AdManager.ShowIcons("wave_left", true);
			Assert.Equal(new[] { "LoadInterstitial", "InitPush", "HideBanner banner1" }, AdJpController.Instance.requests);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ModeStatsCountFinishedMissionsAndStarsPerDifficulty()
	{
		TextMesh normal = null, nightmare = null, description = null;
		Material[] maps = { new Material((Shader)null), new Material((Shader)null) };
		Start(level =>
		{
			normal = Obj("Normal", null, "").GetComponent<TextMesh>();
			normal.gameObject.AddComponent<ModeStats>().difficulty = 0;
			nightmare = Obj("Nightmare", null, "").GetComponent<TextMesh>();
			nightmare.gameObject.AddComponent<ModeStats>().difficulty = 1;
			description = Obj("Description", null, "").GetComponent<TextMesh>();
			description.gameObject.AddComponent<DifficultyLevelMapDescription>().textColor = Color.red;
			Obj("Map").AddComponent<MeshRenderer>().gameObject.AddComponent<MenuMapColor>().material = maps;
		});
		// Saved results for missions 0 and 5 at difficulty 0 and mission 3 at difficulty 1 (key
		// 1003).
		foreach (var (key, score, waveMax) in new[] { (0, 100, 20), (5, 50, 12), (1003, 70, 20) })
		{
			PlayerPrefs.SetInt("Mission" + key, score);
			PlayerPrefs.SetInt("WaveMax" + key, waveMax);
		}
		MissionManager.difficulty = 1;
		Host.Load("menuGold");
		Host.Run(0.1f);
		// The first line counts finished missions out of 36; the second counts stars out of 108,
		// which is three per mission.
		Assert.Equal("2 / 36\n3 / 108", normal.text);
		Assert.Equal("1 / 36\n2 / 108", nightmare.text);
		Assert.Equal((Trl.Get("tDifficultyLevelDescription"), Color.red), (description.text, description.color));
		// The map takes material 1 at difficulty 1 and material 0 at difficulty 0.
		Assert.Same(maps[1], GameObject.Find("Map").renderer.sharedMaterial);
		MissionManager.difficulty = 0;
		Host.Load("menu");
		Host.Run(0.1f);
		Assert.Equal("", description.text);
		Assert.Same(maps[0], GameObject.Find("Map").renderer.sharedMaterial);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StarsComeForExtraWavesAndTotalsKeepToTheirDifficulty()
	{
		// the tutorial has 5 waves, missions 12..23 have 15: stars past 4, 9 and 14 extra waves
		Assert.Equal(new[] { 0, 1, 1, 2, 3 }, new[] { 9, 10, 14, 15, 20 }.Select(w => MissionManager.GetStars(0, w)));
		// Key 1012 is mission 12 at difficulty 1, with 15 waves, so its first star comes at wave
		// 20.
		Assert.Equal(new[] { 0, 1 }, new[] { 19, 20 }.Select(w => MissionManager.GetStars(1012, w)));
		Host.Reset();
		// Scores are summed per difficulty d over keys 1000·d to 1000·d + 35. Difficulty 0 takes
		// keys 0 and 35 (150) but not 36; difficulty 1 takes 1003; difficulty 2 has none;
		// difficulty 3 takes 3000.
		foreach (var (key, score) in new[] { (0, 100), (35, 50), (36, 999), (1003, 70), (3000, 5) }) PlayerPrefs.SetInt("Mission" + key, score);
		Assert.Equal(new[] { 150, 70, 0, 5 }, Enumerable.Range(0, 4).Select(MissionManager.GetTotalScore));
		Assert.Equal(new[] { 2, 1, 0, 1 }, Enumerable.Range(0, 4).Select(MissionManager.GetFinishedMissionsNum));
	}
}
