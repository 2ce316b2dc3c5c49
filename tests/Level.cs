// The battle tests' shared helper: builds a level as its scene holds it, with the prefabs and resources it uses.
using System.Collections.Generic;
using UnityEngine;

public static class Level
{
	/// <summary>
	/// zombie and dog are the prefabs made by Prefabs. team is the Team object Build makes, and
	/// every Btn button sends its message to it.
	/// </summary>
	public static GameObject team, zombie, dog;
	/// <summary>
	/// Set again by Build each time a level scene loads, so these refer only to the latest level's
	/// objects.
	/// </summary>
	public static TeamManager tm;
	public static MonsterScript ms;
	public static WaveManager wm;
	public static Camera cam;
	/// <summary>
	/// Spots 0..4 stand at x 0 with z -6, -3, 0, 3, 6; spot 5 stands at (3, 0, -6).
	/// </summary>
	public static GameObject[] spots;
	/// <summary>
	/// spawners[i] stands at x -25, z -9 + 2i, scaled 2 in x and z.
	/// </summary>
	public static Spawner[] spawners;
	public static RewardManager reward;
	public static Bulldozer bulldozer;
	public static APC apc;
	public static ActiveBanner banner;
	// interface objects by name: the buttons made in Build ("s1".."s21", "Recruit", "Yes"...), "Confirm", "WaveText"...
	public static readonly Dictionary<string, GameObject> ui = new Dictionary<string, GameObject>();

	/// <summary>
	/// One SetupSoldier per entry of kinds, in the same order; the soldier prefab and TeamManager
	/// share this array.
	/// </summary>
	static SetupSoldier[] setups;
	// kinds: name price hp, gun: delay damage range accuracy rounds, flags (of the kinds the tests recruit): G grenades,
	// M molotovs, D dynamite, d decoy, S sentry gun (F flamethrower, T tesla)
	static readonly string[] kinds = {
		"Rifleman 100 100 .9 50 7 .5 6 G", "Gunner 200 120 .3 40 8 .4 30 G", "M16 300 120 .3 45 9 .5 30 G",
		"Shotgunner 250 150 1 150 5 .3 6 M", "Assault 350 150 .5 80 8 .5 10 GM", "Sniper 400 100 2 300 14 1 5 D",
		"MachineGunner 500 200 .1 30 9 .4 100 G", "SentryGun 600 0 .2 40 10 1 -1 S", "FlameTurret 800 0 .5 30 5 1 -1 SF",
		"Flamer 600 150 .5 30 4 1 -1", "Chainsaw 300 200 .2 60 2.5 1 -1", "TeslaTurret 1000 0 1 100 8 1 -1 ST",
		"Bazooka 700 120 3 400 14 1 1", "Butcher 400 250 .8 200 2 1 -1", "Taser 500 150 1 100 6 1 -1",
		"HeavyTurret 900 0 .5 100 10 1 -1 S", "Butcher2 600 300 .6 300 2 1 -1", "Decoy 150 500 1 0 1 1 -1 d",
		"TVMan 0 300 1 0 1 1 -1", "Hunter 500 120 .7 80 10 .7 8", "Swatter 500 200 .5 100 2 1 -1" };

	// resets the host and the game's statics, sets the mission and upgrades, builds the level, runs 3 frames
	public static void Start(int difficulty = 0, int mission = 1, params int[] upgrades) { Reset(difficulty, mission, upgrades); Load(); }

