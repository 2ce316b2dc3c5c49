/*
 * Runs the player's side of a zombie-wave mission. It holds the cash, the roster of spawned
 * soldiers and sentry guns, and the selected member and spot, and it drives the HUD text, camera,
 * time speed and sound. Start reads unlocked upgrades from PlayerPrefs to set prices and limits,
 * then restores a saved mission through Load. Update turns taps and drags into CastRay, which
 * routes hits to spot, vehicle, banner or targeting handlers. Purchases go through
 * StartConfirmWindow, which checks Cash(), builds the dialog text and pauses time; ButtonYes then
 * runs ProcessConfirmAction, which spends the cash and spawns or upgrades. The member and
 * aliveMember arrays are shared by nearly every method, so Start must allocate them before Load or
 * any spawn runs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TeamManager: MonoBehaviour{
/// <summary>
/// While set, Update returns at once and StartTutorial waits before its first step; Lock and Unlock
/// are the only methods here that change it.
/// </summary>
private bool locked;
public bool availableAll;
public AudioClip[] sfxAvailable;
public AudioClip[] sfxUpgrade;
public AudioClip sfxReadySG;
public AudioClip[] sfxReady;
public AudioClip[] sfxYes;
public AudioClip sfxMedic;
public AudioClip sfxNoCash;
public AudioClip[] sfxGrenade;
public AudioClip[] sfxManDown;
public AudioClip sfxAirstike;
public Camera cam;
public Camera camUI;
public WaveManager waveManager;
private GameObject soldierPrefab;
private Soldier soldierScript;
private SentryGun sentryGunScript;
public SetupSoldier[] setupSoldier;
public Transform pCamera;
public GameObject[] sbutton;
public GameObject grenadeRangeMax;
public GameObject spotSelect;
public TextMesh UI_TeamSizeText;
public TextMesh UI_Text;
public TextMesh UI_TimeText;
public TextMesh UI_InfoText;
public GameObject UI_InfoText_darken;
public GameObject UI_InfoText_darken2;
public TextMesh soldierText;
public TextMesh soldierTextData;
public GameObject UI;
public GameObject spawnMenu;
public GameObject spawnMenuButtons;
public GameObject soldierMenu;
public GameObject sideMenu;
public GameObject sellButton;
public GameObject healButton;
public GameObject healButtonText;
public GameObject scripts;
/// <summary>
/// Spendable balance shown in the HUD. Start overwrites this default from upgrades and the mission.
/// Purchases check Cash() rather than this field, so it can fall below zero by up to debet.
/// </summary>
public int cash=2000;
private string moveSpotResultText=string.Empty;
public GameObject settingsWindow;
public GameObject confirmWindow;
public string confirmAction=string.Empty;
private Bulldozer bulldozer;
private APC apc;
/// <summary>
/// Credit allowance that Cash() adds on top of cash: with debet 500 and cash 200, a 600 purchase
/// passes the check and leaves cash at -400.
/// </summary>
private int debet;
private float gRangeMin=2.5f;
private float gRangeMax=20f;
/// <summary>
/// Roster slots, sized to maxMembers in Start. A slot keeps its GameObject after the member dies
/// until that object is destroyed, because FindEmptyIndex only reuses slots that compare equal to
/// null.
/// </summary>
private GameObject[] member;
/// <summary>
/// Runs parallel to member and is true only while the slot's occupant is in play; roster loops test
/// this flag before touching member[i].
/// </summary>
private bool[] aliveMember;
private GameObject[] survivor;
private GameObject activeMember;
private float direction=270f;
/// <summary>
/// Target camera height, kept within 8..20 by Zoom; Update eases the camera toward it and derives
/// the camera pitch from it.
/// </summary>
private float zoom=11f;
/// <summary>
/// Tap tracking: mouseDown is set on the first frame a press is seen and mouseDrag once the press
/// moves, so a release casts a ray only when no drag happened.
/// </summary>
private bool mouseDown;
private bool mouseDrag;
private Vector3 screenCenter=new Vector3(200, 200, 0);
/// <summary>
/// Targeting mode used by the next world tap: 0 none, 1 to 3 an item thrown by the active soldier,
/// 10 an airstrike, 100 moving a spot.
/// </summary>
private int grenade;
/// <summary>
/// Set by the first spawn; until then GetNearestMemeber returns null without scanning the roster.
/// </summary>
private bool spawned;
private float dragSpeed=0.03f;
private int memberCount;
/// <summary>
/// Spot currently highlighted by spotSelect; spawns attach to it, and the spot-upgrade, ammo-box
/// and move-spot actions act on it.
/// </summary>
private GameObject activeSpot;
private string wave=string.Empty;
private int maxTeamSize=3;
/// <summary>
/// Upgrade multiplier applied to per-kill cash in GetCashZombie and AddCashZombieBoss.
/// </summary>
private float zombieCashMul=1f;
private int dronePrice=4000;
private int airstrikePrice=500;
private int spotUpgradePrice=500;
private int spotUpgrade2Price=1500;
private int spotUpgrade3Price=3000;
private int spotUpgradeProtectPrice=1000;
private int moveSpotPrice=1000;
private int ammoBoxPrice=200;
private int spotUpgradeLevel=1;
private bool spotUpgradeProtect;
private RewardManager ammoBox;
public GameObject ammoBoxButton;
public GameObject upgradeSpotButton;
public GameObject upgradeSpot2Button;
public GameObject upgradeSpot3Button;
public GameObject upgradeSpotProtectButton;
public GameObject moveSpotButton;
public GameObject airstrikeButton;
public GameObject droneButton;
public bool moveSpotAvailable;
public int maxMembers=128;
public bool dontPlayReady=true;
private int maxDroneNum=1;
private int droneNum;
/// <summary>
/// Zero outside the tutorial. Otherwise it is the step whose translated text Print shows, and any
/// value above 0 restricts the recruit buttons and blocks some confirm actions.
/// </summary>
private int tutorialStep;
/// <summary>
/// Game time after which Update hides the time-speed label; it is an int, so the deadline is
/// truncated to whole seconds.
/// </summary>
private int hideTimeTextTime=3;
/// <summary>
/// Fractional zombie cash carried between kills by AddCashZombie so that fractions are not lost.
/// </summary>
private float rest;
/// <summary>
/// Filled by StartConfirmWindow for tSellSoldier and paid out later by SellSoldier, so the refund
/// shown in the dialog is the one paid.
/// </summary>
private int sellPrice;
public bool bShowInfo=true;
/// <summary>
/// Speed chosen by the player; StopTime changes Time.timeScale but not this field, so RestoreTime
/// can return to it.
/// </summary>
private float timeScale=1f;
/// <summary>
/// Index into the speed table in UpdateTimeScale; 2 means normal speed, and the highest index
/// allowed is maxTimeScaleI.
/// </summary>
private int timeScaleI=2;
private int maxTimeScaleI=4;
public GameObject airstrikeBomb;
/// <summary>
/// Turned on two scaled seconds after Start finishes its setup; until then Escape is ignored.
/// </summary>
private bool checkBackButton;
/// <summary>
/// Reachable navmesh point found by IsPointAvailable; CommandGrenade moves the spot there, so the
/// check must run before the move.
/// </summary>
private Vector3 moveSpotPoint;

public void Lock(){
	locked = true;
}
public void Unlock(){
	locked = false;
}
/// <summary>
/// Places setup type 18 on the first Spot-tagged object free of charge, because it passes fromLoad
/// true, and then centres the camera on it, since the spawn makes it the active member.
/// </summary>
public void Spawn_TV_Man(){
	// Needs at least one Spot in the scene; spot[0] throws otherwise.
	GameObject[] spot = GameObject.FindGameObjectsWithTag("Spot");
	Vector3 pos = spot[0].transform.position;
	activeSpot = spot[0];
	SpawnSoldier(18, pos, true, 0);
	CenterCameraOnSoldier();	
}
/// <summary>
/// Rebuilds a saved mission from PlayerPrefs keys formed as "M", index, a field tag and a position.
/// Vehicles and spots are matched to saved entries by their place in the tag search result, so
/// FindGameObjectsWithTag must give the same order here as it did in Save.
/// </summary>
public void Load(int index){
	// Without the SaveMission marker for this index nothing is restored, and the cash set by Start
	// stays.
	if(!PlayerPrefs.HasKey("SaveMission"+index))return;
	cash=PlayerPrefs.GetInt("MCash"+index);
	GameObject[] apc=GameObject.FindGameObjectsWithTag("Apc");		
	for(int i=0;i<apc.Length;i++)
		if(PlayerPrefs.HasKey("M"+index+"APC"+i))
			if(PlayerPrefs.GetInt("M"+index+"APC"+i)>0)
				((APC)apc[i].GetComponent(typeof(APC))).ActivateAPC();
	GameObject[] bull=GameObject.FindGameObjectsWithTag("Bulldozer");		
	for(int i=0;i<bull.Length;i++)
		if(PlayerPrefs.HasKey("M"+index+"Bulldozer"+i))
			if(PlayerPrefs.GetInt("M"+index+"Bulldozer"+i)>0)
				((Bulldozer)bull[i].GetComponent(typeof(Bulldozer))).ActivateBulldozer();
	GameObject[] spot=GameObject.FindGameObjectsWithTag("Spot");		
	Spot sc;
	for(int i=0;i<spot.Length;i++){
		sc=(Spot)spot[i].GetComponent(typeof(Spot));
		if(PlayerPrefs.HasKey("M"+index+"Spot"+i))
			if(PlayerPrefs.GetInt("M"+index+"Spot"+i)>0)
				sc.SetUpgrade(PlayerPrefs.GetInt("M"+index+"Spot"+i));
		if(PlayerPrefs.HasKey("M"+index+"SpotP"+i))
			if(PlayerPrefs.GetInt("M"+index+"SpotP"+i)>0)
				sc.Protect();
		if(PlayerPrefs.HasKey("M"+index+"SpotM"+i))
			if(PlayerPrefs.GetInt("M"+index+"SpotM"+i)>0)
				sc.Move(new Vector3(PlayerPrefs.GetFloat("M"+index+"SpotPosX"+i), PlayerPrefs.GetFloat("M"+index+"SpotPosY"+i), PlayerPrefs.GetFloat("M"+index+"SpotPosZ"+i)));
	}
	// Drones are respawned with fromSavegame true, so no cash is charged; droneNum rises with each
	// one.
	if(PlayerPrefs.HasKey("M"+index+"DroneNum")){
		int num= PlayerPrefs.GetInt("M"+index+"DroneNum");
		for(int i=0;i<num;i++)SpawnDrone(true);
	}
	// Members are read back from entry MCount-1 down to 0.
	int count=PlayerPrefs.GetInt("MCount"+index);
	while(count>0){
		count--;
		Vector3 pos=new Vector3(
			PlayerPrefs.GetFloat("M"+index+"SX"+count),
			PlayerPrefs.GetFloat("M"+index+"SY"+count),
			PlayerPrefs.GetFloat("M"+index+"SZ"+count)
			);
		// Finds the saved position's nearest spot and makes it activeSpot so the spawn below
		// attaches to it. The distance is truncated to int, and a member farther than 10000 from
		// every spot leaves activeSpot unchanged.
		int line=10000;
		for(int i=0;i<spot.Length;i++){
			float nl=(pos-spot[i].transform.position).magnitude;
			if(nl<line){
				line=(int)nl;
				activeSpot=spot[i];
			}
		}
		int type=PlayerPrefs.GetInt("M"+index+"ST"+count);
		// A negative type marks a sentry gun stored by gun code: -1 maps to setup index 7, -2 to 8
		// and -3 to 11. The angle defaults to 0 when none was saved.
		if(type<0){
			float an= 0;						
			if(PlayerPrefs.HasKey("M"+index+"SA"+count))an= PlayerPrefs.GetFloat("M"+index+"SA"+count);
			int gt=7;
			if(type==-1)gt=7;
			if(type==-2)gt=8;
			if(type==-3)gt=11;
			SpawnSentryGun(gt, pos, true, an);
		}
		else{
			int level=PlayerPrefs.GetInt("M"+index+"SL0"+count);
			// Non-negative types index setupSoldier directly, and the setup entry decides whether
			// a sentry gun or a soldier is rebuilt.
			if(setupSoldier[type].sentryGun){
				float an= 0;						
				if(PlayerPrefs.HasKey("M"+index+"SA"+count))an= PlayerPrefs.GetFloat("M"+index+"SA"+count);
				SpawnSentryGun(type, pos, true, an);
				// Upgrading activeMember reaches the new gun because SpawnSentryGun has just
				// selected it through ActivateMember.
				if(PlayerPrefs.HasKey("M"+index+"SU"+count))
					if(PlayerPrefs.GetInt("M"+index+"SU"+count)>0)
						((SentryGun)activeMember.GetComponent(typeof(SentryGun))).Upgrade();
			}
			else{
				SpawnSoldier(type, pos, true, level);
				Soldier soldier=(Soldier)activeMember.GetComponent(typeof(Soldier));
				// Restores the counts of the three grenade kinds; the second and third are read
				// only when their keys exist.
				soldier.grenades[0]=PlayerPrefs.GetInt("M"+index+"SG"+count);
				if(PlayerPrefs.HasKey("M"+index+"SM"+count))soldier.grenades[1]=PlayerPrefs.GetInt("M"+index+"SM"+count);				
				if(PlayerPrefs.HasKey("M"+index+"SD"+count))soldier.grenades[2]=PlayerPrefs.GetInt("M"+index+"SD"+count);				
			}				
		}			
	}		
	// Clears the selection that each spawn left behind so the mission starts with nothing
	// selected.
	activeSpot=null;
	HideUpgradeSpotButtons();
	ActivateMember(null);
}
/// <summary>
/// Writes the mission state under index: vehicle and spot flags by tag-search position, drone
/// count, cash, member count and one entry per alive member.
/// </summary>
public void Save(int index){
	GameObject[] apc=GameObject.FindGameObjectsWithTag("Apc");	
	for(int i=0;i<apc.Length;i++)
		if(((APC)(apc[i].GetComponent(typeof(APC)))).isActivated)PlayerPrefs.SetInt("M"+index+"APC"+i, 1);
		else PlayerPrefs.SetInt("M"+index+"APC"+i, 0);
	GameObject[] bull=GameObject.FindGameObjectsWithTag("Bulldozer");	
	for(int i=0; i<bull.Length;i++)
		if(((Bulldozer)(bull[i].GetComponent(typeof(Bulldozer)))).isActivated)PlayerPrefs.SetInt("M"+index+"Bulldozer"+i, 1);
		else PlayerPrefs.SetInt("M"+index+"Bulldozer"+i, 0);		
	GameObject[] spot=GameObject.FindGameObjectsWithTag("Spot");	
	Spot sc;
	for(int i=0; i<spot.Length;i++){
		sc=(Spot)spot[i].GetComponent(typeof(Spot));
		// Spot fields are stored as ints; Load treats any value above 0 as set, and for upgrade it
		// passes the level itself.
		PlayerPrefs.SetInt("M"+index+"Spot"+i, sc.upgrade);
		PlayerPrefs.SetInt("M"+index+"SpotP"+i, sc.protect);
		PlayerPrefs.SetInt("M"+index+"SpotM"+i, sc.moved);
		// Coordinates are written only for moved spots, matching Load, which reads them only when
		// the moved flag is above 0.
		if(sc.moved>0){
			PlayerPrefs.SetFloat("M"+index+"SpotPosX"+i, sc.transform.position.x);
			PlayerPrefs.SetFloat("M"+index+"SpotPosY"+i, sc.transform.position.y);
			PlayerPrefs.SetFloat("M"+index+"SpotPosZ"+i, sc.transform.position.z);
		}		
	}
	PlayerPrefs.SetInt("M"+index+"DroneNum", droneNum);
	PlayerPrefs.SetInt("MCash"+index, cash);		
	// The loop below writes one entry per alive slot, numbered from 0 by save, and Load reads them
	// back using MCount as the count.
	PlayerPrefs.SetInt("MCount"+index, memberCount);
	int save=0;
	GameObject go;
	Soldier  soldier;
	SentryGun sentryGun;
	for(int i=0; i<member.Length; i++){
		if(!aliveMember[i])continue;
		go=member[i];
		soldier=(Soldier)go.GetComponent(typeof(Soldier));
		if(soldier){
			// The member's spot position is stored, not its own, so on load it appears on that
			// spot and Load's nearest-spot search reattaches it.
			PlayerPrefs.SetFloat("M"+index+"SX"+save, soldier.spot.transform.position.x);
			PlayerPrefs.SetFloat("M"+index+"SY"+save, soldier.spot.transform.position.y);
			PlayerPrefs.SetFloat("M"+index+"SZ"+save, soldier.spot.transform.position.z);
			PlayerPrefs.SetInt("M"+index+"ST"+save, soldier.GetSoldierType());
			PlayerPrefs.SetInt("M"+index+"SG"+save, soldier.grenades[0]);
			PlayerPrefs.SetInt("M"+index+"SM"+save, soldier.grenades[1]);
			PlayerPrefs.SetInt("M"+index+"SD"+save, soldier.grenades[2]);
			PlayerPrefs.SetInt("M"+index+"SL0"+save, soldier.level);
			PlayerPrefs.SetInt("M"+index+"SL1"+save, soldier.level);
			PlayerPrefs.SetInt("M"+index+"SL2"+save, soldier.level);			
		}
		else{
			sentryGun=(SentryGun)go.GetComponent(typeof(SentryGun));
			if(sentryGun){
				PlayerPrefs.SetFloat("M"+index+"SX"+save, sentryGun.spot.transform.position.x);
				PlayerPrefs.SetFloat("M"+index+"SY"+save, sentryGun.spot.transform.position.y);
				PlayerPrefs.SetFloat("M"+index+"SZ"+save, sentryGun.spot.transform.position.z);
				// Only sentry guns store an angle and an upgrade flag, which Load reads back
				// through the SA and SU keys.
				PlayerPrefs.SetFloat("M"+index+"SA"+save, sentryGun.GetAngle());
				PlayerPrefs.SetInt("M"+index+"ST"+save, sentryGun.GetGunType());
				PlayerPrefs.SetInt("M"+index+"SU"+save, sentryGun.GetUpgrade());				
			}
		}
		save++;
	}	
}
public void PlayAvailable(){
	// Picks a random clip from the array; an empty array would make the index invalid.
	AudioClip a=sfxAvailable[Random.Range(0, sfxAvailable.Length)];
	SFXPlay(a);
}
public void PlayUpgrade(){
	// Returns early on the same sound setting that SFXPlay checks.
	if(MUI_data.Get(2)==false)return;
	AudioClip a=sfxUpgrade[Random.Range(0, sfxUpgrade.Length)];
	SFXPlay(a);
}
public void PlayReady(){
	// dontPlayReady is true during Start and Load, so restored members do not announce themselves.
	if(dontPlayReady)return;
	AudioClip a =sfxReady[Random.Range(0, sfxReady.Length)];
	SFXPlay(a);
}
public void PlayReadySG(){
	if(dontPlayReady)return;
	AudioClip a =sfxReadySG;
	SFXPlay(a);
}
public void PlayMedic(){
	AudioClip a =sfxMedic;
	SFXPlay(a);
}
public void PlayManDown(){
	AudioClip a =sfxManDown[Random.Range(0, sfxManDown.Length)];
	SFXPlay(a);
}
public void PlayGrenade(){
	AudioClip a =sfxGrenade[Random.Range(0, sfxGrenade.Length)];
	SFXPlay(a);
}
public void PlayYes(){
	AudioClip a =sfxYes[Random.Range(0, sfxYes.Length)];
	SFXPlay(a);
}
/// <summary>
/// Plays one clip at a time on this object's AudioSource, replacing any clip already playing.
/// MUI_data setting 2 both switches sound on and supplies the volume.
/// </summary>
public void SFXPlay(AudioClip a){
	if(MUI_data.Get(2)==false)return;
	audio.clip=a;
	audio.volume=MUI_data.GetFloat(2);
	audio.pitch=1;		
	audio.Play();
}
public void Awake(){
	// Loads the soldier prefab in Awake so it is ready before Start's Load spawns anyone.
	soldierPrefab = Resources.Load("Soldier") as GameObject;
}
/// <summary>
/// Coroutine that configures the mission. It sets prices and limits from upgrade keys, allocates
/// the roster, restores the save, then after one frame fills button prices and starts the tutorial
/// and heal polling.
/// </summary>
public IEnumerator Start(){
	dontPlayReady=true;
	HideUpgradeSpotButtons();
	GameObject box = GameObject.Find("RewardBox");
	ammoBox=(RewardManager)box.GetComponent(typeof(RewardManager));
	ammoBoxButton.SetActive(false);
	moveSpotButton.SetActive(false);
	confirmWindow.SetActive(false);
	droneButton.SetActive(false);
	
	PrintTimeSpeed();
	// Move spot, faster time speeds and drones are only unlocked on difficulty above 0 or once the
	// gold_in_normal key exists.
	if(MissionManager.difficulty>0	|| PlayerPrefs.HasKey("gold_in_normal")){
		moveSpotAvailable=PlayerPrefs.HasKey("Upgrade200");
		if(PlayerPrefs.HasKey("Upgrade201"))maxTimeScaleI=5;
		if(PlayerPrefs.HasKey("Upgrade202"))maxTimeScaleI=6;
		
		// Price tiers are tested from the cheapest upward, so the best owned upgrade wins.
		if(PlayerPrefs.HasKey("Upgrade217"))dronePrice=2800;
		else if(PlayerPrefs.HasKey("Upgrade216"))dronePrice=3200;
		else if(PlayerPrefs.HasKey("Upgrade215"))dronePrice=3600;
		else dronePrice=4000;
		
		if(PlayerPrefs.HasKey("Upgrade203")){
			droneButton.SetActive(true);
			SetColoredText(droneButton, dronePrice);
			// maxDroneNum is raised afterwards when Upgrade204 or Upgrade207 is present.
			maxDroneNum=1;
		}
		if(PlayerPrefs.HasKey("Upgrade204"))maxDroneNum=2;
		if(PlayerPrefs.HasKey("Upgrade207"))maxDroneNum=3;
	}
	if(PlayerPrefs.HasKey("Upgrade162"))spotUpgrade2Price=1000;
	if(PlayerPrefs.HasKey("Upgrade163"))spotUpgrade3Price=2000;
	
	// Credit tiers for debet, tested from the largest downward.
	if(PlayerPrefs.HasKey("Upgrade93"))debet=2000;
	else if(PlayerPrefs.HasKey("Upgrade92"))debet=1000;
	else if(PlayerPrefs.HasKey("Upgrade91"))debet=500;
	else debet=0;
	
	if(PlayerPrefs.HasKey("Upgrade24"))zombieCashMul=1.5f;
	else if(PlayerPrefs.HasKey("Upgrade23"))zombieCashMul=1.35f;
	else if(PlayerPrefs.HasKey("Upgrade22"))zombieCashMul=1.2f;
	else if(PlayerPrefs.HasKey("Upgrade21"))zombieCashMul=1.1f;
	
	if(PlayerPrefs.HasKey("Upgrade209"))moveSpotPrice=300;
	else if(PlayerPrefs.HasKey("Upgrade208"))moveSpotPrice=600;
	else moveSpotPrice=1000;
	
	// Starting cash is a base value from the best owned tier, passed through
	// MissionManager.StartCash, plus a bonus: with Upgrade2 and Upgrade218 it is StartCash(400) +
	// 500.
	if(PlayerPrefs.HasKey("Upgrade4"))cash=1000;
	else if(PlayerPrefs.HasKey("Upgrade3"))cash=600;
	else if(PlayerPrefs.HasKey("Upgrade2"))cash=400;
	else if(PlayerPrefs.HasKey("Upgrade1"))cash=300;
	else cash=200;
	cash=MissionManager.StartCash(cash);
	if(PlayerPrefs.HasKey("Upgrade221"))cash=cash+2000;
	else if(PlayerPrefs.HasKey("Upgrade220"))cash=cash+1500;
	else if(PlayerPrefs.HasKey("Upgrade219"))cash=cash+1000;
	else if(PlayerPrefs.HasKey("Upgrade218"))cash=cash+500;
	
	screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	grenadeRangeMax.SetActive(false);
	UI_Text.text=string.Empty;
	UI.SetActive(false);
	// Scales drag movement to screen width: on a 1920-pixel-wide screen it is 24/1920 = 0.0125 per
	// unit of drag.
	dragSpeed=24f/Screen.width;
	spawnMenu.SetActive(false);
	spawnMenuButtons.SetActive(false);
	soldierMenu.SetActive(false);	
	// The roster must exist before Load, Spawn_TV_Man or any query that loops over member.
	member=new GameObject[maxMembers];
	aliveMember=new bool[maxMembers];
	for(int i=0;i<maxMembers;i++){member[i]=null; aliveMember[i]=false;}
	// Difficulty 2 fixes the team size at 3 whatever upgrades are owned; otherwise it uses the
	// best owned tier, or the default of 3.
	if(MissionManager.difficulty==2)maxTeamSize=3;
	else if(PlayerPrefs.HasKey("Upgrade9"))maxTeamSize=32;
	else if(PlayerPrefs.HasKey("Upgrade8"))maxTeamSize=8;
	else if(PlayerPrefs.HasKey("Upgrade7"))maxTeamSize=6;
	else if(PlayerPrefs.HasKey("Upgrade6"))maxTeamSize=5;
	else if(PlayerPrefs.HasKey("Upgrade5"))maxTeamSize=4;	
	UI.SetActive(true);
	ClampCamera();	
	// Loads while dontPlayReady is still true, so restored members stay silent.
	Load(MissionManager.mIndexD);
	// On difficulty 3, a missing occupant in slot 0 after loading is replaced by Spawn_TV_Man.
	if(MissionManager.difficulty==3 && !aliveMember[0])Spawn_TV_Man();
	Print();	
	SwitchInfo();
	// Waits one frame; the price labels, airstrike price and recruit buttons below are set only
	// after it.
	yield return null;
	// sbutton[i] is paired with setupSoldier[i] for its price label.
	for(int i=0; i<sbutton.Length; i++)SetColoredText(sbutton[i], setupSoldier[i].price);
	SetColoredText(ammoBoxButton, ammoBoxPrice);
	SetColoredText(upgradeSpotButton, spotUpgradePrice);
	SetColoredText(upgradeSpot2Button, spotUpgrade2Price);
	SetColoredText(upgradeSpot3Button, spotUpgrade3Price);
	SetColoredText(upgradeSpotProtectButton, spotUpgradeProtectPrice);
	SetColoredText(moveSpotButton, moveSpotPrice);
	if(PlayerPrefs.HasKey("Upgrade30"))spotUpgradeProtect=true;
	if(PlayerPrefs.HasKey("Upgrade147"))spotUpgradeLevel=3;
	else if(PlayerPrefs.HasKey("Upgrade146"))spotUpgradeLevel=2;
	else spotUpgradeLevel=1;
	airstrikeButton.SetActive(true);	
	// Without any airstrike tier the button stays hidden and the default price remains.
	if(PlayerPrefs.HasKey("Upgrade104"))airstrikePrice=200;
	else if(PlayerPrefs.HasKey("Upgrade103"))airstrikePrice=300;
	else if(PlayerPrefs.HasKey("Upgrade102"))airstrikePrice=400;
	else if(PlayerPrefs.HasKey("Upgrade101"))airstrikePrice=500;
	else airstrikeButton.SetActive(false);
	SetColoredText(airstrikeButton, airstrikePrice);
	ActivateRectruitButtons();	
	// The tutorial runs only on mission index 0 and only when Load restored no members.
	if(MissionManager.mIndexD==0 && Count()<1)StartCoroutine(StartTutorial());
	StartCoroutine(CheckHealButton());
	dontPlayReady=false;	
	// WaitForSeconds uses scaled time, so the Escape handling starts later at slow speeds and
	// sooner at fast ones.
	yield return new WaitForSeconds(2);
	checkBackButton=true;
}
/// <summary>
/// Polls the selected soldier every 0.3 scaled seconds and shows the heal button with its price
/// while it needs healing. Without a SetupText on the label, the button is hidden for good and the
/// loop never starts.
/// </summary>
public IEnumerator CheckHealButton(){
	SetupText script = (SetupText)healButtonText.GetComponent(typeof(SetupText));
	if(!script){healButton.SetActive(false); yield break;}
	script.SetTeam(this);
	while(true){
		if(soldierScript)
			if(soldierScript.NeedHeal()){
				healButton.SetActive(true);
				script.SetPrice(soldierScript.GetHealPrice());
			}
			else healButton.SetActive(false);
		else healButton.SetActive(false);
		yield return new WaitForSeconds(0.3f);
	}
}
/// <summary>
/// Spawns a drone and passes InitDrone a value that grows by 1.5 per drone already owned: 4, then
/// 5.5, then 7. Cash is charged only for purchases, not for save restores.
/// </summary>
public void SpawnDrone(bool fromSavegame){
	Object prefab = Resources.Load("Drone");
	GameObject go=(GameObject)Instantiate(prefab, new Vector3(0, 4, 0), Quaternion.identity);
	go.SendMessage("InitDrone", 4+droneNum*1.5f );
	droneNum++;
	// The buy button is hidden once the count reaches maxDroneNum.
	if(droneNum>=maxDroneNum)droneButton.SetActive(false);
	if(!fromSavegame)AddCash(-dronePrice);
}
public void ActivateRectruitButtons(){
	// During the tutorial only the first recruit button is left visible.
	if(tutorialStep>0){
		for(int i=1;i<sbutton.Length;i++)
			sbutton[i].SetActive(false);
		return;
	}
	for(int i=0;i<sbutton.Length;i++)
		sbutton[i].SetActive(true);
	// availableAll turns on every button and also sets cash to 5000 and the team size to 32.
	if(availableAll){
		cash=5000;
		maxTeamSize=32;
	}
	else{
		// Each recruit button from 1 to 17 is hidden unless its upgrade key exists; buttons 19 and
		// 20 are checked through UpgradeManager, and buttons 0 and 18 are not hidden here.
		if(!PlayerPrefs.HasKey("Upgrade10"))sbutton[1].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade12"))sbutton[2].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade14"))sbutton[3].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade11"))sbutton[4].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade13"))sbutton[5].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade81"))sbutton[6].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade84"))sbutton[7].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade87"))sbutton[8].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade18"))sbutton[9].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade19"))sbutton[10].SetActive(false);			
		if(!PlayerPrefs.HasKey("Upgrade148"))sbutton[11].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade149"))sbutton[12].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade150"))sbutton[13].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade151"))sbutton[14].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade155"))sbutton[15].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade28"))sbutton[16].SetActive(false);
		if(!PlayerPrefs.HasKey("Upgrade29"))sbutton[17].SetActive(false);
		if(!UpgradeManager.Has(230))sbutton[20].SetActive(false);
		if(!UpgradeManager.Has(231))sbutton[19].SetActive(false);
		// When the mission names a soldier index, only that button is shown.
		int i=MissionManager.GetMissionSoldier();
		if(i>-1)
			for(int j=0;j<sbutton.Length;j++)
				if(j==i)sbutton[j].SetActive(true);
				else sbutton[j].SetActive(false);
	}
}
public bool IsTutorial(){
	return tutorialStep>0;
}
public void ClearInterface(){
	spawnMenuButtons.SetActive(false);
}
/// <summary>
/// Finds the child named "Text" and hands its SetupText the price and this manager; the child must
/// exist, or tr is null and the lookup throws.
/// </summary>
public void SetColoredText(GameObject go, int price){
	Transform tr=go.transform.Find("Text");
	SetupText script = (SetupText)tr.gameObject.GetComponent(typeof(SetupText));
	if(script){
		script.SetPrice(price);
		script.SetTeam(this);
	}
}
public int GetCash(){
	return cash;
}
/// <summary>
/// Returns the first slot whose object is null or destroyed, or -1 when all maxMembers slots are
/// taken.
/// </summary>
public int FindEmptyIndex(){
	int i;
	for(i=0;i<maxMembers;i++)if(member[i]==null)return i;
	return -1;
}
/// <summary>
/// Returns the running counter kept by spawn, RemoveMember and SellSoldier, whereas TeamCount
/// recounts the aliveMember flags.
/// </summary>
public int Count(){
	return memberCount;
}
/// <summary>
/// Spawns a soldier of setup type soldierType on activeSpot. A purchase is checked against Cash()
/// and charged first, while a load skips both steps. The new member is then registered, configured
/// by messages and selected.
/// </summary>
public void SpawnSoldier(int soldierType, Vector3 pos, bool fromLoad, int ilevel){
	if(!fromLoad){
		if(Cash()<setupSoldier[soldierType].price){
			SFXPlay(sfxNoCash);
			return;
		}
		AddCash(-setupSoldier[soldierType].price);
		spawnMenu.SetActive(false);
		spawnMenuButtons.SetActive(false);		
		moveSpotButton.SetActive(false);
	}	
	int i=FindEmptyIndex();
	if(i<0) return;
	member[i] = (GameObject)Instantiate(soldierPrefab, pos, Quaternion.identity);
	((Soldier)member[i].GetComponent(typeof(Soldier))).SetupSoldier(soldierType, ilevel);
	member[i].SendMessage("SetSoldierMenu",soldierMenu);
	member[i].SendMessage("SetSoldierText",soldierText);
	member[i].SendMessage("SetSoldierTextData",soldierTextData);
	member[i].SendMessage("Select", true);
	member[i].SendMessage("SetSpot",activeSpot);
	aliveMember[i] = true;
	memberCount++;	
	spawned = true;
	UpdateInfo();
	// Selecting the new member also sets activeSpot from its spot, which ShowUpgradeSpotButtons
	// then reads.
	ActivateMember(member[i]);
	if(!fromLoad)PlayAvailable();
	member[i].SendMessage("PrintStats");
	Print();
	ShowUpgradeSpotButtons();
}
public int GetSentryGunPrice(int type){
	return setupSoldier[type].price;
}
/// <summary>
/// Same flow as SpawnSoldier, but the prefab comes from setupSoldier[type].sentryGunPrefab and the
/// gun is told its angle, type and price.
/// </summary>
public void SpawnSentryGun(int type, Vector3 pos, bool fromLoad, float angle){  //type - это типы солдат
	if(!fromLoad){	
		int pri=GetSentryGunPrice(type);	
		if(Cash()<pri){
			SFXPlay(sfxNoCash);
			return;
		}
		AddCash(-pri);
		spawnMenu.SetActive(false);
		spawnMenuButtons.SetActive(false);
		ammoBoxButton.SetActive(false);
		moveSpotButton.SetActive(false);
	}
	int i=FindEmptyIndex();
	if(i<0) return;
	member[i] = (GameObject)Instantiate(setupSoldier[type].sentryGunPrefab, pos, Quaternion.identity);
	member[i].SendMessage("SetSoldierText",soldierText);
	member[i].SendMessage("SetSoldierTextData",soldierTextData);
	member[i].SendMessage("SetSoldierMenu",soldierMenu);
	member[i].SendMessage("Select", true);
	member[i].SendMessage("SetSpot",activeSpot);
	member[i].SendMessage("SetAngle",angle);
	member[i].SendMessage("SetGunType",type);
	member[i].SendMessage("SetPrice",GetSentryGunPrice(type));
	aliveMember[i] = true;
	memberCount++;	
	spawned = true;
	UpdateInfo();
	ActivateMember(member[i]);
	if(!fromLoad)PlayAvailable();
	Print();
	ShowUpgradeSpotButtons();
}
/// <summary>
/// Returns the closest alive Soldier, ignoring sentry guns. Distances are squared and compared with
/// an int that starts at 90000, so members farther than 300 units are never chosen.
/// </summary>
public GameObject GetNearestMemeber(Vector3 pos){
	if(!spawned)return null;
	GameObject nearest=null;
	int minDist=90000;
	for (int i=0; i<member.Length; i++){
		if(!aliveMember[i]) continue;
		
		if(!member[i].GetComponent(typeof(Soldier))) continue;
		
		GameObject m = member[i];

		if(!m) continue;
		float line = Vector3.SqrMagnitude(m.transform.position-pos);
		if(line<minDist){
			minDist=(int)line;
			nearest=m;
		}		
		
	}
	return nearest;
}
/// <summary>
/// Routes a tap. The UI camera is tried first with a 5-unit ray, and any UI hit ends processing
/// even if it is not a Trigger. Otherwise the world ray's hit is sent to targeting, spot, vehicle,
/// banner or sentry aiming, in that order.
/// </summary>
public void CastRay(){
	RaycastHit hit= new RaycastHit();	
	Ray rayUI = camUI.ScreenPointToRay(Input.mousePosition);
	if(Physics.Raycast(rayUI, out hit, 5f)){
		if(hit.transform.tag=="Trigger")ProcessButton(hit.transform.gameObject);
		return;
	}
	Ray ray = cam.ScreenPointToRay(Input.mousePosition);		
	if(Physics.Raycast(ray, out hit)){
		// An active targeting mode takes every world hit, whatever object was struck.
		if(grenade>0)CommandGrenade(hit.point);
		else if(hit.transform.tag=="Spot")ProcessSpot(hit.transform.gameObject);
		else if(hit.transform.tag=="soldier")
			{
			// Tapping a soldier is treated as tapping its spot.
			GameObject s=((Soldier)hit.transform.gameObject.GetComponent(typeof(Soldier))).spot;
			ProcessSpot(s);
		}
		else if(hit.transform.tag=="Bulldozer"){
			if(!CanOperateBulldozer())return;
			// The bulldozer is kept in a field because ActivateBulldozer runs later, after the
			// confirm dialog.
			bulldozer=(Bulldozer) hit.transform.gameObject.GetComponent(typeof(Bulldozer));
			if(!bulldozer)return;
			if(bulldozer.isActivated)bulldozer.Go();
			else StartConfirmWindow("tBulldozerQuestion");			
		}
		else if(hit.transform.tag=="Apc"){
		if(!CanOperateAPC())return;
			apc=(APC)hit.transform.gameObject.GetComponent(typeof(APC));
			if(!apc)return;
			// An APC that is already active does nothing on tap; only an inactive one offers the
			// purchase dialog.
			if(!apc.isActivated)StartConfirmWindow("tAPCQuestion");
		}		
		else if(hit.transform.tag=="Banner")StartCoroutine(ProcessBanner(hit.transform.gameObject));
		else if(
			activeMember!=null
			&& activeMember.GetComponent(typeof(SentryGun))!=null
			&& ((SentryGun)activeMember.GetComponent(typeof(SentryGun))).SetTarget(hit.point)
			){
				PlayReadySG();
		}
				
	}	
}
/// <summary>
/// Marks the member dead but leaves its object in the slot, which stays taken until Restart
/// destroys it. The selection is dropped if the member was selected, and non-decoy soldiers play
/// the man-down sound.
/// </summary>
public void RemoveMember(GameObject go){
	int i=GetMemberIndex(go);
	if(i<0)return;		
	memberCount--;
	aliveMember[i]=false;		
	if(go==activeMember)ActivateMember(null);
	if(go.GetComponent(typeof(Soldier)))if(!((Soldier)go.GetComponent(typeof(Soldier))).IsDecoy())PlayManDown();
}
public int TeamCount(){
	int c=0;
	for(int i=0; i<member.Length; i++)
		if(aliveMember[i])c++;		
	return c;
}
/// <summary>
/// On difficulty 3 only slot 0 counts, giving 1 or 0; otherwise it counts alive members that have a
/// Soldier component.
/// </summary>
public int SoldiersCount(){
	if(MissionManager.difficulty==3){
		if(aliveMember[0])return 1;
		else return 0;
	}
	int c=0;
	for(int i=0; i<member.Length; i++)
		if(aliveMember[i] && member[i].GetComponent(typeof(Soldier)))c++;
	
	return c;
}
/// <summary>
/// Selects go, or clears the selection for null. Reselecting the current member only refreshes
/// activeSpot and the marker. Otherwise the previous member is deselected, targeting and menus are
/// reset, and go is selected only if it is an alive roster member.
/// </summary>
public void ActivateMember(GameObject go){	
	spawnMenu.SetActive(false);
	spawnMenuButtons.SetActive(false);
	if(go){
		// Both script fields are set here, before any branch, so they describe go even when go
		// ends up not being selected.
		soldierScript=(Soldier)(go.GetComponent(typeof(Soldier)));
		sentryGunScript=(SentryGun)(go.GetComponent(typeof(SentryGun)));
		if(soldierScript && soldierScript.IsCivil())sellButton.SetActive(false);
		else sellButton.SetActive(true);
	}
	else{
		soldierScript=null;
		sentryGunScript=null;
	}
	
	if(activeMember!=null && activeMember==go){
		if(soldierScript && soldierScript.spot){
			activeSpot=((Soldier)go.GetComponent(typeof(Soldier))).spot;
			spotSelect.transform.position = activeSpot.transform.position;
		}
		else if(sentryGunScript && sentryGunScript.spot){
			activeSpot=sentryGunScript.spot;
			spotSelect.transform.position = activeSpot.transform.position;
		}
	}
	else{		
		if(activeMember)activeMember.SendMessage("Select", false);
		soldierMenu.SetActive(false);		
		GrenadeOff();
		
		activeMember=null;
		activeSpot=null;
		// Parks the selection marker far above the scene instead of hiding it.
		spotSelect.transform.position = new Vector3(0,5000,0);
		UpdateInfo();		
		if(go){
			int i=GetMemberIndex(go);
			if(i>=0 && aliveMember[i]){
				if(soldierScript && !soldierScript.IsDecoy())
					PlayReady();
				else if(sentryGunScript)
					PlayReadySG();
				activeMember=go;
				soldierMenu.SetActive(true);
				activeMember.SendMessage("Select", true);			
				if(soldierScript && soldierScript.spot){
					activeSpot=soldierScript.spot;
					spotSelect.transform.position = activeSpot.transform.position;
				}
				else if(sentryGunScript && sentryGunScript.spot){
					activeSpot=sentryGunScript.spot;
					spotSelect.transform.position = activeSpot.transform.position;
				}
				UpdateInfo();
			}
		}
	}
	
}
public int GetMemberIndex(GameObject go){
	for (int i=0; i<member.Length; i++){
		if(member[i]==go)return i;
	}		
	return -1;
}
/// <summary>
/// Enters targeting mode g, or leaves it if g is already active. Modes below 10 place the
/// throw-range ring, sized to twice gRangeMax, at the active member, so a member must be selected.
/// Modes up to 10 tell every alive member to show its grenade range, and mode 100 does neither.
/// </summary>
public void GrenadeOn(int g){		
	if(g==grenade){
		GrenadeOff();
		return;
	}
	spawnMenuButtons.SetActive(false);
	grenade=g;
	Print();
	if(g<10){	
		grenadeRangeMax.SetActive(true);
		grenadeRangeMax.transform.position = activeMember.transform.position + new Vector3(0, 0.1f, 0);
		grenadeRangeMax.transform.localScale = new Vector3(gRangeMax*2, gRangeMax*2, gRangeMax*2);
	}
	if(g<=10)
	for(int i=0; i<member.Length; i++)
		if(aliveMember[i])
		 member[i].SendMessage("GrenadeRange", true);
}		
/// <summary>
/// Leaves targeting mode, hides the ring and tells every alive member to hide its grenade range.
/// </summary>
public void GrenadeOff(){		
	grenade=0;
	Print();
	grenadeRangeMax.SetActive(false);
	for(int i=0;i<member.Length;i++)
		if(aliveMember[i])
			member[i].SendMessage("GrenadeRange", false);
}		
public void SetWave(string a){
	wave=a;
	Print();
}
/// <summary>
/// Shows the speed label and schedules Update to hide it.
/// </summary>
public void PrintTimeSpeed(){
	UI_TimeText.gameObject.SetActive (true);
	if(timeScaleI==0 || Time.timeScale < 0.1f)UI_TimeText.text=Trl.Get("tPause");
	else
		UI_TimeText.text=Trl.Get("tTimeSpeed")+" x"+Time.timeScale;
	// The label stays about three real seconds at normal or faster speeds, because Time.time is
	// scaled: at x2 the deadline is 6 game seconds away. Below 0.4 it waits 3 game seconds.
	if(Time.timeScale < 0.4f) hideTimeTextTime=(int)(Time.time+3);
	else hideTimeTextTime=(int)(Time.time+3*Time.timeScale);

}
/// <summary>
/// Rebuilds the top bar (cash, wave, cash per kill, zombie HP and speed) and then picks a single
/// hint for the info panel, sizing its backgrounds to the text.
/// </summary>
public void Print(){	
	UI_Text.text ="$"+GlobalUtilities.FormatCash(cash)+"    "+wave +"  ($"+GlobalUtilities.FormatCash((int)GetCashZombie())+" HP: "+MissionManager.GetZombieHP()+")";
	if(timeScaleI==0 || Time.timeScale < 0.1f)UI_Text.text+="     "+Trl.Get("tPause");
	else
		UI_Text.text+="     "+Trl.Get("tTimeSpeed")+" x"+Time.timeScale;

	// While the recruit buttons are open, the info panel is hidden and no hint is chosen.
	if(spawnMenuButtons.activeSelf){
		UI_InfoText.gameObject.SetActive(false);
		return;
	}
	else UI_InfoText.gameObject.SetActive(true);
	
	if(tutorialStep>0)UI_InfoText.gameObject.SendMessage("PulseOn");
	else UI_InfoText.gameObject.SendMessage("PulseOff");	
	int level=0; if(soldierScript)level=soldierScript.GetLevel();
	
	// The hint is chosen by priority: tutorial step, targeting mode, no spot selected, empty team,
	// soldier away from the selected spot, sentry rotate hint, crate ready. If none applies, the
	// panel is hidden.
	if(tutorialStep>0)
		UI_InfoText.text=Trl.Get("tTutorialStep"+tutorialStep);		
	else if(grenade==1)
		UI_InfoText.text=Trl.Get("tThrowGrenade")+"\n"+Trl.Get("tDamage")+": "+Grenade.GetDamage(1, level) +"   "+Trl.Get("tCashx2");
	else if(grenade==2)
		UI_InfoText.text=Trl.Get("tThrowMolotov")+"\n"+Trl.Get("tDamage")+": "+Grenade.GetDamage(3, level) +"/s";
	else if(grenade==3)
		UI_InfoText.text=Trl.Get("tThrowDynamite")+"\n"+Trl.Get("tDamage")+": "+Grenade.GetDamage(2, level) +"   "+Trl.Get("tCashx2");
	else if(grenade==10)
		UI_InfoText.text=Trl.Get("tLaunchAirstrike")+"\n"+Trl.Get("tDamage")+": 15 x "+Grenade.GetDamage(5, 0);
	else if(grenade==100){
		UI_InfoText.text=Trl.Get("tMoveSpot");
		if(moveSpotResultText!=string.Empty)UI_InfoText.text+="\n"+moveSpotResultText;
	}	
	else if(activeSpot==null)UI_InfoText.text=Trl.Get("tSelectSlot");
		else if(TeamCount()<1)UI_InfoText.text=Trl.Get("tTutRecruit");
	else if(activeSpot!=null && soldierScript && !soldierScript.IsDecoy() && soldierScript.spot!=activeSpot)UI_InfoText.text=Trl.Get("tTapToRun");
	else if(sentryGunScript && sentryGunScript.ShowRotateText())UI_InfoText.text=Trl.Get("tHint8");
	else if(RewardManager.alive)UI_InfoText.text=Trl.Get("tCrateReady");
	else{UI_InfoText.gameObject.SetActive(false);
		return;
	}
	
	// Converts the text bounds to a fixed reference scale (0.4 over the text's x scale) so the
	// background widths do not depend on the text's own scale.
	Vector3 ts=UI_InfoText.renderer.bounds.size;
	float scale=0.4f/UI_InfoText.transform.localScale.x;
	ts*=scale;
	
	float fs=ts.x*2.7f;
	UI_InfoText_darken.transform.localScale= new Vector3(fs, UI_InfoText_darken.transform.localScale.y, UI_InfoText_darken.transform.localScale.z);
	
	fs=ts.x*2.7f;
	UI_InfoText_darken2.transform.localScale= new Vector3(fs, UI_InfoText_darken2.transform.localScale.y, UI_InfoText_darken2.transform.localScale.z);
	
	// The second background is shown only when the scaled text height is above 0.035.
	if(ts.y>0.035f)UI_InfoText_darken2.SetActive(true);
	else UI_InfoText_darken2.SetActive(false);
}
/// <summary>
/// Accepts negative amounts for spending and refreshes the HUD at once.
/// </summary>
public void AddCash(int i){
	cash+=i;
	Print();
}
public int Cash(){
	return cash+debet;
}
/// <summary>
/// Cash per kill shrinks as the balance grows: below 2000 it is 15, between 2000 and 8000 it is
/// 2*(9-cash/1000) with integer division (5000 gives 8), up to 20000 it is 3, and above that 2. It
/// is then scaled by both multipliers, and difficulty 3 adds 1.
/// </summary>
public float GetCashZombie(){
	int add;
	if(cash>20000)
		add=2;
	else if(cash>8000)add=3;
	else if(cash<2000)
		add=15;
	else add=2*(9-cash/1000);

	float need=add*zombieCashMul*MissionManager.GetZombieCashMul();
	if(MissionManager.difficulty==3)need+=1f;
	return need;
}	
/// <summary>
/// Adds the whole part of the reward and carries the fraction in rest: 8.8 adds 8 and keeps 0.8,
/// then the next 8.8 becomes 9.6, which adds 9 and keeps 0.6.
/// </summary>
public void AddCashZombie(){
	float n=GetCashZombie();
	if(n<=0)return;
	n+=rest;
	rest=((n*100)%100)/100;
	n-=rest;
	cash=(int)(cash+n);
	Print();
}	
/// <summary>
/// A flat 1000 scaled by both multipliers, with any fraction dropped when added: with a total
/// multiplier of 1.2 the reward is 1200.
/// </summary>
public void AddCashZombieBoss(){
	int need=1000;
	float n=need*zombieCashMul*MissionManager.GetZombieCashMul();
	if(n<=0)return;
	cash=(int)(cash+n);
	Print();
}
public bool CanOperateBulldozer(){		
	if(PlayerPrefs.HasKey("Upgrade111"))return true;
	else return false;	
}
public bool CanOperateAPC(){		
	if(PlayerPrefs.HasKey("Upgrade140"))return true;
	else return false;	
}
/// <summary>
/// Price tiers tested from the cheapest; Upgrade140 alone gives the same 2000 as the fallback.
/// </summary>
public int APCPrice(){
	if(PlayerPrefs.HasKey("Upgrade142")) return 1500;
	else if(PlayerPrefs.HasKey("Upgrade141")) return 1800;
	else if(PlayerPrefs.HasKey("Upgrade140")) return 2000;
	else return 2000;
}
/// <summary>
/// Without any bulldozer tier the price is 100000, though CastRay only offers the purchase when
/// Upgrade111 is owned.
/// </summary>
public int BulldozerPrice(){
	if(PlayerPrefs.HasKey("Upgrade113")) return 1000;
	else if(PlayerPrefs.HasKey("Upgrade112")) return 1500;
	else if(PlayerPrefs.HasKey("Upgrade111")) return 2000;
	else return 100000;
}
/// <summary>
/// Acts on the bulldozer that CastRay stored; the cash check was already made by StartConfirmWindow
/// before the dialog.
/// </summary>
public void ActivateBulldozer(){		
	if(!bulldozer)return;		
	bulldozer.ActivateBulldozer();		
	AddCash(-BulldozerPrice());
}
public void ActivateAPC(){		
	if(!apc)return;		
	apc.ActivateAPC();		
	AddCash(-APCPrice());
}
/// <summary>
/// Adds c, restarts alive soldiers and destroys the objects of dead members so that their slots can
/// be reused.
/// </summary>
public void Restart(int c){		
	AddCash(c);		
	for(int i=0;i<member.Length; i++){
		if(aliveMember[i])
			if(member[i].GetComponent(typeof(Soldier)))
				((Soldier)member[i].GetComponent(typeof(Soldier))).Restart();
		if(!aliveMember[i] && member[i])Destroy(member[i]);
	}
	Print();
}
/// <summary>
/// Refunds the sellPrice computed when the dialog opened, frees the slot and destroys the selected
/// member after clearing the selection.
/// </summary>
public void SellSoldier(){
	if(!activeMember)return;
	HideUpgradeSpotButtons();
	int i=GetMemberIndex(activeMember);
	if(i<0)return;
	AddCash(sellPrice);
	memberCount--;
	aliveMember[i]=false;
	GameObject go=activeMember;
	ActivateMember(null);
	Destroy(go);
}
/// <summary>
/// Returns the first alive member within range in slot order, not the nearest; the range is squared
/// to match SqrMagnitude.
/// </summary>
public GameObject GetSoldierAround(Vector3 pos, float range){
	range*=range;
	for(int i=0;i<member.Length;i++)
		if(aliveMember[i] && Vector3.SqrMagnitude(member[i].transform.position-pos)<range)return member[i];
	return null;
}
/// <summary>
/// Finds the alive soldier or sentry gun assigned to spot, checking Soldier before SentryGun on
/// each slot.
/// </summary>
public GameObject GetSoldierOnSpot(GameObject spot){
	for(int i=0;i<member.Length;i++)
		if(aliveMember[i]){
			if(member[i].GetComponent(typeof(Soldier))!=null && ((Soldier)member[i].GetComponent(typeof(Soldier))).spot==spot)return member[i];
			if(member[i].GetComponent(typeof(SentryGun))!=null && ((SentryGun)member[i].GetComponent(typeof(SentryGun))).spot==spot)return member[i];
		}
	return null;
}
/// <summary>
/// Only turns buttons on, and only for the next tier: upgrade 1 needs spotUpgradeLevel 2 and
/// upgrade 2 needs level 3. Callers hide the set first.
/// </summary>
public void ShowUpgradeSpotButtons(){
	if(!activeSpot){
		HideUpgradeSpotButtons();
		return;
	}
	Spot sc=(Spot)activeSpot.GetComponent(typeof(Spot));
	if(sc.protect==0 && spotUpgradeProtect)upgradeSpotProtectButton.SetActive(true);
	if(sc.upgrade==0)upgradeSpotButton.SetActive(true);
	if(sc.upgrade==1 && spotUpgradeLevel>1)upgradeSpot2Button.SetActive(true);
	if(sc.upgrade==2 && spotUpgradeLevel>2)upgradeSpot3Button.SetActive(true);
}
public void HideUpgradeSpotButtons(){
	upgradeSpotProtectButton.SetActive(false);
	upgradeSpotButton.SetActive(false);
	upgradeSpot2Button.SetActive(false);
	upgradeSpot3Button.SetActive(false);
}
/// <summary>
/// Handles a tap on a spot. Tapping the already selected empty spot while a non-decoy soldier is
/// selected sends that soldier there. Otherwise the spot is selected, and either its occupant
/// becomes active or the ammo, move and recruit options are offered.
/// </summary>
public void ProcessSpot(GameObject spot){
	if(MUI_data.Get(4))MUI_Sound.Play(0);
	confirmWindow.SetActive(false);
	HideUpgradeSpotButtons();
	GameObject go=GetSoldierOnSpot(spot);
	// The first tap on an empty spot only selects it, and a second tap on the same spot moves the
	// selected soldier.
	if(go==null && activeMember!=null && spot==activeSpot && soldierScript && !soldierScript.IsDecoy()){
		moveSpotButton.SetActive(false);
		activeMember.SendMessage("SetSpot",spot);
		CommandMove(spot.transform.position);
		spawnMenu.SetActive(false);
		spawnMenuButtons.SetActive(false);
		activeSpot=spot;
		spotSelect.transform.position = spot.transform.position;
		ShowUpgradeSpotButtons();
		Print();
		return;
	}
	activeSpot=spot;
	spotSelect.transform.position = spot.transform.position;
	ShowUpgradeSpotButtons();
	if(go){
		Soldier sc=(Soldier)go.GetComponent(typeof(Soldier));
		// The ammo box is offered only for a non-decoy soldier's spot and only when no reward box
		// is alive; otherwise the button is left as it was.
		if(sc==null)ammoBoxButton.SetActive(false);
		else if(sc.IsDecoy())ammoBoxButton.SetActive(false);
		else if(!RewardManager.alive)ammoBoxButton.SetActive(true);
		moveSpotButton.SetActive(false);
		spawnMenuButtons.SetActive(false);
		spawnMenu.SetActive(false);
		ActivateMember(go);
	}
	else{
		if(!RewardManager.alive)ammoBoxButton.SetActive(true);
		if(moveSpotAvailable)moveSpotButton.SetActive(true);
		// A selected sentry gun is deselected directly, without ActivateMember, so the new
		// activeSpot is kept.
		if(activeMember!=null && activeMember.GetComponent(typeof(SentryGun))!=null){
			((SentryGun)activeMember.GetComponent(typeof(SentryGun))).Select(false);
			activeMember=null;
			sentryGunScript=null;
			soldierMenu.SetActive(false);
		}
		int count=TeamCount();
		// Recruiting is offered only while the team is below maxTeamSize, and the buttons open at
		// once when the team is empty.
		if(maxTeamSize>count){
			spawnMenu.SetActive(true);
			if(count<1)ShowSpawnMenu();
		}
		else{
			spawnMenu.SetActive(false);
			spawnMenuButtons.SetActive(false);
		}
	}
	Print();
}
public void ShowSpawnMenu(){
	spawnMenuButtons.SetActive(true);
	UI_TeamSizeText.text=Trl.Get("tTutRecruit")+"  [ "+Count()+" / "+maxTeamSize+" ]";
}
/// <summary>
/// With nothing selected the price stays 0, so the result is true.
/// </summary>
public bool HaveCashForUpgrade(){
	int price=0;
	if(soldierScript)price=soldierScript.GetUpgradePrice();
	else if(sentryGunScript)price=sentryGunScript.GetUpgradePrice();
	return Cash()>=price;
}
/// <summary>
/// Checks Cash() again before charging because the cash may have changed while the dialog was open.
/// </summary>
public void Upgrade(){
	int price;
	if(soldierScript){
		price=soldierScript.GetUpgradePrice();
		if(Cash()>=price){
			AddCash(-price);
			soldierScript.Upgrade();
			PlayUpgrade();
		}
	}
	else if(sentryGunScript){
		price=sentryGunScript.GetUpgradePrice();
		if(Cash()>=price){
			AddCash(-price);
			sentryGunScript.Upgrade();
			PlayUpgrade();
		}
	}
}
/// <summary>
/// Adds the mission's cash to the global Cash total and records it as the mission's best if it
/// beats the stored value.
/// </summary>
public void Victory(){
	PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")+cash);
	int index=MissionManager.mIndexD;
	if(!PlayerPrefs.HasKey("Mission"+index))PlayerPrefs.SetInt("Mission"+index, cash);
	else if(cash>PlayerPrefs.GetInt("Mission"+index))PlayerPrefs.SetInt("Mission"+index, cash);
	PlayerPrefs.Save();
}
public void UpdateInfo(){
	bool show=false;
	if(activeMember)show=true;
	soldierText.gameObject.SetActive(show);
	if(bShowInfo)sideMenu.SetActive(true);
	else sideMenu.SetActive(false);
}
public void SwitchInfo(){
	bShowInfo=!bShowInfo;
	UpdateInfo();
}
public void ResetTimeScale(){
	timeScaleI=2;
	UpdateTimeScale();
}
public void UpdateTimeScale(){
	// Clamps the index first, so speeds above maxTimeScaleI are unreachable: at index 4 without
	// upgrades, +1 stays at 4, which is x3.
	timeScaleI=Mathf.Clamp(timeScaleI, 0, maxTimeScaleI);
	switch(timeScaleI){
		case 0: timeScale=0.01f; break;
		case 1: timeScale=0.5f; break;
		case 2: timeScale=1f; break;
		case 3: timeScale=2f; break;
		case 4: timeScale=3f; break;
		case 5: timeScale=4f; break;
		case 6: timeScale=5f; break;
		default:
			timeScaleI=2;
			timeScale=1f;
			break;
	}
	Time.timeScale=timeScale;
}
public void ChangeTimeScale(int i){
	timeScaleI+=i;
	UpdateTimeScale();
	Print();
	PrintTimeSpeed();
}
/// <summary>
/// Uses 0.01 and leaves the timeScale field alone; Print and PrintTimeSpeed show any speed below
/// 0.1 as paused.
/// </summary>
public void StopTime(){
	Time.timeScale=0.01f;
	Print();
	PrintTimeSpeed();
}
public void RestoreTime(){
	Time.timeScale=timeScale;
	Print();
}
public void CloseConfirmWindow(){
	// Time stays paused when the recruit buttons are still open, since OpenCloseSpawnMenuButtons
	// paused it for them.
	if(!spawnMenuButtons.activeSelf)RestoreTime();
	confirmWindow.SetActive(false);
}
/// <summary>
/// Opens the purchase or confirmation dialog for act. It checks cash against the matching price and
/// plays the no-cash sound on failure. It stores act for ProcessConfirmAction, builds the dialog
/// text and pauses time. If the confirm setting is off, it runs the action immediately instead.
/// </summary>
public void StartConfirmWindow(string act){
	// During the tutorial, upgrades, the ammo box and selling are refused without a sound.
	if(tutorialStep>0)
		if(	act == "tUpgradeAcc" ||
		   	act == "tUpgradeSpot" ||
		   	act == "tUpgradeSpot2" ||
			act == "tUpgradeSpotProtect" ||
			act == "tAmmoBoxQuestion" ||
			act == "tSellSoldier"
		   	)return;	
	int t=-1;
	// Recruit actions are named "s" plus a one-based index: SpawnMember(3) sends "s3", which maps
	// to setupSoldier[2].
	for(int i=0;i<setupSoldier.Length;i++){
		string s="s"+(i+1);
		if(act==s){
			if(Cash()<setupSoldier[i].price){
			SFXPlay(sfxNoCash);
			return;
			}
			t=i; break;}
	}
	if(act == "tAbortMission")
		spawnMenuButtons.SetActive(false);
	else if(act == "tBulldozerQuestion"){
		if(Cash()<BulldozerPrice()){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tAPCQuestion"){
		if(Cash()<APCPrice()){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tUpgradeAcc"){
		if(!HaveCashForUpgrade()){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tBuyDrone"){
		if(Cash()<dronePrice){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(	act == "tAmmoBoxQuestion"	){
		if(RewardManager.alive)return;
		if(Cash()<ammoBoxPrice){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tUpgradeSpotProtect"){
		if(Cash()<spotUpgradeProtectPrice){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tUpgradeSpot"){
		if(Cash()<spotUpgradePrice){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tUpgradeSpot2"){
		if(Cash()<spotUpgrade2Price){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tUpgradeSpot3"){
		if(Cash()<spotUpgrade3Price){
			SFXPlay(sfxNoCash);return;
		}
	}
	else if(act == "tSellSoldier"){
		if(soldierScript)sellPrice=soldierScript.GetSellPrice();
		else if(sentryGunScript)sellPrice=sentryGunScript.GetSellPrice();
	}
	// Stored before the possible immediate ButtonYes, which reads it.
	confirmAction=act;
	// With MUI_data setting 6 off, the dialog is skipped for everything except aborting the
	// mission.
	if(MUI_data.Get(6)==false && act!="tAbortMission"){ButtonYes(); return;}
	confirmWindow.SetActive(true);
	string m;
	if(t>=0){
		if(setupSoldier[t].decoy){
			m=Trl.Get("tBuyDecoy");
			m+="\n"+Trl.Get("tHP")+" "+setupSoldier[t].GetHP();
			m+="\n\n"+Trl.Get("tCost")+": $"+setupSoldier[t].price;
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=m;
		}
		else if(!setupSoldier[t].sentryGun){
			Gun g=(Gun)setupSoldier[t].gun.GetComponent(typeof(Gun));
			m=Trl.Get("tBuySoldier");
			m+=" "+Trl.Get(setupSoldier[t].myName);
			m+="\n\n"+Trl.Get("tHP")+" "+setupSoldier[t].GetHP();
			int da;
			// The range shown depends on the weapon kind: a chainsaw uses the shared chainsaw
			// range, melee weapons use their own range, and other weapons add the global range
			// bonus.
			if(g.chainsaw)
				da=(int)Gun.RangeChainsaw();
			else if(g.melee)
				da=(int)g.range;
			else da=(int)(g.range+Gun.RangeAdd());
			m+="     "+Trl.Get("tRange")+" "+da+"m";
			int dm=(int)Mathf.Abs(g.damage*Gun.DamMul());
			
			// Inaccurate weapons show a damage span: damage 20, accuracy 0.5 and a multiplier of 1
			// give "10 - 20".
			if(g.accuracy<1)
			{int d=(int)Mathf.Abs(g.damage*g.accuracy*Gun.DamMul());
				m+="\n"+Trl.Get("tDamage")+" "+d +" - "+dm;}
			else
			if(g.napalm)
				m+="\n"+Trl.Get("tDamage")+" "+dm+"/s";
			else
				m+="\n"+Trl.Get("tDamage")+" "+dm;
			// Shots per minute from the delay in seconds: a delay of 0.5 gives 120/min.
			int rati=(int)(60/g.delay);
			m+="     "+Trl.Get("tRatio")+" "+rati+"/min";
			// One blank line separates the stats from any trait lines that follow.
			if(setupSoldier[t].birdHunter || setupSoldier[t].immuneToThrowers || g.damage<0)m+="\n";
			if(setupSoldier[t].birdHunter)
				m+="\n"+Trl.Get("tHuntBirds");				
			if(setupSoldier[t].immuneToThrowers)
				m+="\n"+Trl.Get("tImmuneToThrowers");
			// Negative gun damage adds the t2xCash line; the damage itself is shown as an absolute
			// value.
			if(g.damage<0)
				m+="\n"+Trl.Get("t2xCash");
			m+="\n\n"+Trl.Get("tCost")+": $"+setupSoldier[t].price;
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=m;
		}
		else{
			SentryGun scr = (SentryGun)setupSoldier[t].sentryGunPrefab.GetComponent(typeof(SentryGun));
			Gun g=(Gun)scr.gun.GetComponent(typeof(Gun));
			m=Trl.Get("tBuyTurret");
			m+=	" "+Trl.Get(scr.myName);
			int da=(int)(g.range+Gun.RangeAdd());
			m+="\n"+Trl.Get("tRange")+" "+da+"m";
			int dm=(int)Mathf.Abs(g.damage*Gun.DamMul());
			// Turret damage shown is doubled or raised by half by the owned upgrade, except for
			// flamethrower and tesla turrets.
			if(!scr.flamethrower && !scr.tesla){
				if( PlayerPrefs.HasKey("Upgrade39") )dm=(int)(dm*2f);
				else if( PlayerPrefs.HasKey("Upgrade86") )dm=(int)(dm*1.5f);
			}	
			m+="\n"+Trl.Get("tDamage")+" "+dm;
			if(scr.flamethrower)m+="/s";
			int rati=(int)(60/g.delay);
			m+="\n"+Trl.Get("tRatio")+" "+rati+"/min";
			// Setup index 15 gets its own targeting note, and every other turret gets the
			// crawlers-and-dogs note.
			if(t==15)
				m+="\n"+Trl.Get("tDontShootToDogs");
			else
				m+="\n"+Trl.Get("tDontShootToCrawlersAndDogs");
			m+="\n\n"+Trl.Get("tCost")+": $"+GetSentryGunPrice(t);
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=m;
		}
	}
	else if(act == "tBuyDrone"){
		m=Trl.Get("tBuyDrone");
		m+="\n\n"+Trl.Get("tCost")+": $"+dronePrice;
		((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=m;
	}
	else
	if(act == "tUpgradeAcc"){
		if(soldierScript){
			int level=soldierScript.level;
			// Shows the current and next level as percentages of the base; the rate is shown as 2
			// minus its multiplier, so a multiplier of 0.8 reads 120%.
			int hp1=(int)(100*Soldier.GetHPMul(level));
			int hp2=(int)(100*Soldier.GetHPMul(level+1));
			int damage1=(int)(100*Soldier.GetDamageMul(level));
			int damage2=(int)(100*Soldier.GetDamageMul(level+1));
			int rati1=(int)(100*(2-Soldier.GetRatioMul(level)));
			int rati2=(int)(100*(2-Soldier.GetRatioMul(level+1)));
			m=Trl.Get(act);			
			m+="\n"+Trl.Get("tHP")+" "+hp1+"%  ->  "+hp2+"%";
			m+="\n"+Trl.Get("tDamage")+" "+damage1+"%  ->  "+damage2+"%";
			m+="\n"+Trl.Get("tRatio")+" "+rati1+"%  ->  "+rati2+"%";
			
			// A multiplier below 100 is shown as a discount: with 80, the line reads the full
			// price minus 20% equals the discounted price.
			int muPr=soldierScript.GetUpgradePriceMul();
			if(muPr<100){
				int porc=100-muPr;			
				m+="\n"+Trl.Get("tCost")+": $"+soldierScript.GetUpgradeFullPrice() +" - "+porc+"% = $"+soldierScript.GetUpgradePrice();
			}
			else
				m+="\n"+Trl.Get("tCost")+": $"+soldierScript.GetUpgradePrice();			
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=m;
		}
		else if(sentryGunScript){
			m=Trl.Get("tSentryGunAutoAimQuestion");
			m+="\n"+Trl.Get("tCost")+": $"+sentryGunScript.GetUpgradePrice();
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=m;
		}
	}
	else if(act == "tUpgradeSpot2" || act == "tUpgradeSpot3")((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get("tUpgradeSpot");
	else if(act == "tBulldozerQuestion")((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get(act)+"\n"+Trl.Get("tCost")+": $"+BulldozerPrice();
	else if(act == "tAPCQuestion")((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get(act)+"\n"+Trl.Get("tCost")+": $"+APCPrice();
	else if(act == "tSellSoldier"){
		// With nothing selected, the sell dialog closes at once, before time is paused.
		if(!activeMember){confirmWindow.SetActive(false);return;}
		if(soldierScript && soldierScript.IsDecoy()){
			sellPrice=0;
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get("tSellDecoy");
		}
		else if(soldierScript){
			sellPrice=soldierScript.GetSellPrice();
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get(act)+"  $"+sellPrice;
		}
		else if(activeMember.GetComponent(typeof(SentryGun))!=null){
			sellPrice=((SentryGun)activeMember.GetComponent(typeof(SentryGun))).GetSellPrice();
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get("tSellSentryGun")+"  $"+sellPrice;
		}
		else{
			sellPrice=0;
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get(act);
		}
	}
	else ((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text=Trl.Get(act);
	StopTime();
}
/// <summary>
/// Charges for the box and hides the button, then after two frames shows the button again only if
/// no reward box is alive.
/// </summary>
public IEnumerator SpawnAmmoBox(){	
	AddCash(-ammoBoxPrice);
	ammoBoxButton.SetActive(false);
	yield return null;
	yield return null;
	if(!RewardManager.alive)ammoBoxButton.SetActive(true);	
}
/// <summary>
/// Runs the stored confirmAction after restoring time speed. Recruit actions spawn on activeSpot
/// and return. The other actions charge and act, and the action is then cleared.
/// </summary>
public void ProcessConfirmAction(){	
	confirmWindow.SetActive(false);
	RestoreTime();	
	for(int i=0;i<setupSoldier.Length;i++){
		string s="s"+(i+1);
		if(confirmAction==s){
			if(setupSoldier[i].sentryGun)
				SpawnSentryGun(i, activeSpot.transform.position, false, 0);
			else SpawnSoldier(i, activeSpot.transform.position, false, 0);			
			confirmAction=string.Empty;
			return;}
	}
	if(confirmAction == "tBulldozerQuestion")
		ActivateBulldozer();
	else if(confirmAction == "tAPCQuestion")
		ActivateAPC();
	else if(confirmAction == "tSellSoldier")
		SellSoldier();
	else if(confirmAction == "tUpgradeAcc")
		Upgrade();	
	else if(confirmAction == "tAbortMission")
		scripts.SendMessage("EndGame");	
	else if(confirmAction == "tAmmoBoxQuestion"){
		// The charge and button refresh happen only if the reward manager accepted a box on the
		// active spot.
		if(ammoBox.SpawnBox(activeSpot)) StartCoroutine(SpawnAmmoBox());

	}
	else if(confirmAction == "tBuyDrone"){
		SpawnDrone(false);
	}
	else if(confirmAction == "tUpgradeSpotProtect"){
		// After a spot upgrade the spot is re-sent to its occupant, if any, through SetSpot.
		activeSpot.SendMessage("Protect");
		AddCash(-spotUpgradeProtectPrice);
		upgradeSpotProtectButton.SetActive(false);
		GameObject go=GetSoldierOnSpot(activeSpot);
		if(go)go.SendMessage("SetSpot",activeSpot);
	}
	else if(confirmAction == "tUpgradeSpot"){
		activeSpot.SendMessage("Upgrade");
		AddCash(-spotUpgradePrice);
		upgradeSpotButton.SetActive(false);
		// Buying one spot tier reveals the next tier's button only when spotUpgradeLevel allows
		// it.
		if(spotUpgradeLevel>1)upgradeSpot2Button.SetActive(true);
		GameObject go=GetSoldierOnSpot(activeSpot);
		if(go)go.SendMessage("SetSpot",activeSpot);
	}
	else if(confirmAction == "tUpgradeSpot2"){
		activeSpot.SendMessage("Upgrade");
		AddCash(-spotUpgrade2Price);
		upgradeSpot2Button.SetActive(false);
		if(spotUpgradeLevel>2)upgradeSpot3Button.SetActive(true);
		GameObject go=GetSoldierOnSpot(activeSpot);
		if(go)go.SendMessage("SetSpot",activeSpot);
	}
	else if(confirmAction == "tUpgradeSpot3"){
		activeSpot.SendMessage("Upgrade");
		AddCash(-spotUpgrade3Price);
		upgradeSpot3Button.SetActive(false);
		GameObject go=GetSoldierOnSpot(activeSpot);
		if(go)go.SendMessage("SetSpot",activeSpot);
	}
	confirmAction=string.Empty;
}
public void Zoom(float a){
	// Only the target height changes here; Update moves the camera toward it over the following
	// frames.
	zoom=Mathf.Clamp(zoom+a, 8, 20);
	Vector3 camPos=pCamera.position;
	camPos.y=zoom;
	pCamera.position=camPos;
	ClampCamera();
}
/// <summary>
/// Checks the heal price against Cash(), which includes the credit allowance, before charging and
/// healing.
/// </summary>
public void HealMember(){		
	if(!soldierScript)return;		
	if(Cash()<soldierScript.GetHealPrice())return;		
	AddCash(-soldierScript.GetHealPrice());
	soldierScript.Heal();
	PlayMedic();
}
/// <summary>
/// Toggles the recruit buttons and pauses the game while they are open.
/// </summary>
public void OpenCloseSpawnMenuButtons(){	
	if(spawnMenuButtons.activeSelf){
		RestoreTime();
		spawnMenuButtons.SetActive(false);
	}
	else{
		StopTime();
		ShowSpawnMenu();
		Print();
	}
}
public void ExitGame(){
	StartConfirmWindow("tAbortMission");
}
public void UpgradeMember(){
	StartConfirmWindow("tUpgradeAcc");
}
public void StartAirstrike(){
	// Only checks affordability and that the tutorial is not running; the price is charged when
	// the airstrike starts in DoAirstrake.
	if(Cash()>=airstrikePrice && tutorialStep<1) GrenadeOn(10);
}
public void MoveSpot(){
	// Cash is checked here but charged only in CommandGrenade once a valid place is tapped;
	// clearing the result text hides any earlier error.
	if(Cash()>=moveSpotPrice){
		GrenadeOn(100);
		moveSpotResultText=string.Empty;
	}
}
public void SellMember(){
	StartConfirmWindow("tSellSoldier");
}
public void ButtonYes(){
	// A pending five-waves question from the wave manager takes priority over confirmAction.
	if(waveManager.fiveWavesQuestion){
		waveManager.FiveWavesMore();
		CloseConfirmWindow();
	}
	else
		ProcessConfirmAction();
}
public void ButtonNo(){
	// Declines further waves whatever the dialog was for, then closes it.
	waveManager.NoMoreWaves();
	CloseConfirmWindow();		
}
public void BuyDrone(){		
	StartConfirmWindow("tBuyDrone");
}
public void ProcessButton(GameObject button){	
	if(button.name == "Center")CenterCameraOnSoldier();	
}
public void SaveSettings(){
	MUI_data.Save();
}
public void SpawnMember(int i){
	StartConfirmWindow("s"+i);	
}
public void BuyAmmo(){
	spawnMenuButtons.SetActive(false);
	StartConfirmWindow("tAmmoBoxQuestion");
}
public void SlotP(){
	spawnMenuButtons.SetActive(false);
	StartConfirmWindow("tUpgradeSpotProtect");
}
public void SlotU1(){
	spawnMenuButtons.SetActive(false);
	StartConfirmWindow("tUpgradeSpot");
}
public void SlotU2(){
	spawnMenuButtons.SetActive(false);
	StartConfirmWindow("tUpgradeSpot2");
}
public void SlotU3(){
	spawnMenuButtons.SetActive(false);
	StartConfirmWindow("tUpgradeSpot3");
}
/// <summary>
/// Moves this camera rig over the active member, offset by 6 on x, then keeps it within the mission
/// bounds.
/// </summary>
public void CenterCameraOnSoldier(){	
	if(activeMember){
		transform.position=new Vector3(activeMember.transform.position.x+6, transform.position.y, activeMember.transform.position.z);
		ClampCamera();
	}
}
public void CommandMove(Vector3 t){	
	if(activeMember){
		PlayYes();
		activeMember.SendMessage("SetTarget",t);
	}
}
/// <summary>
/// The target must be at least gRangeMin (2.5, squared 6.25) from every non-decoy soldier. For
/// throws it must also be within gRangeMax (20, squared 400) of the active member; airstrikes skip
/// that limit.
/// </summary>
public bool CheckGrenadeRanges(Vector3 t, bool airstrike){
	for(int i=0; i<member.Length; i++)
		if(aliveMember[i] && member[i].GetComponent(typeof(Soldier)) && !((Soldier)member[i].GetComponent(typeof(Soldier))).IsDecoy()){
			float d=Vector3.SqrMagnitude(t-member[i].transform.position);
			if(d < gRangeMin*gRangeMin)return false;
			if(!airstrike && member[i]==activeMember && d > gRangeMax*gRangeMax)return false;			
		}
	return true;		
}
/// <summary>
/// Charges once, then drops 15 bombs launched 70 units along -x from the target, each aimed at a
/// random point within 5 units and spaced 0.2 to 0.6 scaled seconds apart.
/// </summary>
public IEnumerator DoAirstrake(Vector3 t){
	AddCash(-airstrikePrice);
	SFXPlay(sfxAirstike);
	float spread=5f;
	for(int i=15;i>0;i--){
		GameObject grenade = (GameObject)Instantiate(airstrikeBomb, t+new Vector3(-70, 0, 0), Quaternion.identity);
		grenade.SendMessage( "SetTarget", t+new Vector3(Random.Range(-spread, spread), 0, Random.Range(-spread, spread)) );
		grenade.SendMessage( "SetMonsterScript", (MonsterScript)GetComponent(typeof(MonsterScript)) );
		yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
	}	
}

public void CommandGrenade(Vector3 t){
	// The mode is copied before GrenadeOff resets it to 0.
	int g=grenade;
	GrenadeOff();
	if(g==100){
		if(CheckSlotPlacement(t)){
			AddCash(-moveSpotPrice);
			((Spot)activeSpot.GetComponent(typeof(Spot))).Move(moveSpotPoint+(Vector3)(Vector2.up*0.2f));
			spotSelect.transform.position = activeSpot.transform.position;
		}
		else GrenadeOn(100);
	}
	else if(g==10){
		if(!CheckGrenadeRanges(t, true))return;
		StartCoroutine(DoAirstrake(t));
	}
	else if(activeMember!=null && CheckGrenadeRanges(t, false)){
		PlayGrenade();
		if(g==1)activeMember.SendMessage( "ThrowGrenade", t);
		else if(g==3)
			activeMember.SendMessage( "ThrowDynamite", t);
		else if(g==2)
			activeMember.SendMessage( "ThrowMolotov", t);
	}
}
public void ProcessMouseDown(){
	mouseDown = true;
	mouseDrag = false;
}
public void ProcessMouseDrag(){
	// Camera dragging is blocked while the recruit, confirm or settings windows are open.
	if(spawnMenuButtons.activeSelf || confirmWindow.activeSelf || settingsWindow.activeSelf)return;
	
	if(MUI_Input.drag==true){		
		mouseDrag = true;		
		// Maps the screen drag to the ground plane: drag y moves along -x and drag x along z,
		// scaled by dragSpeed.
		Vector3 v= new Vector3(-MUI_Input.vDrag.y, 0, MUI_Input.vDrag.x );	
		transform.position = transform.position - dragSpeed * v;
		ClampCamera();
	}
}
public void ClampCamera(){		
	MissionManager.ClampCamera(transform, zoom);		
}	

public void ProcessMouseUp(){
	// Ignores releases without a recorded press; a release after a drag only ends the gesture.
	if(mouseDown==false)return;
	mouseDown = false;
	if(mouseDrag)return;
	CastRay();
}
public bool IsFingerDown(){
	// While a press is already recorded, no new press is reported, so ProcessMouseDown fires once
	// per touch; two or more touches also count as a press.
	if(mouseDown)return false;	
	if(Input.touchCount>1){return true;}
	return Input.GetMouseButtonDown(0);
}
public bool IsFingerMoved(){
	return MUI_Input.drag;
}
public bool IsFingerUp(){
	if(Input.touchCount>0 || Input.GetMouseButton(0)){return false;}
	return true;
}
/// <summary>
/// Hides the speed label when due, handles Escape, then routes input either to the tap and drag
/// handlers or, during a pinch, to Zoom. Finally it tilts and eases the camera toward the zoom
/// height.
/// </summary>
public void Update(){
	if(locked)return;
	if(Time.time>hideTimeTextTime){
		UI_TimeText.gameObject.SetActive (false);
		// Pushes the deadline far ahead so the label is hidden once and not every frame.
		hideTimeTextTime=(int) (Time.time+1000);
	}
	
	// Escape undoes the top layer first: targeting mode, then the confirm dialog, then the recruit
	// buttons, and only then asks to abort the mission.
	if(checkBackButton && Input.GetKeyDown(KeyCode.Escape) && !settingsWindow.activeSelf ){ 
		MUI_Sound.Play(0);
		if(grenade>0)
			GrenadeOff();
		else
			if(confirmWindow.activeSelf)
				CloseConfirmWindow();
			else
				if(spawnMenuButtons.activeSelf)
					OpenCloseSpawnMenuButtons();
				else
					ExitGame(); 
	}	

	if(MUI_Input.zoom==false){
		if(IsFingerDown())ProcessMouseDown();
		else if(IsFingerMoved()) ProcessMouseDrag();
		else if(IsFingerUp()) ProcessMouseUp();
	}
	else Zoom(-MUI_Input.zoomVal);
	// Pitch grows with zoom: the default 11 gives 57.2 degrees, and the range 8 to 20 gives 53.6
	// to 68.
	float aMove = 50+(zoom-5)*1.2f;
	Vector3 angles=pCamera.localEulerAngles;
	angles.x=aMove;
	pCamera.localEulerAngles=angles;
	Vector3 camPos=pCamera.position;
	// Eases the camera height toward zoom each frame instead of jumping there.
	camPos.y=Mathf.Lerp(pCamera.position.y, zoom, Time.deltaTime*3);
	pCamera.position=camPos;
}
/// <summary>
/// While the tutorial runs, tops cash up to 100 every scaled second so the player can always afford
/// the steps.
/// </summary>
public IEnumerator TutorialMoney(){
	while(tutorialStep>0){
		yield return new WaitForSeconds(1);
		if(GetCash()<100)AddCash(100-GetCash());
	}
}
/// <summary>
/// Steps through the tutorial by polling the game state and setting tutorialStep, which Print turns
/// into hint text; step 0 at the end restores the normal recruit buttons.
/// </summary>
public IEnumerator StartTutorial(){
	int goodTime=2;
	yield return new WaitForSeconds(1);	
	while(locked)yield return null;
	tutorialStep=1;
	ActivateRectruitButtons();
	StartCoroutine(TutorialMoney());
	Print();
	yield return new WaitForSeconds(4);	
	// Until someone is recruited, the hint tracks progress: 2 when no spot is selected, 9 when the
	// recruit buttons are closed, 3 when they are open.
	while(Count()<1){
		
		if(activeSpot==null)tutorialStep=2;
		else if(spawnMenuButtons.activeInHierarchy==false )tutorialStep=9;
		else tutorialStep=3;
		
		
		Print();
		yield return new WaitForSeconds(0.5f);
	}
	tutorialStep=4;
	Print();
	yield return new WaitForSeconds(goodTime);	
	tutorialStep=5;
	Print();
	while(activeMember==null)yield return new WaitForSeconds(0.5f);
	tutorialStep=6;
	Print();
	// Waits until the selected member has moved at least 2 units (squared 4) from where it stood.
	Vector3 soldierPos=activeMember.transform.position;
	while(Vector3.SqrMagnitude(soldierPos-activeMember.transform.position)<4)yield return new WaitForSeconds(0.5f);
	tutorialStep=7;
	Print();
	yield return new WaitForSeconds(goodTime);	
	tutorialStep=8;
	Print();
	while(activeSpot==((Soldier)activeMember.GetComponent(typeof(Soldier))).spot)yield return new WaitForSeconds(0.5f);
	while(Count()<2){
		
		if(activeSpot==((Soldier)activeMember.GetComponent(typeof(Soldier))).spot)tutorialStep=8;
		else if(spawnMenuButtons.activeInHierarchy==false )tutorialStep=9;
		else tutorialStep=10;
		
		Print();
		yield return new WaitForSeconds(0.5f);
	}
	tutorialStep=11;
	Print();
	yield return new WaitForSeconds(goodTime);	
	tutorialStep=12;
	Print();
	yield return new WaitForSeconds(goodTime*2);
	tutorialStep=0;
	ActivateRectruitButtons();
}
/// <summary>
/// Accepts a point only when the soldier's agent finds a complete path to it whose end lies within
/// about 0.32 units (squared 0.1) horizontally; the path end is stored in moveSpotPoint.
/// </summary>
public bool IsPointAvailable(Soldier s, Vector3 pos){//проверка, можно ли сюда пройти
	NavMeshPath path= new NavMeshPath();
	if(!s.GetAgent())return false;
	s.GetAgent().CalculatePath(pos, path);
	if(path.status != NavMeshPathStatus.PathComplete)return false;
	Vector3 end = path.corners[path.corners.Length-1];
	end.y=0;
	pos.y=0;
	float distance = Vector3.SqrMagnitude(end-pos);
	if(distance < 0.1f){
		moveSpotPoint=path.corners[path.corners.Length-1];
		return true;
	}
	return false;
}
public bool CheckSlotPlacement(Vector3 pos){//проверка, можно ли разместить слот
	// The nearest alive soldier's navigation agent is used for the path test; without any soldier,
	// placement fails with no message.
	GameObject soldier = GetNearestMemeber(pos);
	if(!soldier)return false;
	Soldier sc = ((Soldier)soldier.GetComponent(typeof(Soldier)));
	if(!sc){
		return false;
	}
	//проверка, можно ли сюда пройти
	if(!IsPointAvailable(sc, pos)){
		moveSpotResultText=Trl.Get("tMoveSpotErrorWrongPlace");
		return false;
	}
	//проверка, что рядом свободно
	GameObject[] towers=GameObject.FindGameObjectsWithTag("Spot");
	// Rejects a point within 2 units (squared 4) of any spot, including the spot being moved.
	foreach(GameObject o in towers)if(Vector3.SqrMagnitude(o.transform.position-pos)<4){
		moveSpotResultText=Trl.Get("tMoveSpotErrorTooClose");
		return false;
	}
	moveSpotResultText=string.Empty;
	return true;
}
/// <summary>
/// Pays a banner's reward once when it is ready and starts its switch-off; the final wait has no
/// further effect.
/// </summary>
public IEnumerator ProcessBanner(GameObject go){
	ActiveBanner banner = (ActiveBanner)go.GetComponent(typeof(ActiveBanner));
	if(!banner)yield break;
	if(!banner.IsReady())yield break;
	StartCoroutine(banner.Off());
	int r=banner.GetReward();
	AddCash(r);
	yield return new WaitForSeconds(3);
}
}
