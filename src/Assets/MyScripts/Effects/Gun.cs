/// <summary>
/// Holds a weapon's stats and plays its shot effects. Awake folds owned upgrades into damage, range
/// and magazine size, then fills the magazine. Shoot is a coroutine and must be started with
/// StartCoroutine. It plays sound and muzzle particles, spends a round and hides the missile model
/// for two seconds. For a chainsaw, Shoot boosts volume and pitch, and Update lets both decay until
/// the sound stops.
/// </summary>
[System.Serializable]
public class Gun : UnityEngine.MonoBehaviour
{
	public string gunName = "Pistol";
	public float delay = 0.9f;
	public float damage = 50;
	public float range = 15;
	public float accuracy;
	public int maxRounds = 6;//-1 for inf ammo
	public UnityEngine.GameObject fire;
	public UnityEngine.GameObject prt;
	public UnityEngine.GameObject fire2;
	public float shootDelay = 0;
	public bool chainsaw;
	public bool melee;
	public bool shotgun;
	public bool electro;
	public bool napalm;
	public UnityEngine.GameObject missileFake;
	public float hitRange;

	public float myVolume = 1;
	private float volume = 1;
	private float pitch = 1;
	public int rounds = 6;

	public static float DamMul()
	{
		float dam = 1.0f;

		// The checks run from the top tier down, so only the highest owned multiplier applies.
		if (UpgradeManager.Has(161)) 
			dam = 2.0f;
		else if (UpgradeManager.Has(158)) 
			dam = 1.7f;
		else if (UpgradeManager.Has(54)) 
			dam = 1.5f;
		else if (UpgradeManager.Has(53)) 
			dam = 1.35f;
		else if (UpgradeManager.Has(52)) 
			dam = 1.2f;
		else if (UpgradeManager.Has(51)) 
			dam = 1.1f;

		return dam;	
	}

	public static float DamMulFlamethrower()
	{
		float dam = 1.0f;

		if (UpgradeManager.Has(154)) 
			dam = 5;	
		else if (UpgradeManager.Has(153)) 
			dam = 4;	
		else if (UpgradeManager.Has(152)) 
			dam = 3;
		else if (UpgradeManager.Has(151)) 
			dam = 2;

		return dam;	
	}

	public static int RangeAdd()
	{
		int r = 0;

		if (UpgradeManager.Has(64))
			r = 4;
		else if (UpgradeManager.Has(63))
			r = 3;
		else if (UpgradeManager.Has(62))
			r = 2;
		else if (UpgradeManager.Has(61))
			r = 1;

		return r;
	}

	public static float RangeChainsaw() 
	{
		return UpgradeManager.Has(20) ? 3.3f : 2.5f;
	}

	public virtual void Awake()
	{
		if (fire)
			fire.SetActive(false);

		if (audio)
			myVolume = audio.volume;

		damage *= DamMul();

		// Chainsaw range is replaced outright, other non-melee weapons gain the upgrade bonus, and
		// melee weapons keep their set range.
		if (chainsaw)
			range = RangeChainsaw();
		else if (!melee)
			range += RangeAdd();

		// Weapons with zero or negative maxRounds get no magazine bonus.
		if (maxRounds > 0)
		{		
			if (UpgradeManager.Has(227))
				maxRounds += 3;
			else if (UpgradeManager.Has(226))
				maxRounds += 2;
			else if (UpgradeManager.Has(225))
				maxRounds += 1;
		}
		
		// Runs after the bonus so the starting magazine is full at the upgraded size.
		Reload();
	}
	
	public virtual System.Collections.IEnumerator Shoot() 
	{		
		if (chainsaw)
		{
			// Values above 1 give the sound a hold: Update subtracts from them but caps each at 1,
			// so volume stays full for 0.5 seconds and pitch for 0.8 seconds.
			volume = 1.5f;
			pitch = 1.2f;
			if (audio && !audio.isPlaying)
			{
				audio.volume = MUI_data.GetFloat(1);

				if (MUI_data.Get(1))
					audio.Play();		
			}
		}
		else if (MUI_data.Get(1) && audio)
		{
			audio.volume = MUI_data.GetFloat(1)*myVolume;

			audio.Play();	
		}
	
		if (fire && prt)
		{
			UnityEngine.Object.Instantiate(prt, fire.transform.position, fire.transform.rotation);		
			if (fire2)
				UnityEngine.Object.Instantiate(prt, fire2.transform.position, fire2.transform.rotation);
		}
	
		if (maxRounds > 0)
			if (rounds > 0)
				rounds--;
	
		if (missileFake) 
			missileFake.SetActive(false);
	
		yield return new UnityEngine.WaitForSeconds(2);
	
		if (missileFake) 
			missileFake.SetActive(true);
	}
	
	public virtual void Reload()
	{
		rounds = maxRounds;
	}
	
	public virtual void Update() 
	{
		if (chainsaw && audio && audio.isPlaying)
		{
			volume -= UnityEngine.Time.deltaTime;
			
			// Starting from 1.5, volume falls below 0.1 after 1.4 seconds without another Shoot
			// call, and the sound stops.
			if (volume < 0.1f)
				audio.Stop();
			else
			{
				pitch -= UnityEngine.Time.deltaTime/4;
				
				audio.volume = UnityEngine.Mathf.Min(1, volume)*MUI_data.GetFloat(1);
				audio.pitch = UnityEngine.Mathf.Min(1, pitch);
			}
		}
	}
}
