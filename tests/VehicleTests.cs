using UnityEngine;
using Xunit;
using static Level;

// Sentry guns, the drone, the bulldozer and the APC, on the level that Level builds.
public class VehicleTests
{
	static string Confirm { get { return ui["Confirm"].GetComponent<TextMesh>().text; } }
	static ZombieBasicBehavior Zombie(float x, float z, bool crawler = false)
	{
		// A frame passes so the zombie is in play before its HP is read.
		var g = Level.Zombie(new Vector3(x, 0, z)); Host.Frame();
		if (crawler) g.name = "c"; // as MonsterScript.AddMonster marks a crawler
		return g.GetComponent<ZombieBasicBehavior>();
	}

	[Fact]
	public void SentryGunIsBuiltOnASpotAimedByATapAimsItselfAfterItsUpgradeIsSavedWithTheMissionAndSold()
	{
		// The first argument of Start is the difficulty (1 is nightmare in the drone test). The
		// rest of the numbers are upgrades.
		Start(0, 1, 84); Click(); tm.cash = 5000;
		var sg = Recruit(0, 7).GetComponent<SentryGun>();
		Assert.EndsWith("$600", Confirm);
		// 5000 - 600 = 4400.
		Assert.Equal(4400, tm.cash);
		Assert.Equal("\n40\n300/min\n10m", tm.soldierTextData.text);
		Tap(new Vector3(-5, 0, -6)); // the ground west of spot 0
		Assert.Equal(270, sg.GetAngle(), 1);
		ZombieBasicBehavior front = Zombie(-5, -6), crawler = Zombie(-3, -6, true), behind = Zombie(5, -6);
		int full = behind.HP, crawlerHP = crawler.HP;
		Host.Run(3);
		Assert.True(front.HP < 1);
		// One kill pays $10: 4400 + 10.
		Assert.Equal(4410, tm.cash); // the kill paid
		Assert.Equal(full, behind.HP);
		Press("Upgrade");
		Assert.Contains("aim by itself", Confirm);
		Press("Yes");
		// The upgrade costs $600: 4410 - 3810.
		Assert.Equal(3810, tm.cash);
		Host.Run(1);
		Assert.True(behind.HP < full);
		Assert.Equal(crawlerHP, crawler.HP); // a crawler is never its target
		// The gun turned by itself toward the zombie at x = 5.
		Assert.Equal(90, sg.GetAngle(), 1);
		Tap(spots[2]); // an empty spot deselects it
		Assert.False(ui["SoldierMenu"].activeSelf);

		int cash = tm.cash;
		wm.Save(); // as each wave begins
		Load(); Click();
		sg = tm.GetSoldierOnSpot(spots[0]).GetComponent<SentryGun>();
		Assert.Equal(1, sg.GetUpgrade());
		Assert.Equal(90, sg.GetAngle(), 1);
		// The loaded mission restores the saved cash.
		Assert.Equal(cash, tm.cash);
		Tap(spots[0]); Press("Sell");
		Assert.EndsWith("$600", Confirm);
		Press("Yes"); Host.Frame();
		// The sale returns the $600 build price only, not the $600 paid for the upgrade.
		Assert.Equal(cash + 600, tm.cash);
		Assert.Null(tm.GetSoldierOnSpot(spots[0]));
		Assert.Empty(Host.Errors);
	}

	// each kind hits what is in front with its gun's damage, as its confirm window says: x2 (Upgrade39) or x1.5
	// (Upgrade86) for guns, not for flames or tesla; the heavy turret (15) hits crawlers; flames burn; tesla chains
	[Theory]
	[InlineData(7, 39, 80, false)]
	[InlineData(15, 86, 150, true)]
	[InlineData(8, 39, 30, false)]
	[InlineData(11, 39, 100, false)]
	public void SentryGunKindsHitWhatIsInFrontAsTheirConfirmWindowSays(int kind, int upgrade, int damage, bool crawler)
	{
		Start(0, 1, 84, 87, 148, 155, upgrade); Click(); tm.cash = 5000;
		Recruit(0, kind);
		Assert.Contains("Damage " + damage, Confirm);
		Tap(new Vector3(-4, 0, -6));
		ZombieBasicBehavior front = Zombie(-4, -6, crawler), beside = Zombie(-4, -3.5f);
		int full = beside.HP;
		// The first hit must equal the damage that the confirm window showed.
		Assert.Equal(damage, BattleTests.NextHit(front));
		Host.Frame();
		// Only flames (kind 8) leave a fire on the target, and only tesla (kind 11) reaches the
		// zombie beside it.
		Assert.Equal(kind == 8, front.transform.Find("Fire(Clone)") != null);
		Assert.Equal(kind == 11, beside.HP < full);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DroneIsBoughtWithTheNightmareUpgradeAtItsPricePatrolsTheSpotsShootsAndFiresRocketsWithUpgrade210()
	{
		Start(0, 1, 203);
		Assert.False(ui["Drone"].activeSelf); // nightmare upgrades count in nightmare only
		Start(1, 1, 203, 215, 210); Click(); tm.cash = 5000;
		Press("Drone");
		Assert.EndsWith("$3600", Confirm);
		Press("Yes");
		// 5000 - 3600 = 1400.
		Assert.Equal(1400, tm.cash);
		Assert.False(ui["Drone"].activeSelf); // one drone without Upgrade204
		Transform drone = GameObject.Find("Drone(Clone)").transform;
		var z = Zombie(-2, 3);
		Host.Run(3);
		Assert.True(z.HP < 1);
		Vector3 p = drone.position;
		// The drone flies at height 4 within the spots' x and z range.
		Assert.True(p.y == 4 && p.x >= 0 && p.x <= 3 && p.z >= -6 && p.z <= 6, "over the spots: " + p);
		Host.Run(6);
		Zombie(-2, -3);
		Host.Run(1.5f); // 10 s after it came
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(Missile)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BulldozerAndAPCAreActivatedForTheirPriceThenTheBulldozerCrushesWhenTappedAndTheAPCShoots()
	{
		Start(0, 1); Click(); tm.cash = 5000;
		Tap(bulldozer.gameObject); Tap(apc.gameObject);
		Assert.False(ui["Confirm"].activeSelf); // not without Upgrade111, Upgrade140
		Start(0, 1, 111, 140); Click(); tm.cash = 1999;
		Tap(bulldozer.gameObject); Tap(apc.gameObject);
		Assert.False(ui["Confirm"].activeSelf); // nor without the cash
		tm.cash = 5000;
		Tap(bulldozer.gameObject);
		Assert.EndsWith("$2000", Confirm);
		Press("Yes");
		Tap(apc.gameObject);
		Assert.EndsWith("$2000", Confirm);
		Press("Yes");
		Assert.True(bulldozer.isActivated && apc.isActivated);
		// Each costs $2000: 5000 - 2000 - 2000 = 1000.
		Assert.Equal(1000, tm.cash);

		ZombieBasicBehavior crushed = Zombie(-2, 10), shot = Zombie(-6, -10);
		Host.Run(2);
		Assert.True(shot.HP < 1);
		// The APC's kill pays $15.
		Assert.Equal(1015, tm.cash); // the APC's kill pays
		Vector3 home = bulldozer.transform.position;
		Tap(bulldozer.gameObject);
		Host.Run(1);
		Assert.True(crushed.HP < 1);
		Assert.Equal(1015, tm.cash); // a crushed one does not
		Host.Run(15);
		// Within 15 s the bulldozer is back where it started.
		Assert.Equal(home, bulldozer.transform.position);
		Assert.Empty(Host.Errors);
	}
}