	/// <summary>
	/// Start's first half. It clears the Host and every static the level code reads, so a test
	/// begins from the same state. It then marks the upgrades in PlayerPrefs and makes the prefabs
	/// anew.
	/// </summary>
	public static void Reset(int difficulty = 0, int mission = 1, params int[] upgrades)
	{
		Host.Reset(); Random.seed = 1;
		// mIndexD combines mission and difficulty: mission 3 at difficulty 2 gives 2003.
		MissionManager.difficulty = difficulty; MissionManager.mIndex = mission; MissionManager.mIndexD = mission + 1000 * difficulty;
		MissionManager.wave = 0; WaveManager.maxWave = 10; ZombieBasicBehavior.createBoss = 0; zombieSFX.play = false;
		RewardManager.alive = false; RewardManager.instance = null; Spot.materialHex = Spot.materialCircle = null;
		Button.locked = false; Button.lockTime = 0; MUI_Input.drag = MUI_Input.zoom = false;
		// Each upgrade u is owned through PlayerPrefs key "Upgrade" + u set to 1; for example, 110
		// sets Upgrade110.
		foreach (int u in upgrades) PlayerPrefs.SetInt("Upgrade" + u, 1);
		Prefabs();
		// Only level names starting with "level" build the battle scene; loads under other names
		// build nothing.
		Host.SceneBuilder = name => { if (name.StartsWith("level")) Build(); };
	}

	/// <summary>
	/// The scene number is mIndex + 1, so mission 1 loads level2.
	/// </summary>
	public static void Load() { Host.Load("level" + (MissionManager.mIndex + 1)); Host.Run(0.1f); }

	// press and release on the screen where the world point shows (two frames)
	public static void Tap(Vector3 world)
	{
		// Converts to a screen position through the battle camera, so the tap lands where the
		// point is seen; cam must already have been set by Build.
		Vector3 p = cam.WorldToScreenPoint(world);
		Host.SetPointer(p, true); Host.Frame(); Host.SetPointer(p, false); Host.Frame();
	}
	public static void Tap(GameObject go) { Tap(go.transform.position); }
	// a click high on the screen (goes on from a wave message)
	public static void Click() { Host.SetPointer(new Vector3(Screen.width / 2, Screen.height - 20), true); Host.Frame(); Host.SetPointer(Input.mousePosition, false); Host.Frame(); }
	/// <summary>
	/// Taps an interface object by its ui name; an unknown name makes the dictionary throw
	/// KeyNotFoundException.
	/// </summary>
	public static void Press(string button) { Host.Tap(ui[button]); }

	// recruits kind k on spot s by the player's taps; returns what stands there
	public static GameObject Recruit(int s, int k)
	{
		// Tapping the spot selects it. The spawn buttons are pressed open only when hidden. Button
		// s(k + 1) matches kinds[k], because Build gives it SpawnMember with param k + 1. A
		// confirmation, when shown, is answered Yes.
		Tap(spots[s]);
		if (!ui["SpawnButtons"].activeSelf) Press("Recruit");
		Press("s" + (k + 1));
		if (ui["Confirm"].activeSelf) Press("Yes");
		return tm.GetSoldierOnSpot(spots[s]);
	}

	/// <summary>
	/// Instantiates the zombie prefab from Prefabs at pos with no rotation.
	/// </summary>
	public static GameObject Zombie(Vector3 pos) { return (GameObject)Object.Instantiate(zombie, pos, Quaternion.identity); }

