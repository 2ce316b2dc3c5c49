/*
 * Drives whole missions headless through the statically imported helpers and fields of Level:
 * Start, Reset and Load build or resume a level, Click, Tap, Press and Recruit stand in for the
 * player, and Host.Run and Host.Frame advance game time. Each test then checks what the scripts
 * leave behind: message texts, cash, PlayerPrefs keys, spawner counts and live enemies. State
 * lives in statics (Level's fields, PlayerPrefs, MissionManager.wave), so each test opens with
 * Start, Reset or Host.Reset before it acts. Many tests end by asserting that Host.Errors stayed
 * empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

// Waves, spawning, recruiting, fighting, resume and the tutorial, and the rules they rest on; the level is built by Level.
public class BattleTests
{
	/// <summary>
	/// Reads the UnityScript Array by index and casts each item to GameObject; the filter relies on
	/// Unity's bool conversion of an object, so null items and destroyed enemies both drop out.
	/// </summary>
	static GameObject[] Alive(UnityScript.Lang.Array a) { return Enumerable.Range(0, a.length).Select(i => a[i] as GameObject).Where(g => g).ToArray(); }
	/// <summary>
	/// The damage travels in the w component of the Vector4; x, y and z stay zero.
	/// </summary>
	static void Hit(GameObject g, float damage) { g.SendMessage("Hit", new Vector4(0, 0, 0, damage)); }
	// runs the wave, killing every zombie once it can be hit, until the wave's end message shows
	static void PlayWave()
	{
		// At most 300 half-second steps, about 150 s of game time; only ms.enemy is hit, so dogs
		// and birds are left to the soldiers.
		for (int i = 0; i < 300 && !wm.text.gameObject.activeSelf; i++) { Host.Run(0.5f); foreach (var z in Alive(ms.enemy)) Hit(z, 1e6f); }
	}

	[Fact]
	public void AWaveIsAnnouncedFilledFromTheMissionCountedAndPaid()
	{
		Start(0, 1);
		Assert.Equal("Wave 1", wm.text.text);
		Assert.StartsWith("Zombie HP: 84", wm.hintText.text);
		Click();
		Recruit(2, 0);
		Host.Run(3.1f);
		// After 3.1 s only the first spawner has zombies queued; the rest still hold none.
		Assert.True(spawners[0].amount > 0 && spawners.Skip(1).All(s => s.amount == 0));
		Assert.Contains("Wave 1/10   Zombies 2", tm.UI_Text.text);
		PlayWave();
		Assert.Equal("Wave 1 cleared\n\nBonus: $100", wm.text.text);
		int cash = tm.cash;
		// The bonus is credited only after the message is clicked away and one more frame has run;
		// at that point the reached wave is also stored under Wave1.
		Click();
		Host.Frame();
		Assert.Equal(cash + 100, tm.cash);
		Assert.Equal("Wave 2", wm.text.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Wave1"));
		Assert.Empty(Host.Errors);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void TheFinalWaveAsksForFiveMoreThenEndsInVictory(bool more)
	{
		Reset(2, 0);
		// These saved keys put the mission at wave 9 with $1000, so Load resumes straight at the
		// last of the ten waves.
		PlayerPrefs.SetInt("SaveMission2000", 1); PlayerPrefs.SetInt("Wave2000", 9); PlayerPrefs.SetInt("MCash2000", 1000);
		Load();
		Assert.Equal("Final wave", wm.text.text);
		Click();
		Recruit(2, 0);
		PlayWave();
		Assert.Equal("Final wave cleared!", wm.text.text);
		Click();
		Assert.Equal("Mission accomplished!\nFight 5 more waves for a star?", ui["Confirm"].GetComponent<TextMesh>().text);
		Assert.True(wm.star1.activeSelf && !wm.star2.activeSelf);
		int cash = tm.cash;
		Press(more ? "Yes" : "No");
		Host.Run(0.6f);
		if (more)
		{
			// Choosing more waves pays $1000 at once and goes on to wave 11.
			Assert.Equal(cash + 1000, tm.cash);
			Assert.Equal("Wave 11", wm.text.text);
			return;
		}
		Assert.Contains("Waves: +5 x 100 = $500", wm.text.text);
		// Declining stores the same final cash as the mission total and as the global Cash,
		// records 10 as the best wave, and deletes the resume key.
		Assert.Equal(3000, tm.cash);
		Assert.Equal(3000, PlayerPrefs.GetInt("Mission2000"));
		Assert.Equal(3000, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(10, PlayerPrefs.GetInt("WaveMax2000"));
		Assert.False(PlayerPrefs.HasKey("SaveMission2000"));
		Host.Run(0.6f);
		Click();
		Host.Run(0.6f);
		Assert.Equal("loading", Host.LastLevel);
		// The scene change goes through the loading scene, which is told by sceneToLoad where to
		// go next.
		Assert.Equal("saveQuestion", PlayerPrefs.GetString("sceneToLoad"));
		Assert.Empty(Host.Errors);
	}

	[Theory, InlineData(0, false, "menu"), InlineData(1, true, "menuGold")]
	public void TheMissionFailsWhenNoSoldierIsLeftOrIsAborted(int difficulty, bool abort, string menu)
	{
		Start(difficulty, 1);
		Click();
		var s = Recruit(2, 0);
		Host.Run(3.1f);
		// Aborting takes Exit then Yes; the other path kills the only soldier, which leaves the
		// team empty, and the failure message appears within 1.6 s. The data pairs difficulty 0
		// with the plain menu and difficulty 1 with menuGold.
		if (abort) { Press("Exit"); Press("Yes"); }
		else
		{
			Hit(s, 1e6f);
			Assert.Equal(0, tm.Count());
			Host.Run(1.6f);
			Assert.Equal("\n\nMission failed", wm.text.text);
			Click();
		}
		Host.Run(0.6f);
		Assert.Equal("loading", Host.LastLevel);
		Assert.Equal(menu, PlayerPrefs.GetString("sceneToLoad"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SoldiersAreRecruitedOnFreeSpotsForTheirPriceWithinCashAndTeamSize()
	{
		Start(0, 4, 10);
		Click();
		Tap(spots[0]);
		Assert.Equal(new[] { true, true, false }, tm.sbutton.Take(3).Select(b => b.activeInHierarchy));
		Press("s1");
		Assert.Contains("Recruit Rifleman\n\nHP 100", ui["Confirm"].GetComponent<TextMesh>().text);
		Assert.EndsWith("Cost: $100", ui["Confirm"].GetComponent<TextMesh>().text);
		// The starting cash is traced from here: 300 left after the $100 Rifleman means $400; the
		// s2 soldier then takes $200, leaving 100.
		Press("Yes");
		Assert.Equal("Soldier(Clone)", tm.GetSoldierOnSpot(spots[0]).name);
		Assert.Equal(300, tm.cash);
		Tap(spots[1]);
		Assert.False(ui["SpawnButtons"].activeSelf);
		Press("Recruit");
		Press("s2");
		Press("Yes");
		Assert.Equal(100, tm.cash);
		Tap(spots[2]);
		Press("Recruit");
		// With $100 left the $200 soldier opens no confirmation; the $100 Rifleman still fits and
		// takes the cash to 0.
		Press("s2");
		Assert.False(ui["Confirm"].activeSelf);
		Press("s1");
		Press("Yes");
		Assert.Equal(3, tm.Count());
		Assert.Equal(0, tm.cash);
		// With three soldiers and no cash, a fourth spot opens neither the spawn menu nor its
		// buttons.
		Tap(spots[3]);
		Assert.False(tm.spawnMenu.activeSelf || ui["SpawnButtons"].activeSelf);
		Start(0, 5, 10);
		// A fresh Start with other arguments shows only the first soldier button.
		Assert.Equal(new[] { true, false }, tm.sbutton.Take(2).Select(b => b.activeSelf));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASoldierShootsZombiesAndDogsThatChaseAndBiteHimAndTheyPayWhenTheyDie()
	{
		Start(0, 1);
		Click();
		var s = Recruit(2, 0).GetComponent<Soldier>();
		int cash = tm.cash;
		var z = Zombie(new Vector3(-6, 0, 0)).GetComponent<ZombieBasicBehavior>();
		// The dog is placed by hand with Instantiate rather than coming from a spawner.
		var d = ((GameObject)Object.Instantiate(dog, new Vector3(-6, 0, 3), Quaternion.identity)).GetComponent<ZombieDogBehaviour>();
		Host.Run(6);
		Assert.True(z.HP < 1 && !Alive(ms.enemy).Contains(z.gameObject) && !Alive(ms.dog).Contains(d.gameObject));
		// The zombie and the dog together pay $30.
		Assert.Equal(cash + 30, tm.cash);
		// The soldier has turned toward -x, where both enemies came from.
		Assert.True(s.transform.forward.x < -0.5f);
		z = Zombie(new Vector3(-3, 0, 0)).GetComponent<ZombieBasicBehavior>();
		Host.Frame();
		z.HP = 1000000;
		// With its HP raised out of reach, the zombie walks up and bites for 4 s, so the soldier
		// ends wounded but alive.
		Host.Run(4);
		Assert.InRange(s.HP, 1, 99);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SpawnersSendZombiesDogsAndBirdsOnTheirTimersWithinTheLimits()
	{
		Start(0, 30, 29);
		Click();
		// A billion HP keeps this one soldier standing through the 40 s run.
		Recruit(0, 17).GetComponent<Soldier>().HP = 1e9f;
		Host.Run(3.1f);
		// The first six spawners share 42 zombies, counted as still queued plus already alive.
		Assert.Equal(42, spawners.Take(6).Sum(s => s.amount) + Alive(ms.enemy).Length);
		Assert.True(spawners[5].dogsAmount == 4 && spawners[5].birdsAmount == 3 && spawners[6].dogsAmount == 0);
		Host.Run(40);
		Assert.Equal(35, Alive(ms.enemy).Length);
		// After 40 s the 42 are split into 35 alive and 7 still queued.
		Assert.Equal(7, spawners.Sum(s => s.amount));
		Assert.Equal(4, Alive(ms.dog).Length);
		Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)), g => g.name == "Raven(Clone)");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AMissionSavedAtAWaveResumesWithItsTeamSpotsVehiclesDronesAndCash()
	{
		Start(1, 1, 31);
		Click();
		var s = Recruit(1, 0).GetComponent<Soldier>();
		s.Upgrade();
		s.grenades[0] = 5;
		spots[1].GetComponent<Spot>().Upgrade();
		spots[4].GetComponent<Spot>().Protect();
		bulldozer.ActivateBulldozer();
		tm.SpawnDrone(true);
		PlayWave();
		// The wave end is clicked away and a frame is run before the cash is read, so the figure
		// compared is the one Load resumes from.
		Click();
		Host.Frame();
		int cash = tm.cash;
		Load();
		Assert.Equal("Wave 2", wm.text.text);
		Assert.Equal(cash, tm.cash);
		s = tm.GetSoldierOnSpot(spots[1]).GetComponent<Soldier>();
		Assert.True(s.type == 0 && s.level == 1 && s.grenades[0] == 5 && tm.Count() == 1);
		Assert.True(spots[1].GetComponent<Spot>().upgrade == 1 && spots[4].GetComponent<Spot>().protect == 1);
		Assert.True(bulldozer.isActivated && !apc.isActivated);
		Assert.Single(Object.FindObjectsOfType(typeof(Drone)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheFirstMissionWalksTheTutorialSteps()
	{
		Start(0, 0);
		Click();
		var steps = new System.Collections.Generic.List<int>();
		// Runs t seconds, then records what is shown: -1 when the info text is hidden, 0 once the
		// tutorial has ended, otherwise the step i whose translated tTutorialStep text is on
		// screen. First throws when none of 0 to 12 match.
		System.Action<float> run = t => { Host.Run(t); steps.Add(!tm.UI_InfoText.gameObject.activeSelf ? -1 : Enumerable.Range(0, 13).First(i => i == 0 ? !tm.IsTutorial() : tm.UI_InfoText.text == Trl.Get("tTutorialStep" + i))); };
		run(1.1f); run(4.1f);
		Tap(spots[0]); run(0.6f);
		Press("s1"); Press("Yes"); run(0.6f); run(2.1f);
		Tap(spots[1]); Tap(spots[1]); run(1.1f); run(2.1f);
		Tap(spots[3]); run(0.6f);
		Press("Recruit"); run(0.6f);
		Press("s1"); Press("Yes"); run(0.6f);
		Assert.Equal(100, tm.cash);
		Assert.Equal(0, spawners[0].amount);
		run(2.1f); run(4.1f);
		// Steps 3, 5 and 10 never show in this path, and the text is hidden at two points.
		Assert.Equal(new[] { 1, 2, -1, 4, 6, 7, 8, 9, -1, 11, 12, 0 }, steps);
		Host.Run(1.1f);
		// The first spawner stays empty through every tutorial step and fills only 1.1 s after the
		// last one.
		Assert.True(spawners[0].amount > 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ZombieCashFallsAsTheTeamGetsRichAndGrowsWithUpgradesAndDifficulty()
	{
		Start(0, 0);
		// Pay per zombie falls with the team's cash: 15 at $500, 12 at $3500, 3 at $9000 and 2 at
		// $30000.
		foreach (var (cash, pay) in new[] { (500, 15), (3500, 12), (9000, 3), (30000, 2) }) { tm.cash = cash; Assert.Equal(pay, tm.GetCashZombie()); }
		Start(3, 10, 22);
		// 15 × 1.2 = 18, × 1.25 = 22.5, × 1.1 = 24.75, plus 1 gives 25.75, compared to three
		// decimals.
		Assert.Equal(15 * 1.2f * 1.25f * 1.1f + 1, tm.GetCashZombie(), 3);
		tm.cash = 0;
		for (int i = 0; i < 4; i++) tm.AddCashZombie();
		// Four kills at 25.75 come to exactly 103.
		Assert.Equal(103, tm.cash);
	}

	[Fact]
	public void SellHealAndUpgradePricesFollowTheLevelAndTheUpgrades()
	{
		Start(0, 1, 31, 32, 41, 46);
		Click();
		var s = Recruit(2, 0).GetComponent<Soldier>();
		var prices = new System.Collections.Generic.List<int>();
		// The comma expression upgrades the soldier after each round, so sell, heal and upgrade
		// prices are taken at levels 0 to 3; at level 3 the upgrade price is -1.
		for (int i = 0; i < 4; i++, s.Upgrade()) prices.AddRange(new[] { s.GetSellPrice(), s.GetHealPrice(), s.GetUpgradePrice() });
		Assert.Equal(new[] { 50, 30, 90, 95, 36, 270, 184, 42, 450, 319, 48, -1 }, prices);
		// MissionManager.wave is static; at wave 9 the same soldier sells for 20 instead of 319.
		MissionManager.wave = 9;
		Assert.Equal(20, s.GetSellPrice());
	}

	// the damage of the next hit a zombie takes, within 3 s
	internal static int NextHit(ZombieBasicBehavior z)
	{
		int hp = z.HP;
		// Ninety frames make the 3 s; the result is 0 when no hit lands in that time.
		for (int i = 0; i < 90 && z.HP == hp; i++) Host.Frame();
		return hp - z.HP;
	}

	[Fact]
	public void ASoldiersDamageFallsWithRangeAndGrowsWithLevel()
	{
		Start(0, 1, 31);
		Click();
		var s = Recruit(2, 0).GetComponent<Soldier>();
		var z = Zombie(new Vector3(-5, 0, 0)).GetComponent<ZombieBasicBehavior>();
		// With its agent disabled the zombie stays at -5, so every hit is taken at the same range.
		z.GetComponent<NavMeshAgent>().enabled = false;
		Host.Frame();
		z.HP = 100000;
		Host.Run(1.5f);
		// The first call only waits out one hit; the second measures a full one, 37 at this range
		// and 55 after one upgrade.
		NextHit(z);
		Assert.Equal(37, NextHit(z));
		s.Upgrade();
		NextHit(z);
		Assert.Equal(55, NextHit(z));
	}

	[Fact]
	public void MonsterScriptPicksTargetsByKindPlaceAndRange()
	{
		Host.Reset();
		var m = new GameObject("Team").AddComponent<MonsterScript>();
		System.Func<float, float, GameObject> at = (x, z) => { var g = new GameObject("zombie"); g.transform.position = new Vector3(x, 0, z); return g; };
		GameObject c = at(3, 0), a = at(5, 0), d = at(4, 1), b = at(2, 0);
		m.AddMonster(c, true); m.AddMonster(a, false); m.AddDog(d); m.AddBird(b);
		Vector3 o = Vector3.zero;
		// c, a, d and b stand at x = 3, 5, 4 and 2. The final null comes from the nearest object,
		// b, being 2 away, beyond the 1.5 limit.
		Assert.Equal(new[] { c, b, c, b, a, a, a, c, null, null },
			new[] { m.GetNearestMonsterTower(o, 10), m.GetNearestMonster(o, 10), m.GetNearestMonsterGround(o, 10),
				m.GetNearestBirdOrMonster(o, 10), m.FindTargetForBazooka(o, 10, 4), m.GetMonsterSentryGun(o, 10),
				m.GetMonsterInFrontDist(o, Vector3.right, 10, false), m.GetMonsterInFrontDist(o, Vector3.right, 10, true),
				m.GetMonsterInFrontDist(o, -Vector3.right, 10, true), m.GetNearestMonster(o, 1.5f) });
	}
}
