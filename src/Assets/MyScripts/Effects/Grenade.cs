/// <summary>
/// Flies a projectile along an arc from its spawn point to a target position, then explodes,
/// spawning particles and sound and passing area damage to a MonsterScript. Awake takes damage from
/// the upgradeable type via GetDamage, and SetLevel or SetDamage can replace it afterward. A caller
/// must supply the MonsterScript through SetMonsterScript and start the flight with SetTarget or
/// SetTargetGO; until then Update does nothing.
/// </summary>
[System.Serializable]
public class Grenade : UnityEngine.MonoBehaviour
{
	private float damage = 100;
	public float damageRange = 10;
	public float speed = 7;
	public UnityEngine.GameObject explPrefab;//particles
	public UnityEngine.GameObject sfxPrefab;

	public int upgradeable = 0;//if >0 type for get damage
	public float explOffset = 0;//for high airRockets	
	public bool setFire = false;

	private bool fly = false;
	private UnityEngine.Vector3 endPos = UnityEngine.Vector3.zero;
	private UnityEngine.Vector3 startPos = UnityEngine.Vector3.zero;
	private UnityEngine.Vector3 velocity = UnityEngine.Vector3.zero;
    private float time;
	private float flyTime;
	private float height;
	private MonsterScript monsterScript;
	private int level;
	private UnityEngine.GameObject targetGO;

	public virtual void Awake()
	{
		damage = GetDamage(upgradeable);		
	}

	public static int GetDamage(int type, int lev)
    {
		// Scales base damage by a quarter per level and truncates to int, e.g. base 200 at level 2
		// gives 200*1.5 = 300.
		return (int)(GetDamage(type)*(1+lev*0.25f));
    }

	public static int GetDamage(int type)
	{
		int dam;

		switch (type)
		{
			//weapons
		case 1://PRO
			// The checks run from the top tier down, so only the highest upgrade tier found
			// applies.
			if (UnityEngine.PlayerPrefs.HasKey("Upgrade159"))
				dam = 2000;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade37"))
				dam = 1200;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade36"))
				dam = 700;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade34"))
				dam = 400;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade33"))
				dam = 300;
			else
				dam = 200;
			break;
		case 2://*4 + PRO
			if (UnityEngine.PlayerPrefs.HasKey("Upgrade160"))
				dam = 3000;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade124"))
				dam = 2000;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade123"))
				dam = 1300;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade122"))
				dam = 800;
			else if (UnityEngine.PlayerPrefs.HasKey("Upgrade121"))
				dam = 500;
			else
				dam = 300;
			break;
		case 3://chainsaw
			dam = 30;
			break;
		case 4://Taser
			dam = 10;
			break;
		case 5://Flamethrower
		    dam = (UnityEngine.PlayerPrefs.HasKey("Upgrade50") ? 2000 : (UnityEngine.PlayerPrefs.HasKey("Upgrade49") ? 1500 : (UnityEngine.PlayerPrefs.HasKey("Upgrade48") ? 1000 : 500)));//flame
			break;
		default:
			dam = 10;
			break;
		}

		return dam;
	}

	public virtual void SetLevel(int i)
	{
		level = i;//bonus damage
		
		damage = GetDamage(upgradeable, level);

		if (UnityEngine.Debug.isDebugBuild)
            UnityEngine.Debug.Log("******** Grenade setLevel: "+level+"  dam "+damage);
	}

	public virtual void SetTarget(UnityEngine.Vector3 target)
	{
		endPos = target;
		startPos = transform.position;

		fly = true;
	    float dist = UnityEngine.Vector3.Distance(startPos, endPos);
		// The arc peak is a sixth of the distance and the flight time is distance over speed, e.g.
		// 12 units at speed 7 gives height 2 and about 1.71 seconds.
		height = dist/6;
		flyTime = dist/speed;
		time = 0;

		velocity = UnityEngine.Vector3.Normalize(endPos - startPos)*speed;
		// Horizontal velocity only; Update computes y from the sine arc separately.
		velocity.y = 0;
	}

	public virtual void SetTargetGO(UnityEngine.GameObject go)
	{
		targetGO = go;	
		SetTarget(go.transform.position);
	}

	public virtual void SetDamage(float d)
	{
		damage = d;
	}

	public virtual void SetMonsterScript(MonsterScript imonsterScript)
	{
		monsterScript = imonsterScript;
	}

	public virtual void Bum()
	{
		//particles
		UnityEngine.Vector3 p = endPos;		
		// The explosion effect is placed at the target point, while the damage below is centered
		// on the grenade's current position at ground level.
		p.y = 0.2f + explOffset;
		
		if (explPrefab)
			UnityEngine.Object.Instantiate(explPrefab, p, UnityEngine.Quaternion.identity);

		if (sfxPrefab && MUI_data.Get(1))
		{
			UnityEngine.GameObject sfx = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(sfxPrefab, p, UnityEngine.Quaternion.identity);
			UnityEngine.Object.Destroy(sfx, 4);
		}

		UnityEngine.Vector3 v = transform.position;
	    v.y = 0;
		
		//damage
		if (monsterScript)
		{			
			if (setFire)
				monsterScript.SetFireMonster(v, damageRange, damage); 

			// Types 1 and 2 pass their damage to HitMonster negated; every other type passes it
			// unchanged.
			if (upgradeable == 1 || upgradeable == 2)//flash and rii
				monsterScript.HitMonster(v, damageRange, -damage);
			else
				monsterScript.HitMonster(v, damageRange, damage);
		}

		if (targetGO)//for balista
			targetGO.SendMessage("Hit", new UnityEngine.Vector4(0, 0, 0, damage));

		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void Update()
	{
		if (fly)	
		{
			time += UnityEngine.Time.deltaTime;
		    if (time > flyTime)
			{
			    Bum();			
			}
			else
			{		
			    transform.position = startPos + velocity*time;				
			    // The sine of pi times the fraction of flight time elapsed lifts the grenade to
			    // full height at the midpoint and brings it back to start height at the end.
			    float y = startPos.y + UnityEngine.Mathf.Sin(3.14f*time/flyTime)*height;
			    UnityEngine.Vector3 p = transform.position;
				p.y = y;
				transform.position = p;

			    transform.LookAt(endPos);

			    // Dropping below ground ends the flight early.
			    if (transform.position.y < 0)			
				    Bum();       
		    }
		}
	}
}