	/// <summary>
	/// Setting transform.parent keeps the world position, which for a fresh object is the origin.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, string tag = "Untagged")
	{ var g = new GameObject(name) { tag = tag }; if (parent) g.transform.parent = parent.transform; return g; }
	/// <summary>
	/// Given a resource name, the object is registered under that path with the Host; otherwise it
	/// is only marked as an asset, so scripts can use it as a prefab.
	/// </summary>
	static GameObject Prefab(string name, string resource = null)
	{ var g = new GameObject(name); if (resource != null) Host.Register(resource, g); else Host.MarkAsset(g); return g; }
	static GameObject Blank(string name) { var g = Prefab(name); g.AddComponent<MeshRenderer>(); return g; }
	/// <summary>
	/// Gives the object a MeshRenderer when it has none, then adds T.
	/// </summary>
	static T Add<T>(GameObject g) where T : Component { if (!g.renderer) g.AddComponent<MeshRenderer>(); return g.AddComponent<T>(); }
	/// <summary>
	/// Fills every public AudioClip field with a one-second clip named after the field, and every
	/// public AudioClip[] field with a one-clip array; other fields are left as they are.
	/// </summary>
	static void Sounds(Component c)
	{
		foreach (var f in c.GetType().GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(c, new AudioClip(f.Name, 1f));
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(c, new[] { new AudioClip(f.Name, 1f) });
	}
	/// <summary>
	/// Stores the object in ui under its name, replacing any earlier entry of that name. As a
	/// result, ui["Text"] always points at the Text child made most recently.
	/// </summary>
	static TextMesh Text(string name, GameObject parent) { var g = ui[name] = Go(name, parent); return Add<TextMesh>(g); }
	// a button sending fun(param) to Team; a priced one has a "Text" child with SetupText
	static GameObject Btn(string name, GameObject parent, string fun, int param = 0, bool priced = true)
	{
		var g = ui[name] = Go(name, parent);
		// The Text child is made before the Button, and ui["Text"] now refers to it.
		if (priced) Text("Text", g).gameObject.AddComponent<SetupText>();
		// Every button sends to team, so team must be set before Btn runs; Build sets it first.
		var b = Add<Button>(g); b.parent = team; b.fun = fun; b.param = param;
		return g;
	}
	/// <summary>
	/// upgradeable keeps the type number as passed; fire sets setFire.
	/// </summary>
	static GameObject Gren(string name, int type, bool fire = false)
	{ var g = Blank(name); var c = g.AddComponent<Grenade>(); c.upgradeable = type; c.setFire = fire; return g; }
	static GameObject Anim(string name, GameObject parent) { var g = Go(name, parent); g.AddComponent<Animation>(); return g; }

	static void Prefabs()
	{
		// SoldierInfo prefab: four rank marks and a pivot holding the green and red HP bars, all
		// wired into its SoldierInfo.
		var info = Prefab("SoldierInfo", "SoldierInfo");
		var rank = new[] { Go("r1", info), Go("r2", info), Go("r3", info), Go("r4", info) };
		var pivot = Go("pivot", info); var hp = new[] { Go("HPg", pivot), Go("HPr", pivot) };
		var si = info.AddComponent<SoldierInfo>(); si.rank = rank; si.pivot = pivot; si.HPg = hp[0]; si.HPr = hp[1];
		setups = new SetupSoldier[kinds.Length];
		// Parsing each kind also builds that kind's gun prefab and, for S kinds, its sentry
		// prefab.
		for (int i = 0; i < kinds.Length; i++) setups[i] = Setup(kinds[i].Split(' '));

		var soldier = Prefab("Soldier", "Soldier"); soldier.tag = "soldier";
		var setup = new SetupClass { character = Anim("character", soldier), Body = Go("Body", soldier), Helmet = Go("Helmet", soldier),
			ShieldHandle = Go("ShieldHandle", soldier).transform, GunHandle = Go("GunHandle", soldier).transform };
		var range = Go("GrenadeRange", soldier); var sel = Go("Selection", soldier);
		setup.Body.AddComponent<MeshRenderer>(); setup.Helmet.AddComponent<MeshRenderer>();
		soldier.AddComponent<NavMeshAgent>(); soldier.AddComponent<AudioSource>();
		var box = soldier.AddComponent<BoxCollider>(); box.center = new Vector3(0, 1, 0); box.size = new Vector3(1, 2, 1);
		var s = soldier.AddComponent<Soldier>(); Sounds(s);
		// grenades and maxGrenades both start as three zeros.
		s.setup = setup; s.setupSoldier = setups; s.grenades = new int[3]; s.maxGrenades = new int[3]; s.grenadeRange = range; s.selection = sel;
		// The type numbers as passed: grenade 1, molotov 3 with fire, dynamite 2; elsewhere Meat
		// is 0 and Bomb is 5.
		s.grenadePrefab = Gren("Grenade", 1); s.molotovPrefab = Gren("Molotov", 3, true); s.dynamitePrefab = Gren("Dynamite", 2);

		var blood = Blank("Blood"); var fire = Blank("Fire");
		var model = Prefab("ZombieModel"); Go("shadow", model); model.AddComponent<Animation>();
		zombie = Prefab("Zombie"); zombie.AddComponent<NavMeshAgent>();
		var z = zombie.AddComponent<ZombieBasicBehavior>(); z.blood = blood; z.firePrefab = fire; z.grenadePrefab = Gren("Meat", 0);
		// Every zombie, boss and spitter model slot uses the same ZombieModel prefab.
		z.createThis = new[] { model, model, model }; z.bossPrefab = z.spitterPrefab = new[] { model, model };

		// ZombieDog is registered as a resource as well as kept in dog.
		dog = Prefab("ZombieDog", "ZombieDog"); var bones = Anim("bones", dog); dog.AddComponent<NavMeshAgent>();
		var d = dog.AddComponent<ZombieDogBehaviour>(); d.blood = blood; d.bones = bones; d.firePrefab = fire;
		Host.Register("Raven", Blank("Raven"));
		var drone = Prefab("Drone", "Drone"); var barrel = new[] { Go("b1", drone).transform, Go("b2", drone).transform };
		drone.AddComponent<AudioSource>();
		// The drone's rockets are a Missile on a blank prefab.
		var dr = drone.AddComponent<Drone>(); dr.barrel = barrel; dr.firePrefab = fire; dr.rocketPrefab = Blank("Rocket").AddComponent<Missile>().gameObject;
		Host.Register("PoliceLights", Blank("PoliceLights"));
		// Two materials with no shader, registered under their resource paths; Reset clears
		// Spot.materialHex and Spot.materialCircle on each run.
		Host.Register("Materials/select", new Material((Shader)null) { name = "select" });
		Host.Register("Materials/select_hex", new Material((Shader)null) { name = "select_hex" });
	}

	/// <summary>
	/// Turns one split kinds line into a SetupSoldier plus its gun prefab. For example, "Rifleman
	/// 100 100 .9 50 7 .5 6 G" gives price 100, hp 100, delay 0.9, damage 50, range 7, accuracy
	/// 0.5, 6 rounds and 2 grenades.
	/// </summary>
	static SetupSoldier Setup(string[] k)
	{
		// Invariant culture makes ".9" parse as 0.9 whatever the machine's locale.
		System.Func<int, float> f = i => float.Parse(k[i], System.Globalization.CultureInfo.InvariantCulture);
		// Flags are the ninth field and only some lines have one. Contains is case-sensitive, so D
		// means dynamite and d means decoy.
		System.Func<char, bool> h = c => k.Length > 8 && k[8].Contains(c);
		var gun = Prefab("Gun" + k[0]); var fake = Go("missileFake", gun); fake.AddComponent<MeshRenderer>(); gun.AddComponent<AudioSource>();
		var g = gun.AddComponent<Gun>(); g.gunName = k[0]; g.fire = Go("fire", gun); g.missileFake = fake;
		// A rounds value of -1 becomes -1 in both maxRounds and rounds.
		g.delay = f(3); g.damage = f(4); g.range = f(5); g.accuracy = f(6); g.maxRounds = g.rounds = (int)f(7);
		var st = new SetupSoldier { myName = k[0], price = (int)f(1), hp = f(2), gun = gun, grenades = h('G') ? 2 : 0,
			molotov = h('M') ? 2 : 0, dynamite = h('D') ? 2 : 0, decoy = h('d'), sentryGun = h('S') };
		// Only S kinds go on; their gun is then moved under the sentry prefab.
		if (!st.sentryGun) return st;
		var sg = st.sentryGunPrefab = Prefab("Sentry" + k[0]); gun.transform.parent = sg.transform; var sgSel = Go("Selection", sg);
		var sc = sg.AddComponent<SentryGun>(); sc.gun = gun; sc.myName = k[0]; sc.selection = sgSel;
		// FlameTurret carries SF and TeslaTurret carries ST, which set flamethrower and tesla
		// respectively.
		sc.flamethrower = h('F'); sc.tesla = h('T');
		return st;
	}

	static void Build()
	{
		// Cleared first so ui holds only the objects of the scene now being built.
		ui.Clear();
		new GameObject("AdJpController").AddComponent<AdJpController>();
		// A 400 by 400 ground whose top face lies at y 0.
		var gb = Go("Ground").AddComponent<BoxCollider>(); gb.center = new Vector3(0, -0.5f, 0); gb.size = new Vector3(400, 1, 400);
		spots = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			spots[i] = Go("Spot" + i, null, "Spot"); spots[i].transform.position = new Vector3(i == 5 ? 3 : 0, 0, -6 + 3 * (i % 5));
			spots[i].AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1); Add<Spot>(spots[i]);
		}
		var sp = Go("Spawners"); spawners = new Spawner[10];
		for (int i = 0; i < 10; i++)
		{
			var g = Go("spawner" + (i + 1), sp);
			// spawner1 stands at z -9 and spawner10 at z 9, every 2 units.
			g.transform.position = new Vector3(-25, 0, -9 + 2 * i); g.transform.localScale = new Vector3(2, 1, 2); spawners[i] = Add<Spawner>(g);
		}
		// A Player object with its own Scripts child, separate from the Scripts object made below.
		Go("Scripts", Go("Player")).AddComponent<SpawnerData>().prefab = new[] { zombie };

