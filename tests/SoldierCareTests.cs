/*
 * Drives whole battles through the shared Level fixture: start a level with the listed upgrades,
 * tap the wave message away, set the cash, recruit, then act only through taps, button presses,
 * keys and simulated time. Each test then reads the results from the team manager, the soldier and
 * the UI objects. The small helpers read on-screen state: Info treats a hidden info text as empty,
 * so "no message" and "blank message" compare the same. Every test ends by asserting that Host
 * logged no errors during the run.
 */
using UnityEngine;
using Xunit;
using static Level;

// Soldier care, throwing, spots, the reward crate, the banner, time and camera.
public class SoldierCareTests
{
	static bool On(string name) { return ui[name].activeSelf; }
	/// <summary>
	/// Returns "" while the info text is hidden, so asserts can compare against "" whether the
	/// message was cleared or its object was turned off.
	/// </summary>
	static string Info() { return tm.UI_InfoText.gameObject.activeSelf ? tm.UI_InfoText.text : ""; }
	static string Confirm() { return ui["Confirm"].GetComponent<TextMesh>().text; }
	// seconds in one-second frames, while nothing moves
	static void Idle(int seconds) { for (int i = 0; i < seconds; i++) Host.Frame(1); }
	/// <summary>
	/// Holds Escape for one frame and then releases it for one frame, so the game sees a single
	/// press rather than a held key.
	/// </summary>
	static void Esc() { Host.SetKey(KeyCode.Escape, true); Host.Frame(); Host.SetKey(KeyCode.Escape, false); Host.Frame(); }
	// a level with its wave message tapped away, cash and one soldier of kind k on spot 0
	static Soldier Battle(int k, int cash, params int[] upgrades)
	{
		Start(0, 1, upgrades);
		// The tap comes before the cash is set and before the recruit, so it dismisses the wave
		// message instead of landing on a spot.
		Click();
		tm.cash = cash;
		return Recruit(0, k).GetComponent<Soldier>();
	}

