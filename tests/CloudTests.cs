/*
 * Tests the cloud-save screen, the leaderboards screen, the main menu's leaderboards button and
 * the SaveLoad string behind them, against the PlayGames and SavedGameClient objects the tests
 * control. Fresh clears the host, the platform and the button lock; Local writes a known profile
 * into PlayerPrefs. Each screen is built by a SceneBuilder that Host.Load runs, and is then given
 * one frame before the checks.
 */
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;
using static Make;

// Cloud save and leaderboards, and the save string they rest on.
public class CloudTests
{
	const string Slot = "TALDEVAN_DEFAULT_SLOT";
	// cash, upgrades, missions, stars (mission 0: 15 waves past its 5), score
	const string Figures = "$1500\n2\n2\n3\n$700";

	static void Fresh()
	{
		Host.Reset();
		PlayGamesPlatform.Reset();
		// Button.locked is static, so a value left by an earlier test would carry over.
		Button.locked = false;
	}

	static void Local()
	{
		PlayerPrefs.SetInt("Cash", 1500);
		PlayerPrefs.SetInt("Upgrade3", 1);
		PlayerPrefs.SetInt("Upgrade250", 1);
		PlayerPrefs.SetInt("Mission0", 300);
		PlayerPrefs.SetInt("WaveMax0", 20);
		PlayerPrefs.SetInt("Mission1002", 400);
		PlayerPrefs.SetInt("WaveMax1002", 10);
	}

	static TextMesh Text(GameObject parent) { return Obj("Text", parent).AddComponent<TextMesh>(); }

	static ImportExport Cloud()
	{
		ImportExport s = null;
		Host.SceneBuilder = level =>
		{
			GameObject go = new GameObject("ImportExport");
			go.AddComponent<FadeInOut>();
			s = go.AddComponent<ImportExport>();
			s.text = Text(go); s.textLabel = Text(go); s.textLabelTop = Text(go); s.textLocal = Text(go); s.textCloud = Text(go);
			s.buttonImport = Btn(go, "Apply");
			s.buttonExport = Btn(go, "Export");
		};
		Host.Load("ImportExport");
		// s is assigned only inside the builder, so it is null until Load has run; the frame after
		// that lets the screen take its first step.
		Host.Frame();
		return s;
	}

