using UnityEngine;
using Xunit;

// Jobs 23-25: sentry guns, the drone, the bulldozer and the APC, on the level that Level builds.
public class VehicleTests
{
	static string Confirm { get { return Level.ui["Confirm"].GetComponent<TextMesh>().text; } }
	static ZombieBasicBehavior Zombie(float x, float z, bool crawler = false)
	{
		var g = Level.Zombie(new Vector3(x, 0, z)); Host.Frame();
		if (crawler) g.name = "c"; // as MonsterScript.AddMonster marks a crawler
		return g.GetComponent<ZombieBasicBehavior>();
	}
	// the first damage a zombie takes, within 3 s
	static int FirstHit(ZombieBasicBehavior z)
	{
		int hp = z.HP;
		for (int i = 0; i < 90 && z.HP == hp; i++) Host.Frame();
		return hp - z.HP;
	}

	[Fact]
	public void SentryGunIsBuiltOnASpotAimedByATapAimsItselfAfterItsUpgradeIsSavedWithTheMissionAndSold()
	{
		Level.Start(0, 1, 84); Level.Click(); Level.tm.cash = 5000;
		var sg = Level.Recruit(0, 7).GetComponent<SentryGun>();
		Assert.EndsWith("$600", Confirm);
		Assert.Equal(4400, Level.tm.cash);
		Assert.Equal("\n40\n300/min\n10m", Level.tm.soldierTextData.text);
		Level.Tap(new Vector3(-5, 0, -6)); // the ground west of spot 0
		Assert.Equal(270, sg.GetAngle(), 1);
		ZombieBasicBehavior front = Zombie(-5, -6), crawler = Zombie(-3, -6, true), behind = Zombie(5, -6);
		int full = behind.HP, crawlerHP = crawler.HP;
		Host.Run(3);
		Assert.True(front.HP < 1);
		Assert.Equal(4410, Level.tm.cash); // the kill paid
		Assert.Equal(full, behind.HP);
		Level.Press("Upgrade");
		Assert.Contains("aim by itself", Confirm);
		Level.Press("Yes");
		Assert.Equal(3810, Level.tm.cash);
		Host.Run(1);
		Assert.True(behind.HP < full);
		Assert.Equal(crawlerHP, crawler.HP); // a crawler is never its target
		Assert.Equal(90, sg.GetAngle(), 1);

		int cash = Level.tm.cash;
		Level.wm.Save(); // as each wave begins
		Level.Load(); Level.Click();
		sg = Level.tm.GetSoldierOnSpot(Level.spots[0]).GetComponent<SentryGun>();
		Assert.Equal(1, sg.GetUpgrade());
		Assert.Equal(90, sg.GetAngle(), 1);
		Assert.Equal(cash, Level.tm.cash);
		Level.Tap(Level.spots[0]); Level.Press("Sell");
		Assert.EndsWith("$600", Confirm);
		Level.Press("Yes"); Host.Frame();
		Assert.Equal(cash + 600, Level.tm.cash);
		Assert.Null(Level.tm.GetSoldierOnSpot(Level.spots[0]));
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
		Level.Start(0, 1, 84, 87, 148, 155, upgrade); Level.Click(); Level.tm.cash = 5000;
		Level.Recruit(0, kind);
		Assert.Contains("Damage " + damage, Confirm);
		Level.Tap(new Vector3(-4, 0, -6));
		ZombieBasicBehavior front = Zombie(-4, -6, crawler), beside = Zombie(-4, -3.5f);
		int full = beside.HP;
		Assert.Equal(damage, FirstHit(front));
		Host.Frame();
		Assert.Equal(kind == 8, front.transform.Find("Fire(Clone)") != null);
		Assert.Equal(kind == 11, beside.HP < full);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DroneIsBoughtWithTheNightmareUpgradeAtItsPricePatrolsTheSpotsShootsAndFiresRocketsWithUpgrade210()
	{
		Level.Start(0, 1, 203);
		Assert.False(Level.ui["Drone"].activeSelf); // nightmare upgrades count in nightmare only
		Level.Start(1, 1, 203, 215, 210); Level.Click(); Level.tm.cash = 5000;
		Level.Press("Drone");
		Assert.EndsWith("$3600", Confirm);
		Level.Press("Yes");
		Assert.Equal(1400, Level.tm.cash);
		Assert.False(Level.ui["Drone"].activeSelf); // one drone without Upgrade204
		Transform drone = GameObject.Find("Drone(Clone)").transform;
		var z = Zombie(-2, 3);
		Host.Run(3);
		Assert.True(z.HP < 1);
		Vector3 p = drone.position;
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
		Level.Start(0, 1); Level.Click(); Level.tm.cash = 5000;
		Level.Tap(Level.bulldozer.gameObject); Level.Tap(Level.apc.gameObject);
		Assert.False(Level.ui["Confirm"].activeSelf); // not without Upgrade111, Upgrade140
		Level.Start(0, 1, 111, 140); Level.Click(); Level.tm.cash = 1999;
		Level.Tap(Level.bulldozer.gameObject); Level.Tap(Level.apc.gameObject);
		Assert.False(Level.ui["Confirm"].activeSelf); // nor without the cash
		Level.tm.cash = 5000;
		Level.Tap(Level.bulldozer.gameObject);
		Assert.EndsWith("$2000", Confirm);
		Level.Press("Yes");
		Level.Tap(Level.apc.gameObject);
		Assert.EndsWith("$2000", Confirm);
		Level.Press("Yes");
		Assert.True(Level.bulldozer.isActivated && Level.apc.isActivated);
		Assert.Equal(1000, Level.tm.cash);

		ZombieBasicBehavior crushed = Zombie(-2, 10), shot = Zombie(-6, -10);
		Host.Run(2);
		Assert.True(shot.HP < 1);
		Assert.Equal(1015, Level.tm.cash); // the APC's kill pays
		Vector3 home = Level.bulldozer.transform.position;
		Level.Tap(Level.bulldozer.gameObject);
		Host.Run(1);
		Assert.True(crushed.HP < 1);
		Assert.Equal(1015, Level.tm.cash); // a crushed one does not
		Host.Run(15);
		Assert.Equal(home, Level.bulldozer.transform.position);
		Assert.Empty(Host.Errors);
	}
}
