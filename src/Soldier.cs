/*
 * A placed unit that aims at and damages monsters near its spot, and also holds its own health,
 * throwables and prices. Awake wires scene components and reads stored upgrade keys.
 * SetupSoldier(type, level) then applies one SetupSoldier entry. While idle, Update asks
 * MonsterScript for a target and starts the Shoot coroutine, which may go on into Reload.
 * Movement, shooting, reloading and death all share the integer `state`, and each coroutine
 * rechecks it after every yield so that a newer action cancels an older one. Awake must run before
 * SetupSoldier, because UpdateInfo writes into the SoldierInfo child that Awake creates.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Soldier : MonoBehaviour
{
  /// <summary>
  /// Hit picks one of these clips at random through PlayAudio.
  /// </summary>
  public AudioClip[] sfx;
  public AudioClip reloadSFX;
  
  public float accuracy;

  /// <summary>
  /// Current hit points. The effective maximum is maxHP * GetHPMul(), and Regenerate, Heal and
  /// Upgrade all clamp or reset HP against that product, not against maxHP alone.
  /// </summary>
  public float HP = 100;
  public float speed = 3;
  
  /// <summary>
  /// Throwable counts by index: 0 grenades, 1 molotovs, 2 dynamite, matching the three Throw
  /// methods and the soldierMenu setters.
  /// </summary>
  public int[] grenades;
  
  public GameObject grenadePrefab;
  public GameObject molotovPrefab;
  public GameObject dynamitePrefab;
  /// <summary>
  /// Indicator shown through GrenadeRange and hidden in Awake and Die.
  /// </summary>
  public GameObject grenadeRange;
  /// <summary>
  /// Whether this object is active also serves as the flag for "this soldier is selected": menu and
  /// text refreshes run only while it is active, and Select scales it to the firing range.
  /// </summary>
  public GameObject selection;
  /// <summary>
  /// Home position. Update snaps the soldier back onto it when idle, and reaching it ends a run.
  /// </summary>
  public GameObject spot;

  /// <summary>
  /// Default clip names; SetupSoldier replaces some of them per type.
  /// </summary>
  string animIdle = "MD-soldierIdle-Shotgun";
  string animAim = "MD-soldierAim-Pistol";
  string animFire = "MD-soldierFire-Pistol";
  string animDie = "MD-soldierDie";
  string animRun = "MD-soldierSprint";
  string animReload = "MD-soldierReload";
 
  SoldierInfo info;
  
  /// <summary>
  /// Taken from the spot in SetSpot; when true, Hit halves incoming damage.
  /// </summary>
  bool protect = false;

  /// <summary>
  /// State codes shared by Update, Move, Stop, Die and the coroutines.
  /// </summary>
  int STATE_IDLE = 0;
  int STATE_RELOAD = 2;
  int STATE_RUN = 3;
  int STATE_SHOOT = 5;
  int STATE_DEAD = 6;
    
  public float maxHP = 100;
  /// <summary>
  /// Starting throwable counts, bonuses included; Restart refills up to these.
  /// </summary>
  public int[] maxGrenades = new int[2];

  public SetupClass setup;
  public SetupSoldier[] setupSoldier;
  public int type = 0;
  /// <summary>
  /// Cap used by Upgrade and the upgrade prices; starts at 1 and Awake may raise it from stored
  /// keys.
  /// </summary>
  int maxLevel = 1;
  public int level = 0;
  /// <summary>
  /// Percent of effective max HP healed per second by Regenerate; zero means the coroutine is never
  /// started.
  /// </summary>
  float regenerate;

  NavMeshAgent agent;
  Gun gun;
  TeamManager team;
  MonsterScript monsterScript;

  /// <summary>
  /// Destination for Move; during Shoot it holds the aim point.
  /// </summary>
  Vector3 target = new Vector3(5, 0, 5);
  int state;
  /// <summary>
  /// Earliest Time.time at which Update may search for the next target; Shoot pushes it ahead by
  /// the fire delay.
  /// </summary>
  float time = 1;

  Animation anim;

  /// <summary>
  /// Above this height the soldier counts as raised: non-chainsaw range and maximum damage both
  /// grow.
  /// </summary>
  static float platformHeigth = 0.55f;

  bool isAlive = true;

  SoldierMenu soldierMenu;
  TextMesh soldierText;
  TextMesh soldierTextData;

  int price = 100;
  /// <summary>
  /// Level bonus from the spot. It counts toward damage and the level passed to thrown objects, but
  /// not toward HP.
  /// </summary>
  int addUpgrade = 0;

  string myName;

  /// <summary>
  /// Stays zero unless a stored key sets it. A non-zero value lets Shoot launch the type's grenade
  /// prefab and multiplies that grenade's damage.
  /// </summary>
  float M16grenadeMul;
  /// <summary>
  /// Keeps hit sounds from overlapping while a clip plays.
  /// </summary>
  bool dontPlay;

  private GameObject pTarget;
  /// <summary>
  /// Next time Update may snap the soldier back to its spot; Hit sets it to now.
  /// </summary>
  private float resetPosTime;
  /// <summary>
  /// Shots since the last launched grenade, compared with the type's grenadeDelay.
  /// </summary>
  private int shootsCount;

  public virtual void Awake()
  {
		// The scene needs an object named "Team" carrying both TeamManager and MonsterScript.
		GameObject teamGO = GameObject.Find("Team");

    team = (TeamManager) teamGO.GetComponent(typeof(TeamManager));
    monsterScript = (MonsterScript) teamGO.GetComponent(typeof(MonsterScript));
    agent = (NavMeshAgent) GetComponent(typeof(NavMeshAgent));
    agent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
    agent.autoTraverseOffMeshLink = true;
    anim = setup.character.animation;
    
    grenadeRange.SetActive(false);
    selection.SetActive(false);

    // These checks are not chained, so the last key present wins: 4.0 beats 3.0, which beats 2.5.
    if(PlayerPrefs.HasKey("Upgrade164")) M16grenadeMul = 2.5f;
    if(PlayerPrefs.HasKey("Upgrade165")) M16grenadeMul = 3.0f;
    if(PlayerPrefs.HasKey("Upgrade166")) M16grenadeMul = 4.0f;
    
    // Same pattern as above: the last listed key present sets maxLevel.
    if(PlayerPrefs.HasKey("Upgrade31")) maxLevel = 2;
    if(PlayerPrefs.HasKey("Upgrade32")) maxLevel = 3;
    if(PlayerPrefs.HasKey("Upgrade35")) maxLevel = 4;
    // An else-if chain, so the first key found sets the rate, highest rate first.
    if(PlayerPrefs.HasKey("Upgrade133")) regenerate = 5.0f;
    else if(PlayerPrefs.HasKey("Upgrade132")) regenerate = 3.0f;
    else if(PlayerPrefs.HasKey("Upgrade131")) regenerate = 2.0f;
    else if(PlayerPrefs.HasKey("Upgrade130")) regenerate = 1.0f;
    if(regenerate > 0) StartCoroutine (Regenerate());
    
	// The info display is parented to the soldier so it follows it around.
	GameObject soldierInfo = (GameObject) Instantiate(Resources.Load("SoldierInfo"), transform.position, Quaternion.identity);
    soldierInfo.transform.parent = transform;
    info = (SoldierInfo)soldierInfo.GetComponent(typeof(SoldierInfo));
    
    // Integer Random.Range excludes its maximum, so the count starts between 0 and 8.
    shootsCount = Random.Range(0,9);
	// The first snap-back to the spot is allowed only 5 seconds after spawning.
	resetPosTime = Time.time + 5;
        
  }

  
  
  /// <summary>
  /// Heals once a second, more strongly the more health is missing. Example with regenerate 2 and
  /// mHP 150: at HP 120, per = (1-0.8)*3 = 0.6, so rval = 2*150*0.01*0.6 = 1.8. At HP 30, per is
  /// clamped to 1, giving 3. While running, per becomes 2, giving 6. Every tick heals at least 1.
  /// </summary>
  public virtual System.Collections.IEnumerator Regenerate()
  {
        while(true)
        {
          yield return new WaitForSeconds(1);
            // A dead soldier ends the loop, and the coroutine is started only in Awake.
            if(HP < 1) yield break;
            // The decoy flag is read on every tick because SetupSoldier sets the type after Awake.
            if(setupSoldier[type].decoy) yield break;
            float mHP = GetHPMul() * maxHP;
          if(HP < mHP)
          {
              float per = (1 - (HP / mHP)) * 3;
              if(per > 1) per = 1;
              if(state == STATE_RUN) per = 2;
              float rval = regenerate * mHP * 0.01f * per;
            if(rval < 1) rval = 1;
            HP += rval;
            if(HP > mHP) HP = mHP;
            PrintStats();
          }
        }
  }
  
  public virtual int GetSoldierType()
  {
    return type;
  }
  
  /// <summary>
  /// A raised soldier whose gun range is 5 reaches 1 + 5*1.2 = 7.
  /// </summary>
  public virtual float GetRange()
  {
    if(!gun.chainsaw && transform.position.y > platformHeigth)
    return (1+gun.range*1.2f);
    return gun.range;
  }
  
  /// <summary>
  /// Decoys never show the throw range.
  /// </summary>
  public virtual void GrenadeRange(bool b)
  {
    if(!IsDecoy()) grenadeRange.SetActive(b);
  }
  
  /// <summary>
  /// Builds the unit from setupSoldier[t]: materials, optional shield, gun, HP, throwables, speed
  /// and animation clips. It ends by starting the reward-box polling.
  /// </summary>
  public virtual void SetupSoldier(int t, int ilevel)
  {
    type = t;
    
    SetupSoldier st = setupSoldier[type];
    
    if(st.body) setup.Body.renderer.material = st.body;
    if(st.helmet) setup.Helmet.GetComponent<MeshRenderer>().material = st.helmet;
    else setup.Helmet.SetActive(false);
    
    myName = Trl.Get(st.myName);
    
    GameObject go;
    if(st.shieldPrefab)
    {
      go = (GameObject) Instantiate(st.shieldPrefab, Vector3.zero, Quaternion.identity);
      // Parenting first and then zeroing the local pose places the object exactly on its handle.
      go.transform.parent = setup.ShieldHandle;
      go.transform.localPosition = Vector3.zero;
      go.transform.localRotation = Quaternion.identity;
    }
    go = (GameObject) Instantiate(st.gun, Vector3.zero, Quaternion.identity);
    go.transform.parent = setup.GunHandle;
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    
    // GetRange, the damage methods, Shoot and Reload all read this Gun.
    gun = (Gun) go.GetComponent(typeof(Gun));
    level = ilevel;
    maxHP = st.GetHP();
    // For example, level 2 starts the soldier at 2.0 * maxHP.
    HP = maxHP * GetHPMul();
    UpdateInfo();

    price = st.price;
    grenades[0] = st.grenades;
    // The key bonus applies only to types that carry grenades. The inner if/else binds together,
    // so +2 takes precedence over +1.
    if(grenades[0] > 0) if(PlayerPrefs.HasKey("Upgrade16")) grenades[0] = grenades[0] + 2; else if(PlayerPrefs.HasKey("Upgrade15")) grenades[0]+=1;
    maxGrenades[0] = grenades[0];
    
    grenades[1] = st.molotov;
    maxGrenades[1] = grenades[1];
    
    grenades[2] = st.dynamite;
    // Both keys can stack, giving up to +2 dynamite.
    if(grenades[2] > 0)
    {
      if(PlayerPrefs.HasKey("Upgrade120")) grenades[2]++;
      if(PlayerPrefs.HasKey("Upgrade25")) grenades[2]++;
    }
    maxGrenades[2] = grenades[2];
    
    speed = st.speed;
    
    // Types not listed here keep the default clips.
    switch(type)
    {
      case 0:
      animReload = "MD-soldierReload-Pistol";
      break;
      case 1:
      animIdle = "MD-soldierIdle-Kalach";
      animAim = "MD-soldierAim-Rifle";
      animFire = "MD-soldierFire-Rifle";
      break;
      case 2: //M16
      animIdle = "MD-soldierIdle-Kalach";
      animAim = "MD-soldierAim-Rifle";
      animFire = "MD-soldierFire-M16";
      break;
      case 3:
      animIdle = "MD-soldierIdle-Shotgun";
      animAim = "MD-soldierAim-Pistol";
      animFire = "MD-soldierFire-Pistol";
      animReload = "MD-soldierReload-Pistol";
      break;
      case 4:
      animIdle = "MD-soldierIdle-Shotgun";
      animAim = "MD-soldierAim-Kalach";
      animFire = "MD-soldierFire-Shotgun";
      break;
      case 5:
      case 19:
      animIdle = "MD-soldierIdle-Kalach";
      animAim = "MD-soldierAim-Rifle";
      animFire = "MD-soldierFire-Rifle";
      break;
      case 6:
      case 14:
      animIdle = "MD-soldierIdle-Kalach";
      animAim = "MD-soldierAim-Kalach";
      animFire = "MD-soldierFire-Kalach";
      break;
      case 9:
      animIdle = "MD-soldierIdle-Kalach";
      animAim = "MD-soldierAim-Kalach";
      animFire = "MD-soldierFire-Kalach";
      break;
      case 10: //CS
      animIdle = "MD-soldierAim-chainsaw";
      animAim = "MD-soldierAim-chainsaw";
      animFire = "MD-soldierFire-chainsaw";
      break;
      case 12: //RPG
      animIdle = "MD-soldierRPG_Aim";
      animAim = "MD-soldierRPG_Aim";
      animFire = "MD-soldierRPG_Aim";
      break;
      case 16: //butcher
      case 13:
      animIdle = "MD-butcher-Idle";
      animAim = "MD-butcher-Idle";
      animFire = "MD-butcher-Fire";
      break;
      case 17: //decoy
      animIdle = "MD-soldierDecoy";
      animAim = "MD-soldierDecoy";
      animFire = "MD-soldierDecoy";
      // These types get a random facing, since they never run Move or Shoot's turning code.
      float f = Random.Range(0.0f, 360.0f);
      Vector3 vv = transform.eulerAngles;
      vv.y = f;
      transform.eulerAngles = vv;
      break;
      case 18: //tvcamera
      animIdle = "MD-soldierTVCamera";
      animAim = "MD-soldierTVCamera";
      animFire = "MD-soldierTVCamera";
      f = Random.Range(0.0f, 360.0f);
      vv = transform.eulerAngles;
      vv.y = f;
      transform.eulerAngles = vv;
      break;
      case 20: //swatter
      animIdle = "MD-swat-Idle";
      animAim = "MD-swat-Idle";
      animFire = "MD-swat-Strike";
      break;
      
      }
    
    // The idle clip speed differs per type; most types play it at 0.2.
    if(type == 17) anim[animIdle].speed = 0.8f;
    else if(type == 18) anim[animIdle].speed = 0.1f;
	else anim[animIdle].speed = 0.2f;
    anim.Play(animIdle);
    
    StartCoroutine (CheckRewardBox());
	
  }
  
  /// <summary>
  /// Reads the spot's upgrade into addUpgrade and its protect flag, then refreshes the displayed
  /// stats.
  /// </summary>
  public virtual void SetSpot(GameObject s)
  {
    spot = s;
    addUpgrade = ((Spot) spot.GetComponent(typeof(Spot))).upgrade;
    protect = ((Spot) spot.GetComponent(typeof(Spot))).protect > 0;
    PrintStats();
  }
  
  public virtual void SetSoldierText(TextMesh s)
  {
    soldierText = s;
  }
  
  public virtual void SetSoldierTextData(TextMesh s)
  {
    soldierTextData = s;
  }
  
  public virtual void SetSoldierMenu(GameObject go)
  {
    soldierMenu =(SoldierMenu) go.GetComponent(typeof(SoldierMenu));
  }
  
  /// <summary>
  /// A reward box always adds at least 2 grenades; molotovs and dynamite come only with stored
  /// keys. Counts for types with none of an item are shown only if above zero.
  /// </summary>
  public virtual void FoundBox()
  {
    if(IsDecoy()) return;
    if(PlayerPrefs.HasKey("Upgrade74")) grenades[0] += 5;
    else if(PlayerPrefs.HasKey("Upgrade73")) grenades[0] += 3;
    else grenades[0] += 2;
    if(selection.activeSelf) soldierMenu.SetGrenade(grenades[0]);
    
    if(PlayerPrefs.HasKey("Upgrade83")) grenades[1] += 5;
    else if(PlayerPrefs.HasKey("Upgrade82")) grenades[1] += 3;
    if(selection.activeSelf && grenades[1] > 0) soldierMenu.SetMolotov(grenades[1]);
    
    if(PlayerPrefs.HasKey("Upgrade27")) grenades[2] += 4;
    else if(PlayerPrefs.HasKey("Upgrade26")) grenades[2] += 3;
    else if(PlayerPrefs.HasKey("Upgrade168")) grenades[2] += 2;
    else if(PlayerPrefs.HasKey("Upgrade167")) grenades[2]++;
    if(selection.activeSelf && grenades[2] > 0) soldierMenu.SetDynamite(grenades[2]);
  }

  /// <summary>
  /// Does nothing when none are left. The projectile spawns 1 unit above the soldier and is set up
  /// by SendMessage, so the prefab needs SetTarget, SetLevel and SetMonsterScript receivers.
  /// </summary>
  public virtual void ThrowGrenade(Vector3 gtarget)
  {
    if(grenades[0] < 1) return;
    grenades[0]--;
    GameObject go = (GameObject) Instantiate(grenadePrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
    go.SendMessage("SetTarget", gtarget);
    go.SendMessage("SetLevel", GetLevel());
    go.SendMessage("SetMonsterScript", monsterScript);
    // Selecting again refreshes the menu's counts after the decrement.
    Select(true);
  }

  public virtual void ThrowMolotov(Vector3 gtarget)
  {
    if(grenades[1] < 1) return;
    grenades[1]--;
    GameObject go = (GameObject) Instantiate(molotovPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
    go.SendMessage("SetTarget", gtarget);
    go.SendMessage("SetLevel", GetLevel());
    go.SendMessage("SetMonsterScript", monsterScript);
    Select(true);
  }
  
  public virtual void ThrowDynamite(Vector3 gtarget)
  {
    if(grenades[2] < 1) return;
    grenades[2]--;
    GameObject go = (GameObject) Instantiate(dynamitePrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
    go.SendMessage("SetTarget", gtarget);
    go.SendMessage("SetLevel", GetLevel());
    go.SendMessage("SetMonsterScript", monsterScript);
    Select(true);
  }
  
  /// <summary>
  /// Damage is in w; xyz carries the source position. A running soldier takes no damage. Above 80%
  /// health the damage doubles, below 30% it halves, and protect halves it once more. Example: mHP
  /// 100, HP 90, w 10 gives 20, and 10 with protect.
  /// </summary>
  public virtual void Hit(Vector4 damage)
  {
    if(!isAlive) return;
    if(state == STATE_RUN) return;
  
    float mHP = maxHP * GetHPMul();
    float per = HP / mHP;
    if(per > 0.8f) damage.w *= 2;
    else if(per < 0.3f) damage.w /= 2;
    
    if(protect) damage.w /= 2;
    
    // Immune types reject negative damage outright and dodge half of all other hits.
    if(setupSoldier[type].immuneToThrowers) if(damage.w < 0 || Random.Range(0,100) < 50) return;
    // Negative damage that got this far is applied as its magnitude.
    if(damage.w < 0) damage.w *= -1;
    
    HP -= damage.w;
    if(HP < 0) HP = 0;

    PrintStats();
    
    // The threshold is 1, not 0, so a fractional remainder still kills.
    if(HP < 1) Die();
    else
    {
		if(!IsDecoy()) StartCoroutine(PlayAudio());
		// Setting the reset time to now lets Update snap the soldier back on its next idle frame.
		resetPosTime = Time.time;
    }
  }
  
  /// <summary>
  /// Plays only when MUI_data.Get(2) is true, at the volume from MUI_data.GetFloat(2). dontPlay
  /// blocks new hit sounds for 1.5 seconds.
  /// </summary>
  public virtual System.Collections.IEnumerator PlayAudio()
  {
    if(dontPlay) yield break;
    if(!MUI_data.Get(2)) yield break;
    
    dontPlay = true;
    audio.clip = sfx[Random.Range(0,sfx.Length)];
	audio.volume = MUI_data.GetFloat(2);
    audio.Play();
    
    yield return new WaitForSeconds(1.5f);
    dontPlay = false;
  }
  
  /// <summary>
  /// Ignores dontPlay but sets it, so hit sounds stay silent for the reload clip's second.
  /// </summary>
  public virtual System.Collections.IEnumerator PlayAudioReload()
  {
    if(!MUI_data.Get(1)) yield break;
    dontPlay = true;
    
    audio.clip = reloadSFX;
	audio.volume = MUI_data.GetFloat(1)*0.5f;
    audio.Play();
    
    yield return new WaitForSeconds(1);
    dontPlay = false;
  }
  
  
  /// <summary>
  /// Setting STATE_DEAD first makes any running coroutine quit at its next state check. The soldier
  /// also leaves the team and stops pathing.
  /// </summary>
  public virtual void Die()
  {
    state = STATE_DEAD;
    isAlive = false;
    agent.enabled = false;
    Select(false);
    grenadeRange.SetActive(false);
    team.RemoveMember(gameObject);
    anim.CrossFade(animDie, 0.1f);
  }
  
  /// <summary>
  /// The y value is lifted by 1 before pathing. Dead soldiers and decoys ignore orders.
  /// </summary>
  public virtual void SetTarget(Vector3 t)
  {
    if(!isAlive) return;
    if(setupSoldier[type].decoy) return;
    
    target = t;
    target.y = target.y + 1;
    
    Move();
  }
  
  public virtual void MoveBy(Vector3 t)
  {
    if(!isAlive) return;
    SetTarget(transform.position + t);
  }
  
  /// <summary>
  /// Level never passes maxLevel, yet HP is refilled to the new maximum even when the level did not
  /// change.
  /// </summary>
  public virtual void Upgrade()
  {
    if(level < maxLevel) level++;
	HP = maxHP * GetHPMul();
    Select(true);
    UpdateInfo();
  }
  
  /// <summary>
  /// Example with level 2, price 100 and Upgrade43: mul = 3*0.7 = 2.1, then 210 + 100 = 310, halved
  /// to 155. Level 0 leaves mul 0, returning price/2. On the last wave the price is a flat 20.
  /// </summary>
  public virtual int GetSellPrice()
  {
    if(IsDecoy()) return 0;
    if(MissionManager.LastWave()) return 20;
   
    float mul = 0;
    switch(level)
    {
      case 1:
      mul = 1.0f;
      break;
      
      case 2:
      mul = 3.0f;
      break;
      
      case 3:
      mul = 6.0f;
      break;
      
      case 4:
      mul = 10.0f;
      break;
    }
    if(PlayerPrefs.HasKey("Upgrade44")) mul *= 0.6f;
    else if(PlayerPrefs.HasKey("Upgrade43")) mul *= 0.7f;
    else if(PlayerPrefs.HasKey("Upgrade42")) mul *= 0.8f;
    else if(PlayerPrefs.HasKey("Upgrade41")) mul *= 0.9f;
    mul *= price;
    mul += price;
    return (int) (mul/2);
  }
  
  /// <summary>
  /// Example with price 100, level 2 and no keys: 100*0.5*1.4 = 70.
  /// </summary>
  public virtual int GetHealPrice()
  {
	float p = 0.5f;
	if(UpgradeManager.Has(47)) p = 0.2f;
	else if(UpgradeManager.Has(46)) p = 0.3f;
	else if(UpgradeManager.Has(45)) p = 0.4f;
	
    return (int)(price * p * (1+level*0.2f));
  }
  
  /// <summary>
  /// Returns -1 when no upgrade is possible; Select passes this value to SetAccuracy. Example with
  /// level 1, price 100 and mul 70: p1 = 300, and 300*70/100 = 210, using integer division.
  /// </summary>
  public virtual int GetUpgradePrice()
  {
    if(IsDecoy()) return -1;
    if(level >= maxLevel) return -1;
    int p1 = (1+level*2) * price;
    int mul = GetUpgradePriceMul();
    if(mul == 100) return p1;
    return (p1 * mul / 100);
    
  }
  
  /// <summary>
  /// The first key found sets the discount percentage, and 100 means no discount.
  /// </summary>
  public virtual int GetUpgradePriceMul()
  {
    if(level >= maxLevel) return 100;
    if(PlayerPrefs.HasKey("Upgrade169")) return 50;
    if(PlayerPrefs.HasKey("Upgrade44")) return 60;
    if(PlayerPrefs.HasKey("Upgrade43")) return 70;
    if(PlayerPrefs.HasKey("Upgrade42")) return 80;
    if(PlayerPrefs.HasKey("Upgrade41")) return 90;
    return 100;
  }
  
  /// <summary>
  /// The same base price as GetUpgradePrice, without the discount.
  /// </summary>
  public virtual int GetUpgradeFullPrice()
  {
    if(IsDecoy()) return -1;
    if(level >= maxLevel) return -1;
    int p1 = (1+level*2) * price;
    return p1;
    
  }
    
  public virtual float GetRatioMul()
  {
    return GetRatioMul(level);
  }
  
  /// <summary>
  /// Scales the fire delay down by 10% per level: level 3 gives 0.7, and level 10 gives 0.
  /// </summary>
  public static float GetRatioMul(int l)
  {
  
    return 1.0f - l * 0.1f;
  }
  
  public virtual float GetHPMul()
  {
    return GetHPMul(level);
  }
  
  /// <summary>
  /// Levels 0 to 6 follow the table; any other value falls back to 5.
  /// </summary>
  public static float GetHPMul(int l)
  {
    float m = 5;
    switch(l)
    {
      case 0:
      m = 1;
      break;
      
      case 1:
      m = 1.5f;
      break;
      
      case 2:
      m = 2.0f;
      break;
      
      case 3:
      m = 3.0f;
      break;
      
      case 4:
      m = 4.0f;
      break;
      
      case 5:
      m = 5.0f;
      break;
      
      case 6:
      m = 6.0f;
      break;
    }
    return m;
  }
  
  public virtual int GetLevel()
  {
  
    return level + addUpgrade;
  }
  
  public virtual float GetDamageMul()
  {
    return GetDamageMul(level+addUpgrade);
  }
  
   /// <summary>
   /// The level passed in includes the spot bonus. Levels 0 to 6 follow the table, and any other
   /// value falls back to 7.
   /// </summary>
   public static float GetDamageMul(int l)
  {
    float m = 7;
    switch(l)
    {
      case 0:
      m = 1;
      break;
      
      case 1:
      m = 1.5f;
      break;
      
      case 2:
      m = 2.0f;
      break;
      
      case 3:
      m = 3.0f;
      break;
      
      case 4:
      m = 4.0f;
      break;
      
      case 5:
      m = 5.0f;
      break;
      
      case 6:
      m = 6.0f;
      break;
    }
    return m;
  }
  
  

  public virtual int GetMinDamage()
  {
    return (int) (gun.accuracy * gun.damage * GetDamageMul());
  }
  
  /// <summary>
  /// Only the maximum gets the raised bonus: damage 10 at multiplier 2 gives 20 on the ground and
  /// 30 raised. GetMinDamage uses no such factor.
  /// </summary>
  public virtual int GetMaxDamage()
  {
    
    if(transform.position.y <= platformHeigth)
      return (int) (gun.damage * GetDamageMul());
    return (int) (gun.damage * GetDamageMul() * 1.5f);
  }

  /// <summary>
  /// Decoys always show level 0.
  /// </summary>
  public virtual void UpdateInfo()
  {
    info.HP = (int) HP;
    info.maxHP = (int) (maxHP * GetHPMul());
	if(IsDecoy()) info.level = 0; else info.level = level + addUpgrade;
    info.PrepareInfo();
  }
  
  public virtual bool IsCivil()
  {
    return setupSoldier[type].civil;
  }
  public virtual bool IsDecoy()
  {
    return setupSoldier[type].decoy;
  }

  /// <summary>
  /// The info display is always refreshed; the text panels only while selected. The label lines in
  /// soldierText and the values in soldierTextData line up by their newline counts.
  /// </summary>
  public virtual void PrintStats()
  {
    UpdateInfo();
    if(!selection.activeSelf) return;
    if(setupSoldier[type].decoy)
    {
	PrintStatsDecoy();
    return;
    }
    if(setupSoldier[type].civil)
    {
	PrintStatsCivil();
    return;
    }
    
    soldierText.text = myName + "\n";
    soldierText.text += Trl.Get("tHP") + "\n";
    soldierText.text += Trl.Get("tDamage") + "\n";
    soldierText.text += Trl.Get("tRatio") + "\n";
    soldierText.text += Trl.Get("tRange");
    
    int d = (int) HP;
    soldierTextData.text = "\n" + d + "\n";
    d = Mathf.Abs(GetMaxDamage());
    if(gun.napalm) soldierTextData.text += d + "/s\n";
    else if(gun.accuracy > 0.99f) soldierTextData.text += d + "\n";
    else
    {
      int d2 =  Mathf.Abs(GetMinDamage());
      soldierTextData.text += d2 + " - " + d + "\n";
    }
    // Shots per minute are 60 / (delay * level factor): a delay of 0.5 at level 2 gives 0.4, which
    // is 150/min.
    float f = gun.delay * GetRatioMul();
    d = (int) (60/f);
    soldierTextData.text += d + "/min\n";
    d = (int) GetRange();
    soldierTextData.text += d + "m";
  }
  
  /// <summary>
  /// The extra leading newline keeps the HP value on the same row as its label.
  /// </summary>
  public virtual void PrintStatsDecoy()
  {
    soldierText.text = myName + "\n\n";
    soldierText.text += Trl.Get("tHP") + "\n";
    int d = (int) HP;
    soldierTextData.text = "\n\n" + d + "\n";
    
  }
  public virtual void PrintStatsCivil()
  {
    soldierText.text = myName + "\n";
    soldierText.text += Trl.Get("tHP") + "\n\n";
	soldierText.text += Trl.Get("tCantDie") + "\n";
    int d = (int) HP;
    soldierTextData.text = "\n" + d + "\n\n\n";
    
  }
  
  /// <summary>
  /// The ring appears only for a living soldier. It is scaled to the firing range, or to 100 for
  /// decoys and civilians, and the menu is refilled each time it is selected.
  /// </summary>
  public virtual void Select(bool v)
  {
    selection.SetActive(v && isAlive);
    if(v)
    {
      float r = GetRange();
      if(IsDecoy()||IsCivil()) r = 100;
      selection.transform.localScale = new Vector3(r, r, r);
      soldierMenu.SetGrenade(grenades[0]);
      soldierMenu.SetMolotov(grenades[1]);
      soldierMenu.SetDynamite(grenades[2]);
      soldierMenu.SetAccuracy(GetUpgradePrice());
      PrintStats();
         
    }
  }
  
  /// <summary>
  /// True below 80% of the effective maximum; decoys never need healing.
  /// </summary>
  public virtual bool NeedHeal()
  {
    if(IsDecoy()) return false;
    return HP < 0.8f * maxHP * GetHPMul();
  }
    
  public virtual void Heal()
  {
    HP = maxHP * GetHPMul();
    UpdateInfo();
  }
  
  public virtual void Restart()
  {
    // Refills only upward, so counts above the maximum gained from boxes are kept.
    for(int i = 0; i < grenades.Length; i++) if(grenades[i] < maxGrenades[i]) grenades[i] = maxGrenades[i];
    Heal();
    anim.CrossFade(animIdle, 0.2f);
    if(selection.activeSelf)
    {
      soldierMenu.SetGrenade(grenades[0]);
      soldierMenu.SetMolotov(grenades[1]);
      soldierMenu.SetDynamite(grenades[2]);
      PrintStats();
    }
    
  }
  
  
  
  public virtual void Stop()
  {
    if(!isAlive) return;
    
    agent.Stop();
    anim.CrossFade(animIdle, 0.2f);

    state = STATE_IDLE;

    // The idle facing target sits one unit ahead, at ground height.
    target = transform.position + transform.forward;
    target.y = 0;
  }
 
 /// <summary>
 /// The agent runs at twice speed, and the run clip plays at speed/2.8, so speed 3 plays it at
 /// about 1.07.
 /// </summary>
 public virtual void Move()
  {
    state = STATE_RUN;
    agent.speed = speed * 2;
    agent.SetDestination(target);
    anim.CrossFade(animRun, 0.3f);
    anim[animRun].speed = speed / 2.8f;
  }
  
  public virtual bool IsAlive()
  {
    return isAlive;
  }
  
  /// <summary>
  /// Once a second, checks whether the reward box lies within 2 units (squared distance below 4),
  /// claims it and grants its contents.
  /// </summary>
  public virtual System.Collections.IEnumerator CheckRewardBox()
  {
    while(true)
    {
      if(!isAlive) yield break;
      
      if(RewardManager.alive)
      if(Vector3.SqrMagnitude(RewardManager.myPos - transform.position) < 4)
      {
          RewardManager.Found();
          FoundBox();
      }
      yield return new WaitForSeconds(1);
    }
    
  }
  
  public virtual void Update()
  {
    if(!isAlive) return;
    if(setupSoldier[type].decoy)
    {
		// Every 1.5 seconds a decoy snaps back if it drifted more than 0.2 units, measured in 3D.
		if(resetPosTime < Time.time && spot)
		{
			resetPosTime = Time.time + 1.5f;
			Vector3 dif = transform.position - spot.transform.position;
			if(Vector3.SqrMagnitude(dif) > 0.04f) transform.position = spot.transform.position;
		}
    }
    else
    {
		if(selection.activeSelf && state == STATE_RUN)
		{
			// Keeps the ring's world yaw at 0 while the body turns.
			Vector3 vv = selection.transform.eulerAngles;
			vv.y = 0;
			selection.transform.eulerAngles = vv;
		}
      
      if(state == STATE_IDLE)
      {
		// An idle soldier snaps back if it drifted more than about 0.35 units horizontally
		// (squared distance 0.125).
		if(resetPosTime < Time.time && spot)
		{
			resetPosTime = Time.time + 1.5f;
			Vector3 dif = transform.position - spot.transform.position;
			dif.y = 0;
			if(Vector3.SqrMagnitude(dif) > 0.125f) transform.position = spot.transform.position;
		}
      
        // Target search order: missile types, then bird hunters, then melee or electro guns, which
        // take ground monsters only, then the nearest monster. With no target, the search retries
        // after 0.5 seconds.
        if(time < Time.time && gun)
        {
        if(setupSoldier[type].missile) pTarget = monsterScript.FindTargetForBazooka(transform.position, GetRange(), 8.0f);
        else if(setupSoldier[type].birdHunter)  pTarget = monsterScript.GetNearestBirdOrMonster(transform.position, GetRange());
        else if(gun.melee || gun.electro || setupSoldier[type].missile) pTarget = monsterScript.GetNearestMonsterGround(transform.position, GetRange());
        else pTarget = monsterScript.GetNearestMonster(transform.position, GetRange());
      
          // StartCoroutine runs Shoot up to its first yield, so state is already STATE_SHOOT on
          // return and no second shot starts on the next frame.
          if(pTarget != null) StartCoroutine (Shoot(pTarget));
          else time = Time.time + 0.5f;
        }
      }
      else if(state == STATE_RUN)
      {
      // A run ends only within 1 unit of the spot, horizontally.
      Vector3 v2 = transform.position - spot.transform.position;
      v2.y = 0;
      if(Vector3.SqrMagnitude(v2) < 1.0f)
      {
        Stop();
		if(selection.activeSelf) Select(true);
		// After arriving, the snap-back waits 1.5 seconds and the first target search waits 0.1
		// seconds.
		resetPosTime = Time.time + 1.5f;
        time = Time.time + 0.1f;
      }
      }
    }
    
  }
  
  /// <summary>
  /// A 1.2 second sequence. If Move, Stop or Die changes state during any wait, the coroutine exits
  /// without returning to idle.
  /// </summary>
  public virtual System.Collections.IEnumerator Reload()
  {
    state = STATE_RELOAD;
    gun.Reload();
    anim.CrossFade(animReload, 0.15f);
    
    yield return new WaitForSeconds(0.4f);
    if(state != STATE_RELOAD) yield break;
    
    StartCoroutine (PlayAudioReload());
    
    yield return new WaitForSeconds(0.6f);
    if(state != STATE_RELOAD) yield break;
    
    anim.CrossFade(animAim, 0.2f);

    yield return new WaitForSeconds(0.2f);
    if(state != STATE_RELOAD) yield break;
    
    state = STATE_IDLE;
  }

  
  /// <summary>
  /// Turns toward the target, fires through one of three damage paths, then either reloads or
  /// returns to idle.
  /// </summary>
  public virtual System.Collections.IEnumerator Shoot(GameObject pTarget)
  {
    if(!isAlive) yield break;
    if(!gun) yield break;
    if(pTarget == null) yield break;

    state = STATE_SHOOT;

    anim.CrossFade(animAim, 0.2f);

    // Squared distance over 49 measures the gap against 7 units: at 7 units or more the factor is
    // 1, and at 3.5 units it is 0.4 + 0.25*0.6 = 0.55. Close targets therefore shorten the wait
    // before the next shot.
    float ratioMul;
    if(gun.melee) ratioMul = 1.0f;
    else
    {
      float v2 = Vector3.SqrMagnitude(transform.position - pTarget.transform.position)/49;
      ratioMul = Mathf.Min(0.4f + v2 *0.6f, 1);
    }
    
    
    // The next search time is delay * level factor * distance factor, with ±10% jitter.
    time = Time.time + gun.delay * GetRatioMul() * ratioMul * Random.Range(0.9f, 1.1f);

    float dot = 1;
    float dotF = -1;
    // Turning continues until the target is in front (dotF ≥ 0) and within about 5° of forward
    // (|dot| ≤ 0.09).
    while(Mathf.Abs(dot) > 0.09f || dotF < 0)
    {
      yield return null;
      if(state != STATE_SHOOT) yield break;

      // If the target is destroyed, the loop breaks and the null check below ends the coroutine.
      if(!pTarget)
      {
        state = STATE_IDLE;
        break;
      }
      target = pTarget.transform.position;
      Vector3 v = target - transform.position;
      v.y = 0;
      
      Vector3 dir = Vector3.Normalize(v);
      dotF = Vector3.Dot(dir, transform.forward);

      float dt = Time.deltaTime;
      // Long frames are split into steps of at most 0.06 s so the turn does not overshoot. Each
      // step turns by dot*600*dt degrees, so dot 0.5 over 0.02 s turns 6°, and the sign of dot
      // picks the direction.
      int iter = (int) (1 + dt / 0.06f);
      dt /= iter;
      for(int i = 0; i < iter; i++)
      {
        dot = Vector3.Dot(dir, transform.right);
        float a = transform.localEulerAngles.y + dot * dt*600;
        Vector3 b = transform.localEulerAngles; b.y = a;
        transform.localEulerAngles = b;
      }
      if(selection.activeSelf)
      {
        Vector3 vv = selection.transform.eulerAngles;
        vv.y = 0;
        selection.transform.eulerAngles = vv;
      }
    }

    // Civilians aim but never fire.
    if(pTarget == null || IsCivil())
    {
      state = STATE_IDLE;
      yield break;
    }
    
    anim[animFire].time = 0;
    anim.Play(animFire);

    // Damage waits gun.shootDelay after the fire clip starts, and the state and target are checked
    // again afterwards.
    if(gun.shootDelay > 0)
    yield return new WaitForSeconds(gun.shootDelay);
    
    if(state != STATE_SHOOT) yield break;
 
    if(pTarget == null)
    {
      state = STATE_IDLE;
      yield break;
    }
    
    // Electro guns chain through MonsterScript; missile types spawn a Missile aimed 1 unit above
    // the target; every other gun deals damage directly.
    if(gun.electro) monsterScript.ElectroChain(gun.fire.transform.position, pTarget, 4.0f, gun.missileFake, GetMaxDamage());
    else if(setupSoldier[type].missile)
    {
	  GameObject go = (GameObject) Instantiate(setupSoldier[type].missile, gun.missileFake.transform.position, gun.missileFake.transform.rotation);

	  if(go)
	  {
	  Missile missile = (Missile) go.GetComponent(typeof(Missile));
          missile.SetData(pTarget.transform.position + Vector3.up, monsterScript, GetMaxDamage());
      }
    }
    else 
    {
      int damage;
      if(gun.accuracy > 0.99f) damage = GetMaxDamage();
      else
      {
        // Falloff uses r = d²/range². Damage = max * (acc + (1-r)(1-acc)). Example: range 10 at
        // distance 5 gives r = 0.25, and with acc 0.5 that is 0.875 * max. At the edge of range it
        // equals GetMinDamage.
        float r = GetRange();
        r = Vector3.SqrMagnitude(transform.position - pTarget.transform.position)/(r*r);
        damage = (int) (GetMaxDamage() * (gun.accuracy + (1-r)*(1-gun.accuracy)));
      }
      
      // Area guns hit around a point one gun-forward step short of the target. Otherwise Hit
      // receives the soldier's x,z and the damage in w.
      if(gun.hitRange > 0)
      monsterScript.HitMonster(pTarget.transform.position - gun.transform.forward, gun.hitRange, damage);
      else pTarget.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, damage));
    }
    
    
    //wyrzucanie grenade 
    
    if(M16grenadeMul > 0 && setupSoldier[type].grenadePrefab && shootsCount > setupSoldier[type].grenadeDelay && Vector3.SqrMagnitude(transform.position - pTarget.transform.position) > 16)
    {
      // A grenade replaces the gun's own shot effect once the counter passes grenadeDelay and the
      // target is more than 4 units away. The damage above was still dealt, and the counter
      // restarts at 0 to 4.
      shootsCount = Random.Range(0,5);
    
      GameObject go = (GameObject) Instantiate(setupSoldier[type].grenadePrefab, gun.transform.position, gun.transform.rotation);
      if(go)
      {
      Missile missile = (Missile) go.GetComponent(typeof(Missile));
      missile.SetData(pTarget.transform.position + Vector3.up, monsterScript, GetMaxDamage()*M16grenadeMul);
      }
    }
    else
    {
      // Runs the gun's own shot routine and counts the shot toward the next grenade.
      StartCoroutine (gun.Shoot());
      shootsCount++;
    }
    
    
    yield return new WaitForSeconds(0.2f);
    if(state != STATE_SHOOT) yield break;

    // An empty magazine triggers Reload only for guns with a finite maxRounds; maxRounds 0 never
    // reloads.
    if(gun.rounds < 1)
    if(gun.maxRounds > 0)
    {
      StartCoroutine (Reload());
      yield break;
    }
    
    
    // Back in idle, Update can pick the next target once `time` passes. If still idle a second
    // later, the soldier returns to the aim pose.
    state = STATE_IDLE;

    yield return new WaitForSeconds(1);
    if(state != STATE_IDLE) yield break;
    anim.CrossFade(animAim, 0.5f);
  }
  
  public virtual NavMeshAgent GetAgent()
  {
    return agent;
  }
  
}