		// Team stands at x 6, turned 270 degrees; its main camera sits 11 above it, pitched 57.2
		// degrees.
		team = Go("Team"); team.transform.position = new Vector3(6, 0, 0); team.transform.eulerAngles = new Vector3(0, 270, 0);
		var pc = Go("Main Camera", team, "MainCamera"); pc.transform.localPosition = new Vector3(0, 11, 0);
		pc.transform.localEulerAngles = new Vector3(57.2f, 0, 0); cam = pc.AddComponent<Camera>();
		// The UI camera sits far away at y 1000 and holds the UI root.
		var cu = Go("UICamera"); cu.transform.position = new Vector3(0, 1000, 0);
		var root = Go("UI", cu);
		var scripts = Go("Scripts");
		team.AddComponent<AudioSource>(); team.AddComponent<FadeInOut>();
		ms = team.AddComponent<MonsterScript>();
		tm = team.AddComponent<TeamManager>(); Sounds(tm);
		tm.cam = cam; tm.camUI = cu.AddComponent<Camera>(); tm.pCamera = pc.transform; tm.setupSoldier = setups; tm.scripts = scripts; tm.UI = root;
		tm.airstrikeBomb = Gren("Bomb", 5);
		var confirm = tm.confirmWindow = Text("Confirm", root).gameObject;
		Btn("Yes", confirm, "ButtonYes", 0, false); Btn("No", confirm, "ButtonNo", 0, false);
		tm.spawnMenu = Btn("Recruit", root, "OpenCloseSpawnMenuButtons", 0, false);
		tm.spawnMenuButtons = ui["SpawnButtons"] = Go("SpawnButtons", root);
		tm.sbutton = new GameObject[kinds.Length];
		// Button s(i + 1) sends SpawnMember with param i + 1 for kinds[i].
		for (int i = 0; i < kinds.Length; i++) tm.sbutton[i] = Btn("s" + (i + 1), tm.spawnMenuButtons, "SpawnMember", i + 1);
		var menu = tm.soldierMenu = ui["SoldierMenu"] = Go("SoldierMenu", root);
		// SoldierMenu's buttons by index, then the others: name, message, param, TeamManager's field
		string[] b = { "Sell SellMember 0 sellButton", "Grenade GrenadeOn 1 -", "Heal HealMember 0 healButton", "Upgrade UpgradeMember 0 -",
			"Center CenterCameraOnSoldier 0 -", "Molotov GrenadeOn 2 -", "Dynamite GrenadeOn 3 -", "Ammo BuyAmmo 0 ammoBoxButton",
			"SlotU1 SlotU1 0 upgradeSpotButton", "SlotU2 SlotU2 0 upgradeSpot2Button", "SlotU3 SlotU3 0 upgradeSpot3Button",
			"SlotP SlotP 0 upgradeSpotProtectButton", "MoveSpot MoveSpot 0 moveSpotButton", "Airstrike StartAirstrike 0 airstrikeButton",
			"Drone BuyDrone 0 droneButton" };
		var smc = menu.AddComponent<SoldierMenu>(); smc.button = new GameObject[7]; smc.text = new TextMesh[7];
		// The first seven buttons go to SoldierMenu in order; the rest go on the root.
		for (int i = 0; i < b.Length; i++)
		{
			string[] a = b[i].Split(' ');
			var g = Btn(a[0], i < 7 ? menu : root, a[1], int.Parse(a[2]));
			// ui["Text"] is the Text child this Btn just made, because each Btn overwrites that
			// entry.
			if (i < 7) { smc.button[i] = g; smc.text[i] = ui["Text"].GetComponent<TextMesh>(); }
			// A name other than "-" must be a public TeamManager field; otherwise GetField returns
			// null and SetValue throws.
			if (a[3] != "-") typeof(TeamManager).GetField(a[3]).SetValue(tm, g);
		}
		// Index 2 is the Heal button, so this is its text.
		tm.healButtonText = smc.text[2].gameObject;
		// the rest: a text or an object named for its field
		foreach (var f in typeof(TeamManager).GetFields())
			if (f.GetValue(tm) == null && f.FieldType == typeof(TextMesh)) f.SetValue(tm, Text(f.Name, root));
			else if (f.GetValue(tm) == null && f.FieldType == typeof(GameObject)) f.SetValue(tm, ui[f.Name] = Go(f.Name, root));
		// UI_InfoText, settingsWindow and sideMenu are among the fields the reflection loop just
		// filled.
		tm.UI_InfoText.gameObject.AddComponent<Pulse>(); tm.settingsWindow.SetActive(false);
		Btn("Faster", tm.sideMenu, "ChangeTimeScale", 1, false); Btn("Slower", tm.sideMenu, "ChangeTimeScale", -1, false);
		Btn("Exit", root, "ExitGame", 0, false); Btn("Info", root, "SwitchInfo", 0, false);