	[Fact]
	public void SoldierIsSelectedMovedPromotedHealedAndSold()
	{
		var s = Battle(0, 1000, 10, 29, 130);
		var other = Recruit(1, 1).GetComponent<Soldier>();
		// Cash starts at 1000 before the first recruit; 700 is what remains after paying for both
		// soldiers. The airstrike and crate tests show that a kind-0 soldier costs 100, which
		// leaves 200 for kind 1.
		Assert.Equal(700, tm.cash);
		Tap(s.gameObject);
		Assert.True(s.selection.activeSelf && !other.selection.activeSelf && On("SoldierMenu"));
		Assert.StartsWith("Rifleman\n", tm.soldierText.text);
		Tap(spots[2]);
		// The first tap on a spot only shows this prompt; the second tap on the same spot sends
		// the soldier.
		Assert.Equal("Tap the spot again to send the soldier there", Info());
		Tap(spots[2]);
		Host.Run(2.5f);
		Assert.Equal(spots[2], s.spot);
		Assert.Equal(spots[2].transform.position, s.transform.position);

		Press("Upgrade");
		Assert.StartsWith("Promote the soldier?", Confirm());
		Press("Yes");
		Assert.Equal(1, s.level);
		Assert.False(On("Upgrade"));
		Assert.Equal(600, tm.cash);
		var info = s.transform.Find("SoldierInfo(Clone)").GetComponent<SoldierInfo>();
		Assert.True(info.rank[0].activeSelf);
		// The promotion cost 100 (700 → 600) and left the soldier at 150 HP.
		Assert.Equal(150f, s.HP);

		s.Hit(new Vector4(0, 0, 0, 45));
		Assert.Equal(60f, s.HP);
		Assert.True(info.HPr.activeSelf);
		// The green bar's scale is HP over max HP: 60 / 150 = 0.4.
		Assert.Equal(0.4f, info.HPg.transform.localScale.x, 3);
		Host.Run(1.05f);
		// About one second of regeneration adds 1.5 HP, from 60 to 61.5.
		Assert.Equal(61.5f, s.HP);
		Assert.True(On("Heal"));
		Press("Heal");
		Assert.Equal(150f, s.HP);
		// Healing from 61.5 back to 150 cost 60 (600 → 540).
		Assert.Equal(540, tm.cash);
		Assert.False(info.HPr.activeSelf);

		// With MUI_data6 at 0, Sell acts at once without opening the Confirm window. The sale
		// refunds 100 (540 → 640).
		PlayerPrefs.SetInt("MUI_data6", 0);
		Press("Sell");
		Assert.False(On("Confirm"));
		Assert.Equal(640, tm.cash);
		Host.Frame();
		// The soldier is destroyed only on the next frame, which is why a Frame call comes before
		// this check.
		Assert.False(s);
		Assert.Equal(1, tm.Count());
		var decoy = Recruit(0, 17).GetComponent<Soldier>();
		decoy.Hit(new Vector4(0, 0, 0, 100));
		Host.Run(2);
		Assert.Equal(300f, decoy.HP);
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(0, "Grenade", 0)]
	[InlineData(4, "Molotov", 1)]
	[InlineData(5, "Dynamite", 2)]
	public void SoldierThrowsOnlyWithinRange(int kind, string button, int g)
	{
		var s = Battle(kind, 1000, 11, 13);
		int n = s.grenades[g];
		var z = Zombie(new Vector3(-18, 0, -6)).GetComponent<ZombieBasicBehavior>();
		Host.Frame();
		Press(button);
		Assert.StartsWith("Tap the ground to throw", Info());
		Tap(new Vector3(-1, 0, -6));
		Assert.Equal("", Info());
		Press(button);
		Tap(new Vector3(-21, 0, -6));
		// Neither the tap near the soldier nor the tap at x −21 used a grenade. Only the tap on
		// the zombie at x −18 below throws one.
		Assert.Equal(n, s.grenades[g]);
		Press(button);
		Tap(z.transform.position);
		Assert.Equal(n - 1, s.grenades[g]);
		// The button's Text child mirrors the remaining count for that grenade type.
		Assert.Equal("" + (n - 1), ui[button].transform.Find("Text").GetComponent<TextMesh>().text);
		Host.Run(3);
		Assert.True(z.HP < 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AirstrikeDropsFifteenBombsAwayFromTheSoldiers()
	{
		Battle(0, 1000, 101);
		Press("Airstrike");
		Assert.StartsWith("Tap the ground to call the airstrike", Info());
		Tap(new Vector3(-1, 0, -6));
		// 900 is the cash left after the kind-0 recruit, so the tap next to the soldiers did not
		// call the airstrike. The accepted strike at x −18 then costs 500.
		Assert.Equal(900, tm.cash);
		Press("Airstrike");
		Tap(new Vector3(-18, 0, -6));
		Assert.Equal(400, tm.cash);
		Host.Run(9.5f);
		Assert.Equal(15, Object.FindObjectsOfType(typeof(Grenade)).Length);
		var z = Zombie(new Vector3(-18, 0, -6)).GetComponent<ZombieBasicBehavior>();
		Host.Run(2);
		Assert.True(z.HP < 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SpotIsUpgradedToThreeProtectedAndMoved()
	{
		Start(1, 1, 30, 146, 147, 200);
		Click();
		tm.cash = 8000;
		var s = Recruit(0, 0).GetComponent<Soldier>();
		var spot = spots[0].GetComponent<Spot>();
		foreach (string u in new[] { "SlotU1", "SlotU2", "SlotU3" }) { Assert.True(On(u)); Press(u); Press("Yes"); Assert.False(On(u)); }
		Assert.Equal(3, spot.upgrade);
		Assert.Equal(3, s.GetLevel());
		Press("SlotP");
		Press("Yes");
		Assert.Equal(1, spot.protect);
		// Out of 8000, the soldier, the three spot upgrades and the protection together cost 6100.
		Assert.Equal(1900, tm.cash);
		s.Hit(new Vector4(0, 0, 0, 10));
		Assert.Equal(90f, s.HP);

		Tap(spots[2]);
		Press("MoveSpot");
		Assert.Equal("Tap the ground to move the spot", Info());
		Tap(new Vector3(-1, 0, 3));
		// The rejection reason is appended on a new line under the prompt, which stays shown.
		Assert.Equal("Tap the ground to move the spot\nToo close to another spot", Info());
		Tap(new Vector3(-4, 0, 0));
		// The moved spot sits 0.2 above the tapped ground point. The move costs 1000 (1900 → 900).
		Assert.True((new Vector3(-4, 0.2f, 0) - spots[2].transform.position).magnitude < 0.01f);
		Assert.Equal(900, tm.cash);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CrateAppearsOnAFreeSpotOrIsBoughtAndGivesGrenades()
	{
		Start(0, 1, 72);
		Idle(120);
		Assert.True(RewardManager.alive);
		// Finds which spot holds the crate by matching positions exactly, so the soldier is
		// recruited on a different spot.
		var crate = System.Array.Find(spots, p => p.transform.position == reward.transform.position);
		Click();
		tm.cash = 1000;
		var s = Recruit(crate == spots[0] ? 1 : 0, 0).GetComponent<Soldier>();
		Assert.Equal("Ammo crate ready: send a soldier to it", Info());
		Tap(crate);
		Tap(crate);
		Host.Run(2);
		Assert.False(RewardManager.alive);
		// Reaching the crate sets the soldier's first grenade count to 4.
		Assert.Equal(4, s.grenades[0]);

		Tap(s.gameObject);
		Press("Ammo");
		Assert.Equal("Drop an ammo crate here?", Confirm());
		Press("Yes");
		// 900 after the recruit, minus 200 for the ammo crate.
		Assert.Equal(700, tm.cash);
		Host.Run(1.1f);
		Assert.Equal(6, s.grenades[0]);
		Host.Run(118);
		Assert.False(RewardManager.alive);
		Host.Run(3);
		// The next crate has not appeared 119.1 s after the purchase, but it has appeared by 122.1
		// s.
		Assert.True(RewardManager.alive);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BannerPaysWhenReadyThenWaits()
	{
		Start();
		Click();
		var b = banner.gameObject;
		Tap(b);
		// The second tap lands while the banner is hidden and pays nothing.
		Assert.Equal(750, tm.cash);
		Assert.False(b.activeSelf);
		Tap(b);
		Assert.Equal(750, tm.cash);
		Idle(119);
		Assert.False(b.activeSelf);
		// The banner is still hidden after 119 idle seconds and is back by 121; the tap then pays
		// 500 (750 → 1250).
		Idle(2);
		Tap(b);
		Assert.Equal(1250, tm.cash);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TimeGoesFasterSlowerAndPausesAndEscapeStepsBack()
	{
		Battle(0, 1000);
		Press("Info");
		// Faster is capped at 3. Slower steps through 2, 1 and 0.5 down to 0.01, which the time
		// label shows as "Pause".
		foreach (var (b, scale) in new[] { ("Faster", 2f), ("Faster", 3f), ("Faster", 3f), ("Slower", 2f), ("Slower", 1f), ("Slower", 0.5f), ("Slower", 0.01f) })
		{
			Press(b);
			Assert.Equal(scale, Time.timeScale);
		}
		Assert.Equal("Pause", tm.UI_TimeText.text);
		Press("Faster");
		Press("Faster");
		// From pause, two Faster presses step 0.01 → 0.5 → 1.
		Assert.Equal("Speed x1", tm.UI_TimeText.text);
		Host.Run(2);

		Press("Grenade");
		Esc();
		Assert.False(tm.grenadeRangeMax.activeSelf);
		Assert.Equal("", Info());
		Press("Sell");
		// Opening the Confirm window for Sell drops the time scale to 0.01. Escape then closes the
		// window and restores 1 without selling, so one soldier remains.
		Assert.Equal(0.01f, Time.timeScale);
		Esc();
		Assert.False(On("Confirm"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, tm.Count());
		Tap(spots[1]);
		Press("Recruit");
		Assert.True(On("SpawnButtons"));
		Esc();
		Assert.False(On("SpawnButtons"));
		Assert.Equal(1f, Time.timeScale);
		Esc();
		// Each Escape undoes the innermost open state: grenade aiming, then Confirm, then the
		// recruit buttons. With nothing left open, Escape asks to abort the mission.
		Assert.Equal("Abort the mission?", Confirm());
		Press("Yes");
		Host.Run(0.6f);
		Assert.Equal("loading", Host.LastLevel);
		// Aborting loads the "loading" scene and stores "menu" as the scene it should go on to.
		Assert.Equal("menu", PlayerPrefs.GetString("sceneToLoad"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CameraIsDraggedZoomedAndCentredOnTheSoldier()
	{
		var s = Battle(0, 1000);
		var rig = team.transform;
		Vector3 start = rig.position, p = cam.WorldToScreenPoint(spots[2].transform.position);
		Host.SetPointer(p, true);
		// Drags the pointer 80 pixels to the right over five frames, starting on spot 2. The rig
		// moves toward lower z, and its x is unchanged.
		for (int i = 1; i <= 4; i++) { Host.Frame(); Host.SetPointer(p + new Vector3(20 * i, 0, 0), true); }
		Host.Frame();
		Host.SetPointer(Input.mousePosition, false);
		Host.Frame();
		Assert.True(rig.position.z < start.z - 0.5f);
		Assert.Equal(start.x, rig.position.x);

		Host.SetAxis("Mouse ScrollWheel", -0.1f);
		Host.Frame();
		Host.SetAxis("Mouse ScrollWheel", 0);
		Host.Run(3);
		// A −0.1 scroll settles the camera within 3 s at a height of 12 and a pitch of 58.4
		// degrees.
		Assert.Equal(12f, tm.pCamera.position.y, 1);
		Assert.Equal(58.4f, tm.pCamera.localEulerAngles.x, 1);

		Press("Center");
		// Center keeps the rig's height and puts it 6 units along x from the soldier, at the
		// soldier's z.
		Assert.Equal(new Vector3(s.transform.position.x + 6, start.y, s.transform.position.z), rig.position);
		Assert.Empty(Host.Errors);
	}
}