	[Fact]
	public void CloudScreenShowsBothSidesExportsTheLocalSaveAndImportsItOnAFreshDevice()
	{
		Fresh();
		Local();
		ImportExport s = Cloud();
		Assert.Equal("Signed in", s.text.text);
		Assert.Equal("Cash\nUpgrades\nMissions\nStars\nScore", s.textLabel.text);
		Assert.Equal(Figures, s.textLocal.text);
		Assert.Equal("\nNo saved game in the cloud", s.textCloud.text);
		Assert.True(s.buttonExport.activeSelf);
		Assert.False(s.buttonImport.activeSelf);

		string save = SaveLoad.CreateSaveString();
		Host.Tap(s.buttonExport);
		// The export stores exactly the save string, as UTF-8 bytes, in the slot.
		Assert.Equal(save, Encoding.UTF8.GetString(SavedGameClient.Stored(Slot)));
		Assert.Equal(Figures, s.textCloud.text);
		Assert.False(s.buttonExport.activeSelf);
		Assert.Empty(Host.Errors);

		Host.Reset();	// nothing local; the same cloud
		s = Cloud();
		Assert.Equal("$0\n0\n0\n0\n$0", s.textLocal.text);
		Assert.False(s.buttonExport.activeSelf);
		Assert.True(s.buttonImport.activeSelf);
		Host.Tap(s.buttonImport);
		Assert.Equal(1500, PlayerPrefs.GetInt("Cash"));
		Assert.True(PlayerPrefs.HasKey("Upgrade250"));
		Assert.Equal(400, PlayerPrefs.GetInt("Mission1002"));
		Assert.Equal(20, PlayerPrefs.GetInt("WaveMax0"));
		Assert.Equal(Figures, s.textLocal.text);
		Assert.Equal("Game loaded from the cloud", s.text.text);
		Assert.False(s.buttonImport.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CloudScreenWaitsForTheServiceBeforeItOffersOrReportsAnExport()
	{
		Fresh();
		Local();
		// While Hold is set the service's answers wait until Release, so the screen shows
		// Importing... and keeps export hidden.
		SavedGameClient.Hold = true;
		ImportExport s = Cloud();
		Assert.Equal("\nImporting...", s.textCloud.text);
		Assert.False(s.buttonExport.activeSelf);
		SavedGameClient.Release();
		Assert.Equal("\nNo saved game in the cloud", s.textCloud.text);
		SavedGameClient.Hold = true;
		Host.Tap(s.buttonExport);
		// The success text is set only when the held save is released, not when the button is
		// tapped.
		Assert.Equal("Signed in", s.text.text);
		SavedGameClient.Release();
		Assert.Equal("Game saved to the cloud", s.text.text);
		Assert.Empty(Host.Errors);
	}

	// the cloud (another device's save): $1500, 1 upgrade, 1 mission, 3 stars, $300
	[Theory]
	[InlineData(2000, false)]	// the device is ahead in every figure: export only
	[InlineData(1000, true)]	// less cash but more of the rest: neither is ahead, both
	public void CloudScreenOffersExportWhenTheDeviceIsAheadAndBothWhenNeitherIs(int cash, bool import)
	{
		Fresh();
		Local();
		PlayerPrefs.SetInt("Cash", cash);
		SavedGameClient.WriteFromAnotherDevice(Slot, Encoding.UTF8.GetBytes("Cash&1500&Upg&3&End&Mis&0&300&20&End&"));
		ImportExport s = Cloud();
		Assert.Equal("$1500\n1\n1\n3\n$300", s.textCloud.text);
		Assert.True(s.buttonExport.activeSelf);
		// At $2000 the device leads in every figure, so import stays hidden; at $1000 it trails in
		// cash only, so both buttons show.
		Assert.Equal(import, s.buttonImport.activeSelf);
	}

	[Fact]
	public void LeaderboardsScreenSignsInReportsEachTotalAboveTheLastSubmittedAndShowsTheBoard()
	{
		Fresh();
		Local();	// totals: 300 normal, 400 nightmare
		// Board 1 already has 400, equal to the nightmare total, so only the normal total of 300
		// is reported, to the first board.
		PlayerPrefs.SetInt("lastSubmittedScore1", 400);
		TextMesh text = null;
		Host.SceneBuilder = level =>
		{
			GameObject go = new GameObject("Leaderboards");
			go.AddComponent<FadeInOut>();
			text = Text(go);
			go.AddComponent<Leaderboards>().text = text;
		};
		Host.Load("leaderboards");
		Host.Frame();
		Assert.Equal("Signing in...", text.text);
		Host.Run(2.1f);
		PlayGamesPlatform p = PlayGamesPlatform.Instance;
		Assert.Equal(new long[] { 300 }, p.ReportedScores["YOUR_LEADERBOARD_ID_1"]);
		Assert.Single(p.ReportedScores);
		Assert.Equal(0, p.LeaderboardUIShown);
		Host.Run(0.5f);
		// The board opens half a second after the report.
		Assert.Equal(1, p.LeaderboardUIShown);
		Assert.Equal(300, PlayerPrefs.GetInt("lastSubmittedScore0"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MainMenuLeaderboardsButtonReportsTotalsAboveTheLastSubmittedThenShowsTheBoards()
	{
		Fresh();
		Local();
		PlayerPrefs.SetInt("lastSubmittedScore0", 300);	// totals: 300 normal (no higher), 400 nightmare
		GameObject button = null;
		Host.SceneBuilder = level =>
		{
			GameObject menu = new GameObject("MainMenu");
			menu.AddComponent<FadeInOut>();
			menu.AddComponent<MainMenu>().cashText = Text(menu);
			button = Btn(menu, "Leaderboards");
		};
		Host.Load("mainmenu");
		Host.Frame();
		Host.Tap(button);
		PlayGamesPlatform p = PlayGamesPlatform.Instance;
		// The tap reports at once; only the nightmare total of 400 beats its last submitted score,
		// and it goes to the second board.
		Assert.Equal(new long[] { 400 }, p.ReportedScores["LEADERBOARD_ID_2"]);
		Assert.Single(p.ReportedScores);
		Assert.Equal(400, PlayerPrefs.GetInt("lastSubmittedScore1"));
		Assert.Equal(0, p.LeaderboardUIShown);
		Host.Frame();
		// The board opens on the frame after the tap.
		Assert.Equal(1, p.LeaderboardUIShown);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SaveStringHoldsCashUpgradesMissionsAndWavesAndLoadingItReplacesWhatWasThere()
	{
		Fresh();
		Local();
		string save = SaveLoad.CreateSaveString();
		// Layout: Cash and its value, Upg with each upgrade id, then Mis with each mission's id,
		// total and best wave, every group closed by End.
		Assert.Equal("Cash&1500&Upg&3&250&End&Mis&0&300&20&1002&400&10&End&", save);

		PlayerPrefs.SetInt("Cash", 5);
		PlayerPrefs.SetInt("Upgrade7", 1);
		PlayerPrefs.SetInt("Mission35", 10);
		PlayerPrefs.SetInt("WaveMax1002", 12);
		SaveLoad.ApplyLoadString(save);
		// The changed cash and wave and the extra upgrade and mission no longer show once the
		// string is applied, so loading replaces what was stored rather than merging with it.
		Assert.Equal(save, SaveLoad.CreateSaveString());
	}
}