		scripts.AddComponent<AudioSource>(); scripts.AddComponent<FadeInOut>(); scripts.AddComponent<MUI_Input>();
		Sounds(scripts.AddComponent<MUI_Sound>());
		wm = tm.waveManager = scripts.AddComponent<WaveManager>(); Sounds(wm);
		// The wave manager shares the Confirm window with TeamManager, and its three stars are
		// children of that window.
		wm.confirmWindow = confirm; wm.star1 = Go("Star1", confirm); wm.star2 = Go("Star2", confirm); wm.star3 = Go("Star3", confirm);
		wm.text = Text("WaveText", root); wm.hintText = Text("HintText", root);
		var sfx = Go("zombieSFX"); sfx.AddComponent<AudioSource>(); Sounds(sfx.AddComponent<zombieSFX>());

		var rb = Go("RewardBox"); var rsel = Go("select", rb); var rbox = Go("box", rb); rb.AddComponent<AudioSource>();
		reward = rb.AddComponent<RewardManager>(); reward.select = rsel.transform; reward.boxT = rbox.transform; Sounds(reward);
		// Each vehicle is a tagged object with a 2-unit box collider and an AudioSource, placed
		// around the team.
		bulldozer = Vehicle<Bulldozer>("Bulldozer", "Bulldozer", new Vector3(4, 0, 10));
		bulldozer.transform.eulerAngles = new Vector3(0, 270, 0);
		apc = Vehicle<APC>("APC", "Apc", new Vector3(0, 0, -10));
		banner = Vehicle<ActiveBanner>("Banner", "Banner", new Vector3(-5, 0, 8));
	}

	static T Vehicle<T>(string name, string tag, Vector3 pos) where T : Component
	{
		var g = Go(name, null, tag); g.transform.position = pos;
		g.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2); g.AddComponent<AudioSource>();
		return g.AddComponent<T>();
	}
}
