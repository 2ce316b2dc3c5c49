/// <summary>
/// Flies a combat drone at a fixed height inside a rectangle spanned by the objects tagged Spot,
/// and attacks targets supplied by the MonsterScript on the Team object. InitDrone sets the height,
/// bounds, ranges and home. Start enables Update only after a one-second wait, once it has found
/// Team and read the upgrade keys. Each frame Update steers toward the target and either closes in
/// or fires. It then applies damped velocity plus a constant drift and clamps the drone to the
/// bounds. FindBetterTarget runs alongside as a coroutine that swaps in nearby monster towers.
/// </summary>
[System.Serializable]
public class Drone : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject firePrefab;
	public UnityEngine.GameObject rocketPrefab;
	public UnityEngine.Transform[] barrel;
	public float range = 8;
	public float damage = 1000;
	public float rocketDamage = 1000;
	public float speed = 10;
	public float shootDelay = 0.5f;
	/// <summary>
	/// Shared gate for Fire and FindTarget: neither acts while this lies in the future, and
	/// FindTarget pushes it shootDelay ahead, so shots come at least shootDelay apart.
	/// </summary>
	private float time = 0;
	private float rocketTime = 0;
	private MonsterScript monsterScript;
	private bool init = false;
	/// <summary>
	/// Once InitDrone runs, these hold squared distances, compared against sqrMagnitude in Update.
	/// </summary>
	private float minRange = 1;
	private float maxRange = 10;
	public UnityEngine.GameObject pTarget;
	public UnityEngine.Vector3 vSpeed = UnityEngine.Vector3.zero;
	public UnityEngine.Vector3 vDrift = UnityEngine.Vector3.zero;
	private bool hasRocket;
	private float myVolume = 1;
	public float heigth = 4;
	/// <summary>
	/// Bounds on the ground plane: x holds world x and y holds world z.
	/// </summary>
	public UnityEngine.Vector2 min = UnityEngine.Vector2.zero;
	public UnityEngine.Vector2 max = UnityEngine.Vector2.zero;
	public UnityEngine.Vector3 center = UnityEngine.Vector3.zero;
	public UnityEngine.Vector3 home = UnityEngine.Vector3.zero;

	public virtual System.Collections.IEnumerator Start() 
	{
		if (audio)
			myVolume = audio.volume;

		yield return new UnityEngine.WaitForSeconds(1);

		UnityEngine.GameObject go = UnityEngine.GameObject.Find("Team");
		monsterScript = (MonsterScript)go.GetComponent(typeof(MonsterScript));

		init = true;

		//upgrades
		if (UnityEngine.PlayerPrefs.HasKey("Upgrade210"))
			hasRocket = true;

		if (UnityEngine.PlayerPrefs.HasKey("Upgrade212"))			
			rocketDamage = 3000;
		else if (UnityEngine.PlayerPrefs.HasKey("Upgrade211"))
			rocketDamage = 2000;
		else
			rocketDamage = 1000;


		if (UnityEngine.PlayerPrefs.HasKey("Upgrade214"))			
			damage = 2000;
		else if (UnityEngine.PlayerPrefs.HasKey("Upgrade213"))
			damage = 1500;
		else
			damage = 1000;


		StartCoroutine_Auto(FindBetterTarget());
	}

	public virtual void InitDrone(float h)
	{
		heigth = h;
		UnityEngine.Vector3 p = transform.position;
		p.y = h;
		transform.position = p;


		CreateBoundaries();

		home = center;
		// Home is offset from center along z by seven units per height step away from 5, e.g.
		// height 4 gives an offset of -7, so drones at different heights keep different posts.
		home.z += (h-5)*7;

		// With range 8 the drone fires within 8 units (64 squared) and backs off inside 4 units
		// (16 squared).
		maxRange = range*range;
		minRange = 16;

		time = UnityEngine.Time.time;
		// The first rocket is held back for 10 seconds after setup.
		rocketTime = UnityEngine.Time.time + 10;

		// Turns 90 degrees per unit of height, and the drift then follows that heading at a
		// quarter unit per second.
		transform.Rotate(0, h*90, 0);
		vDrift = transform.forward/4;
		transform.position = home;

		UnityEngine.Vector3 pos = transform.position;
		pos.y = heigth;
		transform.position = pos;
	}

	public virtual void FindTarget()
	{
		if (time > UnityEngine.Time.time)
			return;

		//Need to find the most closer
		pTarget = monsterScript.GetZombieInRange(transform.position, range);

		// With no zombie in range, fall back to the monster tower nearest home, searching three
		// times the range.
		if (!pTarget)
			pTarget = monsterScript.GetNearestMonsterTower(home, range*3);

		time = UnityEngine.Time.time + shootDelay;
	}

	public virtual System.Collections.IEnumerator FindBetterTarget()
	{
		while (true)
		{
			if (pTarget)
			{
				// While any target is held, a monster tower within range of the drone's current
				// spot replaces it; this is checked every 1.1 seconds.
				UnityEngine.GameObject go2 = monsterScript.GetNearestMonsterTower(transform.position, range);
				if (go2)
					pTarget = go2;
			}
			yield return new UnityEngine.WaitForSeconds(1.1f);
		}
	}

	public virtual void MoveToTarget(UnityEngine.Vector3 v)
	{
		// Adds acceleration only; the damping and position step in Update turn it into motion.
		vSpeed += UnityEngine.Vector3.Normalize(v)*speed*UnityEngine.Time.deltaTime;
	}

	public virtual void Fire()
	{		
		if (time > UnityEngine.Time.time)
			return;

		//sound
		audio.volume = myVolume*MUI_data.GetFloat(1);
		if (MUI_data.Get(1))
			audio.Play();

		// The Vector4 carries the shooter's x and z, with the damage in w.
		pTarget.SendMessage("Hit", new UnityEngine.Vector4(transform.position.x, 0, transform.position.z, damage));

		for (int i = 0; i < barrel.Length; i++)
		{		
			UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(firePrefab, barrel[i].position, barrel[i].rotation);
			go.transform.parent = transform;
		}

		// Cleared after each shot so the FindTarget call that follows in Update picks the next
		// target.
		pTarget = null;
	}

	public virtual void FireRocket()
	{
		if (!hasRocket)
			return;

		if (rocketTime < UnityEngine.Time.time)
		{
			// After the first rocket, rockets repeat at most every 7 seconds, aimed one unit above
			// the target.
			rocketTime = UnityEngine.Time.time + 7;
			UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(rocketPrefab, barrel[0].position, barrel[0].rotation);
			if (go)
			{			
				Missile m = (Missile)go.GetComponent(typeof(Missile));
				m.SetData(pTarget.transform.position + UnityEngine.Vector3.up, monsterScript, rocketDamage);
			}
		}
	}

	public virtual void Update ()
	{
		if (!init)
			return;

		if (pTarget)
		{
			UnityEngine.Vector3 v = pTarget.transform.position - transform.position;
			v.y = 0;

			// The dot product with the right vector is positive when the target lies to the right;
			// turning is capped at 3 degrees per frame.
			float dot = UnityEngine.Mathf.Clamp(UnityEngine.Vector3.Dot(transform.right, v), -3, 3);
			transform.Rotate(0, dot, 0);

			float dist = v.sqrMagnitude;

			if (dist > maxRange)//go to target
			{
				MoveToTarget(v);		
			}
			else//fire and fly away
			{
				FireRocket();
				Fire();
				FindTarget();

				if (dist < minRange)
				{
					MoveToTarget(-v);
				}
			}
		}
		else
		{
			FindTarget();

			if (pTarget == null)
				MoveToTarget(home - transform.position);
		}

		// Velocity loses deltaTime's share of itself each frame, e.g. 2% at deltaTime 0.02, so it
		// settles when no thrust is added.
		vSpeed -= vSpeed*UnityEngine.Time.deltaTime;
		transform.position += (vSpeed + vDrift)*UnityEngine.Time.deltaTime;

		Clamp();

		UnityEngine.Vector3 pos = transform.position;
		// Clamp and the drift leave y alone, but this pins the height again after every move.
		pos.y = heigth;
		transform.position = pos;
	}

	public virtual void CreateBoundaries()
	{
		UnityEngine.GameObject[] goLights = UnityEngine.GameObject.FindGameObjectsWithTag("Spot");

		UnityEngine.Vector3 pos = goLights[0].transform.position;
		min.x = max.x = pos.x;
		min.y = max.y = pos.z;

		foreach (UnityEngine.GameObject ua in goLights)
		{
			pos = ua.transform.position;
			if (pos.x < min.x)
				min.x = pos.x;
			if (pos.x > max.x)
				max.x = pos.x;
			if (pos.z < min.y)
				min.y = pos.z;
			if (pos.z > max.y)
				max.y = pos.z;
		}
		// A z extent narrower than 10 is widened by 5 on each side, e.g. 0..4 becomes -5..9.
		if (max.y-min.y < 10)	
		{
			min.y -= 5;
			max.y += 5;
		}

		center = new UnityEngine.Vector3((min.x+max.x)/2, 0, (min.y+max.y)/2);
	}

	public virtual void Clamp()
	{
		UnityEngine.Vector3 pos = transform.position;
		pos.x = UnityEngine.Mathf.Clamp(transform.position.x, min.x, max.x);
		transform.position = pos;

		pos = transform.position;
		pos.z = UnityEngine.Mathf.Clamp(transform.position.z, min.y, max.y);
		transform.position = pos;
	}
}
