/*
 * Runs one spawned zombie from spawn to removal. Start picks a boss, spitter or ordinary variant
 * from mission settings and the shared createBoss counter, instantiates its model as a child,
 * scales HP, damage, attack range and speed, and registers with the Team object's MonsterScript.
 * Each frame Update counts down stateChangerCD, runs AI and ChangeState unless the zombie is in
 * dying state 3 or 7, then StateMachine plays the animation for zombieState. Hit, SetFire, Feed
 * and GetUp are public entry points that change HP or state. Die deregisters the zombie, and
 * StateMachine then sinks the body and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ZombieBasicBehavior : MonoBehaviour
{
	[NonSerialized]
	public static int createBoss;
	/// <summary>
	/// State code read by every method: 0 idle, 1, 2, 5, 12 and 14 moving (equal to moveType), 3
	/// and 7 dying, 4 begin crawl, 6 stand up, 8 and 9 hit, 10 and 11 attack, 22 to 24 eating.
	/// </summary>
	public int zombieState;
	/// <summary>
	/// Counts down in Update; ChangeState only acts once it drops below zero.
	/// </summary>
	public float stateChangerCD;
	public float rndNr;
	public GameObject blood;
	public int HP = 120;
	public GameObject Zombie;
	public GameObject[] createThis;
	public GameObject[] bossPrefab;
	public GameObject[] spitterPrefab;
	public GameObject firePrefab;
	public Shader frozenShader;
	/// <summary>
	/// Compared against squared distance, so 4 means 2 units, 9 means 3, 36 means 6, 64 means 8 and
	/// 144 means 12.
	/// </summary>
	private int range = 4;
	private int maxHP;
	private NavMeshAgent agent;
	private GameObject pTarget;
	private GameObject pShadow;
	private MonsterScript monsterScript;
	private TeamManager team;
	private bool immune = true;
	private float attackTime;
	/// <summary>
	/// The zombieState AI sets when chasing; 5 marks a crawler, which takes a third of the damage
	/// and does not turn toward hits.
	/// </summary>
	private float moveType;
	/// <summary>
	/// Throttle for AI, decremented by frame time; AI returns until it reaches zero.
	/// </summary>
	private float delay;
	/// <summary>
	/// Last destination; Vector3.up is written when the target is dropped.
	/// </summary>
	private Vector3 targetPos = Vector3.zero;
	private float damage = 10f;
	private SoldierInfo info;
	private bool boss;
	private bool spitter;
	private GameObject fire;
	private Transform _transform;
	public bool givecash = true;
	public GameObject grenadePrefab;
	private int fireDamage = 10;
	public virtual IEnumerator Start()
	{
		_transform = transform;
		HP = MissionManager.GetZombieHP();
		agent = (NavMeshAgent)GetComponent(typeof(NavMeshAgent));
		agent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		attackTime = Time.time + 2f;
		stateChangerCD = 1f;
		zombieState = 0;
		if (MissionManager.OneEnemyType())
		{
			rndNr = MissionManager.GetEnemyType() - 1;
		}
		else
		{
			int enemyType = MissionManager.GetEnemyType();
			int enemyMinType = MissionManager.GetEnemyMinType();
			// Integer Random.Range excludes the upper bound, giving 0 to enemyType-1. With
			// enemyType 4 and min type 1, a roll of 0 becomes 2.
			rndNr = UnityEngine.Random.Range(0, enemyType);
			if (rndNr < enemyMinType)
			{
				rndNr = 2;
			}
		}
		float speedMax = 1.3f;
		float speedMin = 0.65f;
		damage = MissionManager.GetZombieDamage();
		if (createBoss > 0)
		{
			createBoss--;
			// Example: createBoss 4 becomes 3, and with two boss prefabs 3 % 2 gives kind 1.
			// Before wave 20 the kind is forced to 0.
			int bossType = createBoss % bossPrefab.Length;
			if (MissionManager.wave < 20)
			{
				bossType = 0;
			}
			boss = true;
			moveType = 1;
			agent.speed = 1f;
			speedMin = 0.65f;
			speedMax = 1f;
			Zombie = (GameObject)Instantiate(bossPrefab[bossType], _transform.position, _transform.rotation);
			if (bossType == 1)
			{
				damage *= 2;
				// Multiplies the mission HP, so with 120 this boss starts at 4200.
				HP *= 35;
				spitter = true;
				range = 64;
			}
			else
			{
				range = 9;
				damage *= 3;
				HP *= 50;
			}
			maxHP = HP;
			// Only bosses get the overhead info bar; UpdateInfo returns early when info is unset.
			GameObject infoGO = (GameObject)Instantiate(Resources.Load("SoldierInfo"), transform.position, Quaternion.identity);
			infoGO.transform.parent = transform;
			Vector3 localPosition = infoGO.transform.localPosition;
			localPosition.y = 1f;
			infoGO.transform.localPosition = localPosition;
			info = (SoldierInfo)infoGO.GetComponent(typeof(SoldierInfo));
			UpdateInfo();
		}
		else if (rndNr > 4f)
		{
			int kind = UnityEngine.Random.Range(0, spitterPrefab.Length);
			if (kind == 0)
			{
				damage *= 0.8f;
				spitter = true;
				range = 144;
				// Cast truncates: 120 * 0.2 gives 24 HP.
				HP = (int)(HP * 0.2f);
			}
			else
			{
				spitter = true;
				range = 36;
				HP = (int)(HP * 0.3f);
			}
			moveType = 14;
			agent.speed = 6.5f;
			speedMin = 0.65f;
			speedMax = 0.7f;
			Zombie = (GameObject)Instantiate(spitterPrefab[kind], _transform.position, _transform.rotation);
			maxHP = HP;
		}
		else
		{
			// The cast drops the fraction; 4 falls to default as a runner.
			switch ((int)rndNr)
			{
			case 0:
				moveType = 1;
				agent.speed = 1f;
				speedMin = 0.65f;
				speedMax = 1f;
				break;
			case 1:
				moveType = 2;
				agent.speed = 1f;
				speedMin = 1f;
				speedMax = 1.5f;
				break;
			case 2:
				moveType = 5;
				agent.speed = 2f;
				speedMin = 0.5f;
				speedMax = 0.7f;
				break;
			case 3:
				moveType = 14;
				agent.speed = 6.5f;
				speedMin = 0.65f;
				speedMax = 0.7f;
				break;
			default:
				moveType = 12;
				agent.speed = 6.5f;
				speedMin = 1f;
				speedMax = 1.2f;
				break;
			}
			// Model kind 0 is tougher and harder hitting, kind 1 hits harder, kind 2 has less HP.
			int kind = UnityEngine.Random.Range(0, createThis.Length);
			Zombie = (GameObject)Instantiate(createThis[kind], _transform.position, _transform.rotation);
			if (kind == 0)
			{
				HP = (int)(HP * 1.3f);
				damage *= 1.5f;
			}
			if (kind == 1)
			{
				damage *= 1.2f;
			}
			if (kind == 2)
			{
				HP = (int)(HP * 0.7f);
			}
		}
		Zombie.transform.parent = transform;
		// The model prefab must have a child named shadow; Die hides it.
		pShadow = Zombie.transform.Find("shadow").gameObject;
		GameObject teamGO = GameObject.Find("Team");
		if (teamGO)
		{
			team = (TeamManager)teamGO.GetComponent(typeof(TeamManager));
			monsterScript = (MonsterScript)teamGO.GetComponent(typeof(MonsterScript));
			// The second argument is true only for crawlers.
			monsterScript.AddMonster(gameObject, moveType == 5);
			pTarget = team.GetNearestMemeber(_transform.position);
		}
		Vector3 localEulerAngles = transform.localEulerAngles;
		localEulerAngles.x = 0f;
		transform.localEulerAngles = localEulerAngles;
		Zombie.animation["fallBack"].speed = 0.7f;
		// One random factor scales agent speed and movement animation speed so feet match ground
		// speed. Example: case 2 has agent speed 2; a roll of 0.6 gives 1.2.
		float speed = UnityEngine.Random.Range(speedMin, speedMax);
		agent.speed *= speed;
		Zombie.animation["walk"].speed = speed;
		Zombie.animation["crawl"].speed = speed;
		Zombie.animation["shamble"].speed = speed;
		Zombie.animation["run"].speed = speed;
		Zombie.animation["zombieRun"].speed = speed;
		Zombie.animation["eat1"].speed = UnityEngine.Random.Range(0.7f, 1.1f);
		Zombie.animation["eat2"].speed = UnityEngine.Random.Range(0.7f, 1.1f);
		// Hits are ignored until this wait ends.
		yield return new WaitForSeconds(1.5f);
		immune = false;
	}

	public virtual void UpdateInfo()
	{
		// Non-bosses have no info bar, so this returns at once.
		if (!info)
		{
			return;
		}
		info.HP = HP;
		info.maxHP = maxHP;
		info.level = 0;
		info.PrepareInfo();
	}

	public virtual void Stop()
	{
		zombieState = 0;
		agent.Stop();
	}

	public virtual void AI()
	{
		// AI runs at most every 0.5 s, or later when a branch sets a longer delay.
		delay -= Time.deltaTime;
		if (delay > 0f)
		{
			return;
		}
		delay = 0.5f;
		// Eating states keep the zombie in place until ChangeState returns it to idle.
		if (zombieState == 22 || zombieState == 23 || zombieState == 24)
		{
			return;
		}
		if (TargetDiedOrMoved())
		{
			Stop();
			FindTarget();
		}
		if (pTarget)
		{
			// CheckAttack starts an attack when in range; otherwise an idle zombie starts chasing
			// in its moveType state.
			if (!CheckAttack() && zombieState == 0)
			{
				targetPos = pTarget.transform.position;
				agent.destination = targetPos;
				zombieState = (int)moveType;
				delay = 1f;
			}
		}
		else if (zombieState == moveType)
		{
			agent.Stop();
			zombieState = 0;
			delay = 3f;
		}
	}

	public virtual void FindTarget()
	{
		if (team)
		{
			pTarget = team.GetNearestMemeber(transform.position);
		}
		if (pTarget)
		{
			targetPos = pTarget.transform.position;
		}
	}

	public virtual bool TargetDiedOrMoved()
	{
		if (pTarget == null)
		{
			return true;
		}
		// Exact comparison: any movement of the target counts as moved, so the next AI tick stops
		// and looks up the nearest member again.
		if (pTarget.transform.position != targetPos)
		{
			pTarget = null;
			targetPos = Vector3.up;
			return true;
		}
		// An object without a Soldier component counts as dead.
		Soldier soldier = (Soldier)pTarget.GetComponent(typeof(Soldier));
		if (soldier && soldier.IsAlive())
		{
			return false;
		}
		targetPos = Vector3.up;
		pTarget = null;
		return true;
	}

	public virtual void Update()
	{
		stateChangerCD -= Time.deltaTime;
		// Dying zombies skip AI so they no longer chase or attack while sinking.
		if (zombieState != 7 && zombieState != 3)
		{
			AI();
			ChangeState();
		}
		StateMachine();
	}

	public virtual void GetUpHit(Vector4 damage)
	{
		GetUp();
		Hit(damage);
	}

	public virtual void HitByBulldozer(Vector4 damage)
	{
		givecash = false;
		Hit(damage);
	}

	/// <summary>
	/// damage.w is the amount and xyz the source point the zombie turns toward; a negative w marks
	/// a critical hit.
	/// </summary>
	public virtual void Hit(Vector4 damage)
	{
		if (immune || HP < 1)
		{
			return;
		}
		// Eating zombies take triple damage; this is applied before the crawler third, so an
		// eating crawler takes the full amount.
		if (zombieState == 22)
		{
			damage.w *= 3f;
		}
		if (moveType == 5f)
		{
			Instantiate(blood, transform.position - new Vector3(0f, 1f, 0f), transform.rotation);
			damage.w /= 3f;
		}
		else
		{
			Instantiate(blood, transform.position, transform.rotation);
		}
		bool critical = false;
		if (damage.w < 0f)
		{
			critical = true;
			if (boss)
			{
				// Example: w of -30 deals 90 to a boss and 30 to others.
				damage.w *= -3f;
			}
			else
			{
				damage.w *= -1f;
			}
		}
		// The cast truncates toward zero, so 10.7 damage removes 10 HP.
		HP = (int)(HP - damage.w);
		damage.w = 0f;
		UpdateInfo();
		if (moveType != 5f && !boss)
		{
			transform.LookAt(damage);
		}
		if (HP < 1)
		{
			if (givecash && critical && team)
			{
				if (boss)
				{
					team.AddCashZombieBoss();
				}
				else
				{
					team.AddCashZombie();
				}
			}
			Die(false);
		}
		else if (zombieState != 5 && !boss)
		{
			pTarget = null;
			targetPos = Vector3.up;
			moveType = 1;
			agent.speed = 1f;
			Zombie.animation["shamble"].speed = 1f;
			agent.Stop();
			zombieState = 8 + UnityEngine.Random.Range(0, 2);
			stateChangerCD = 1f;
		}
	}

	public virtual void StateMachine()
	{
		// Each case starts its animation only when it is not already playing, so calling this
		// every frame does not restart it.
		switch (zombieState)
		{
		case 0:
			if (!Zombie.animation.IsPlaying("idle"))
			{
				Zombie.animation.CrossFade("idle", 0.3f);
			}
			break;
		case 23:
			if (!Zombie.animation.IsPlaying("eat1"))
			{
				Zombie.animation.CrossFade("eat1", 0.3f);
			}
			// Moving to 22 makes the eating animation start once; ChangeState ends the meal.
			zombieState = 22;
			break;
		case 24:
			if (!Zombie.animation.IsPlaying("eat2"))
			{
				Zombie.animation.CrossFade("eat2", 0.3f);
			}
			zombieState = 22;
			break;
		case 1:
			if (!Zombie.animation.IsPlaying("shamble"))
			{
				Zombie.animation.CrossFade("shamble", 0.3f);
			}
			break;
		case 2:
			if (!Zombie.animation.IsPlaying("walk"))
			{
				Zombie.animation.CrossFade("walk", 0.3f);
			}
			break;
		case 3:
		{
			if (!Zombie.animation.IsPlaying("fallToFace"))
			{
				Zombie.animation.CrossFade("fallToFace", 0.1f);
				break;
			}
			// Sinking speed grows with the animation's elapsed time; the frame that starts the
			// animation skips sinking. Below y -1 the object is destroyed.
			float y = transform.position.y - Time.deltaTime * Zombie.animation["fallToFace"].time;
			Vector3 pos = transform.position;
			pos.y = y;
			transform.position = pos;
			if (transform.position.y < -1f)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
			break;
		}
		case 4:
			if (!Zombie.animation.IsPlaying("beginToCrawl"))
			{
				Zombie.animation.CrossFade("beginToCrawl", 0.1f);
			}
			break;
		case 5:
			if (!Zombie.animation.IsPlaying("crawl"))
			{
				Zombie.animation.CrossFade("crawl", 0.5f);
			}
			break;
		case 6:
			if (!Zombie.animation.IsPlaying("standUp"))
			{
				Zombie.animation.CrossFade("standUp", 0.1f);
			}
			break;
		case 7:
		{
			if (!Zombie.animation.IsPlaying("fallBack"))
			{
				Zombie.animation.CrossFade("fallBack", 0.1f);
				break;
			}
			float y = transform.position.y - Time.deltaTime * Zombie.animation["fallBack"].time;
			Vector3 pos = transform.position;
			pos.y = y;
			transform.position = pos;
			if (transform.position.y < -1f)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
			break;
		}
		case 8:
			if (!Zombie.animation.IsPlaying("hit1"))
			{
				Zombie.animation.CrossFade("hit1", 0.1f);
			}
			break;
		case 9:
			if (!Zombie.animation.IsPlaying("hit2"))
			{
				Zombie.animation.CrossFade("hit2", 0.1f);
			}
			break;
		case 10:
			if (!Zombie.animation.IsPlaying("attack1"))
			{
				Zombie.animation.CrossFade("attack1", 0.1f);
			}
			break;
		case 11:
			if (!Zombie.animation.IsPlaying("attack2"))
			{
				Zombie.animation.CrossFade("attack2", 0.1f);
			}
			break;
		case 12:
			if (!Zombie.animation.IsPlaying("run"))
			{
				Zombie.animation.CrossFade("run", 0.3f);
			}
			break;
		case 14:
			if (!Zombie.animation.IsPlaying("zombieRun"))
			{
				Zombie.animation.CrossFade("zombieRun", 0.3f);
			}
			break;
		}
	}

	public virtual bool CheckAttack()
	{
		if (pTarget == null)
		{
			return false;
		}
		Vector3 vector = transform.position - pTarget.transform.position;
		// Example: range 9 with the target 2.5 units away gives 6.25, which is less than 9, so the
		// zombie attacks.
		if (vector.sqrMagnitude >= range)
		{
			return false;
		}
		moveType = 1;
		agent.speed = 1f;
		Zombie.animation["shamble"].speed = 1f;
		agent.Stop();
		zombieState = 10 + UnityEngine.Random.Range(0, 2);
		stateChangerCD = 1f;
		if (spitter)
		{
			StartCoroutine_Auto(ThrowMeat());
			if (boss)
			{
				delay = 1.5f;
			}
			else if (range > 49)
			{
				delay = 5f;
			}
			else
			{
				delay = 2f;
			}
		}
		else
		{
			delay = 1f;
			StartCoroutine_Auto(DelayedHit());
		}
		return true;
	}

	public virtual IEnumerator DelayedHit()
	{
		yield return new WaitForSeconds(0.2f);
		// The target may have been cleared, or the zombie killed, during the 0.2 s wind-up.
		if (pTarget != null && HP > 0)
		{
			pTarget.SendMessage("Hit", new Vector4(0f, 0f, 0f, damage));
		}
	}

	public virtual IEnumerator ThrowMeat()
	{
		GameObject grenade = (GameObject)UnityEngine.Object.Instantiate(grenadePrefab, transform.position + new Vector3(0f, 1f, 0f), Quaternion.identity);
		grenade.SendMessage("SetTargetGO", pTarget);
		yield return new WaitForSeconds(0.2f);
		if (grenade)
		{
			// The damage is sent negated, after the projectile has been given its target.
			grenade.SendMessage("SetDamage", -1 * damage);
		}
	}

	public virtual void ChangeState()
	{
		if (stateChangerCD >= 0f)
		{
			return;
		}
		// Default cooldown of 4.5 to 5.5 s, overridden by the shorter cases below.
		stateChangerCD = 4.5f + UnityEngine.Random.value;
		switch (zombieState)
		{
		case 3:
			zombieState = 3;
			stateChangerCD = 10f;
			break;
		case 4:
			// Starting to crawl turns into crawling after 1 s.
			zombieState = 5;
			stateChangerCD = 1f;
			break;
		case 6:
		case 8:
		case 9:
			zombieState = 0;
			break;
		case 10:
		case 11:
		case 22:
			zombieState = 0;
			stateChangerCD = 1f;
			break;
		case 7:
			stateChangerCD = 10f;
			break;
		}
	}

	public virtual void Feed(float time)
	{
		if (!(boss || HP < 1 || zombieState == 22))
		{
			// Integer Random.Range picks 23 or 24; StateMachine then moves the zombie to 22, and
			// ChangeState returns it to idle after time to 2 * time seconds.
			zombieState = UnityEngine.Random.Range(23, 25);
			transform.Rotate(0f, UnityEngine.Random.Range(-140, 140), 0f);
			stateChangerCD = UnityEngine.Random.Range(time, time * 2f);
			agent.Stop();
		}
	}

	public virtual void GetUp()
	{
		// Only a living non-boss crawler stands up, becoming a shambler in state 1.
		if (!boss && HP >= 1 && moveType == 5f)
		{
			gameObject.name = "zombie";
			moveType = 1;
			zombieState = 1;
			agent.speed = 1f;
			Zombie.animation["shamble"].speed = 1f;
		}
	}

	public virtual IEnumerator SetFire(float dam)
	{
		// One fire per zombie; bosses and dead zombies are not set alight.
		if (fire || boss || HP < 1)
		{
			yield break;
		}
		fire = (GameObject)UnityEngine.Object.Instantiate(firePrefab, transform.position + Vector3.up, Quaternion.identity);
		fire.transform.Rotate(-90f, 0f, 0f);
		fire.transform.parent = transform;
		GetUp();
		// The cast truncates, so 7.9 burns 7 HP per second.
		fireDamage = (int)dam;
		while (HP > 0)
		{
			HP -= fireDamage;
			UpdateInfo();
			if (HP < 1)
			{
				// Die(true) selects the fire death state 3; the loop ends because HP is now below
				// 1.
				Die(true);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public virtual void Die(bool fromFire)
	{
		// Sets static fields on zombieSFX for the death sound, including whether a boss died.
		zombieSFX.play = true;
		zombieSFX.boss = boss;
		zombieSFX.playPos = transform.position;
		if (team && givecash)
		{
			if (boss)
			{
				team.AddCashZombieBoss();
			}
			else
			{
				team.AddCashZombie();
			}
		}
		agent.Stop();
		if (fromFire)
		{
			// Fire deaths use fallToFace (state 3), others fallBack (state 7); StateMachine then
			// sinks and destroys the object.
			zombieState = 3;
		}
		else
		{
			zombieState = 7;
		}
		stateChangerCD = 10f;
		if (monsterScript)
		{
			monsterScript.Remove(gameObject);
		}
		// Disabling the agent keeps navigation from holding the body while StateMachine lowers it.
		agent.enabled = false;
		if (pShadow)
		{
			pShadow.SetActive(false);
		}
	}
}
