/*
 * Drives one enemy dog. On start it registers with the team object's monster script, picks the
 * nearest team member, and sets its size, health, damage and speed from one random roll. Each
 * frame, Update runs the throttled AI to chase, stop or attack, and ChangeStateAuto ends timed
 * states such as attack, eat and hit. The int state maps through ChangeState to animations: 0
 * idle, 1 run, 2 attack, 3 dead, 4 hit, 5 eat. Hit and SetFire lower HP and can switch to the dead
 * state, where Update sinks the body and destroys it.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class ZombieDogBehaviour : MonoBehaviour
{
	private int state;

	/// <summary>
	/// Countdown in seconds; once it drops below zero, ChangeStateAuto ends the current timed
	/// state.
	/// </summary>
	private float stateChangerCD;

	private string animIdle = "idle_01";

	private string animRun = "run_fast";

	private string animAttack = "attack_01";

	private string animDeath = "death_01";

	private string animEat = "eat";

	private string animHit = "hit_01";

	public GameObject blood;

	public GameObject bones;

	public GameObject firePrefab;

	private int maxHP = 200;

	private int HP = 120;

	private NavMeshAgent agent;

	private GameObject pTarget;

	private MonsterScript monsterScript;

	private TeamManager team;

	/// <summary>
	/// Cleared 1.5 seconds after Start; while set, Hit ignores all damage.
	/// </summary>
	private bool immune = true;

	private float attackTime;

	/// <summary>
	/// Countdown that limits AI decisions to one every 0.5 to 3 seconds.
	/// </summary>
	private float delay;

	private Vector3 targetPos = Vector3.zero;

	private float damage = 10f;

	private SoldierInfo info;

	private GameObject fire;

	public bool givecash = true;

	private int fireDamage = 10;

	public virtual IEnumerator Start()
	{
		GameObject go = GameObject.Find("Team");
		if (go)
		{
			team = (TeamManager)go.GetComponent(typeof(TeamManager));
			monsterScript = (MonsterScript)go.GetComponent(typeof(MonsterScript));
			monsterScript.AddDog(gameObject);
			pTarget = team.GetNearestMemeber(transform.position);
		}
		HP = MissionManager.GetZombieHP() / 2;
		agent = (NavMeshAgent)GetComponent(typeof(NavMeshAgent));
		agent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		attackTime = Time.time + 2f;
		float size = UnityEngine.Random.Range(0f, 1f);
		// A fourth power of a 0-1 roll skews sizes toward 1, with a range of 1 to 2; a roll of 0.5
		// gives 1.0625.
		size = 1 + size * size * size * size;
		transform.localScale = new Vector3(size, size, size);
		// Health scales with size squared: a base of 100 at size 1.0625 becomes 112.
		HP = (int)(HP * (size * size));
		maxHP = HP;
		damage = MissionManager.GetZombieDamage() * size;
		Vector3 angles = transform.localEulerAngles;
		angles.x = 0f;
		transform.localEulerAngles = angles;
		bones.animation[animDeath].speed = 1;
		// Larger dogs move slower; at size 2, rnd is 0.8, so agent speed is multiplied by 0.96 and
		// run animation speed is 0.64.
		float rnd = 1.6f / size;
		agent.speed *= rnd * 1.2f;
		bones.animation[animRun].speed = rnd * 0.8f;
		stateChangerCD = 1f;
		ChangeState(0);
		yield return new WaitForSeconds(1.5f);
		immune = false;
	}

	public virtual void UpdateInfo()
	{
		if (info)
		{
			info.HP = HP;
			info.maxHP = maxHP;
			info.level = 0;
			info.PrepareInfo();
		}
	}

	public virtual void Stop()
	{
		ChangeState(0);
		agent.Stop();
	}

	public virtual void AI()
	{
		delay -= Time.deltaTime;
		if (delay <= 0f)
		{
			delay = 0.5f;
			// An eating dog makes no decisions until ChangeStateAuto returns it to idle.
			if (state == 5)
			{
				return;
			}
			// Any movement of the target clears it, so a moving target is looked up again and the
			// destination refreshed on every tick.
			if (TargetDiedOrMoved())
			{
				Stop();
				FindTarget();
			}
			// Only an idle dog starts a chase; Stop above has already set idle, so a re-found
			// target is chased at once.
			if (pTarget && state == 0)
			{
				targetPos = pTarget.transform.position;
				agent.destination = targetPos;
				ChangeState(1);
				delay = 1f;
			}
			if (!pTarget && state == 1)
			{
				agent.Stop();
				ChangeState(0);
				delay = 3f;
			}
			CheckAttack();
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
		if (!pTarget)
		{
			return true;
		}
		if (pTarget.transform.position != targetPos)
		{
			pTarget = null;
			targetPos = Vector3.up;
			return true;
		}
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
		if (state != 3)
		{
			AI();
			ChangeStateAuto();
		}
		if (state == 3)
		{
			Vector3 position = transform.position;
			// Sinking speeds up as the death animation's time grows; the object is destroyed once
			// below y = -1.
			position.y = transform.position.y - Time.deltaTime * bones.animation[animDeath].time;
			transform.position = position;
			if (transform.position.y < -1f)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	public virtual void GetUpHit(Vector4 damage)
	{
		Hit(damage);
	}

	public virtual void HitByBulldozer(Vector4 damage)
	{
		givecash = false;
		Hit(damage);
	}

	public virtual void Hit(Vector4 damage)
	{
		// The HP check stops a dead dog from dying twice and paying cash again.
		if (immune || HP < 1)
		{
			return;
		}
		if (state == 5)
		{
			// A dog that is eating takes triple damage.
			damage.w *= 3f;
		}
		UnityEngine.Object.Instantiate(blood, transform.position - new Vector3(0f, 1f, 0f), transform.rotation);
		bool critical = false;
		// A negative amount marks a critical hit: -20 becomes 60 damage and pays a second cash
		// reward on death.
		if (damage.w < 0f)
		{
			damage.w *= -3f;
			critical = true;
		}
		HP = (int)(HP - damage.w);
		damage.w = 0f;
		UpdateInfo();
		if (HP < 1)
		{
			if (team && givecash)
			{
				team.AddCashZombie();
				if (critical)
				{
					team.AddCashZombie();
				}
			}
			agent.Stop();
			ChangeState(3);
			stateChangerCD = 10f;
			if (monsterScript)
			{
				monsterScript.RemoveDog(gameObject);
			}
			agent.enabled = false;
		}
	}

	public virtual void ChangeState(int newState)
	{
		// Returning early keeps a repeated state from restarting its crossfade.
		if (state == newState)
		{
			return;
		}
		state = newState;
		switch (state)
		{
		case 0:
			bones.animation.CrossFade(animIdle, 0.3f);
			break;
		case 1:
			bones.animation.CrossFade(animRun, 0.3f);
			break;
		case 2:
			bones.animation.CrossFade(animAttack, 0.3f);
			break;
		case 3:
			bones.animation.CrossFade(animDeath, 0.1f);
			break;
		case 4:
			bones.animation.CrossFade(animHit, 0.1f);
			break;
		case 5:
			bones.animation.CrossFade(animEat, 0.3f);
			break;
		}
	}

	public virtual void CheckAttack()
	{
		if (attackTime <= Time.time && pTarget != null)
		{
			// This compares against a squared distance, so the attack range is 2.5 units.
			float captureDistance = 6.25f;
			if ((transform.position - pTarget.transform.position).sqrMagnitude < captureDistance)
			{
				agent.Stop();
				ChangeState(2);
				stateChangerCD = 1f;
				transform.LookAt(pTarget.transform);
				Vector3 angles = transform.eulerAngles;
				angles.x = 0f;
				transform.eulerAngles = angles;
				angles = transform.eulerAngles;
				angles.z = 0f;
				transform.eulerAngles = angles;
				// After an attack the next check waits 1 second; when out of range it retries
				// after 0.3 seconds.
				attackTime = Time.time + 1f;
				StartCoroutine(DelayedHit());
			}
			else
			{
				attackTime = Time.time + 0.3f;
			}
		}
	}

	public virtual IEnumerator DelayedHit()
	{
		// Damage lands 0.2 seconds later, and only if the target is still set and the dog still
		// alive.
		yield return new WaitForSeconds(0.2f);
		if (pTarget != null && HP > 0)
		{
			pTarget.SendMessage("Hit", new Vector4(0f, 0f, 0f, damage));
		}
	}

	public virtual void ChangeStateAuto()
	{
		if (stateChangerCD < 0f)
		{
			// The default next wait is 4.5 to 5.5 seconds; idle and run keep their state.
			stateChangerCD = 4.5f + UnityEngine.Random.value;
			switch (state)
			{
			case 3:
				stateChangerCD = 10f;
				break;
			case 5:
			case 2:
				ChangeState(0);
				stateChangerCD = 1f;
				break;
			case 4:
				ChangeState(2);
				stateChangerCD = 1f;
				// Zeroing delay lets AI act on the next frame after the hit reaction.
				delay = 0f;
				break;
			}
		}
	}

	public virtual void Feed(float time)
	{
		if (HP >= 1 && state != 5)
		{
			ChangeState(5);
			transform.Rotate(0f, UnityEngine.Random.Range(-140, 140), 0f);
			// Eating lasts a random time between time and twice time.
			stateChangerCD = UnityEngine.Random.Range(time, time * 2f);
			agent.Stop();
		}
	}

	public virtual void GetUp()
	{
	}

	public virtual IEnumerator SetFire(float dam)
	{
		// While a fire exists, further calls do nothing.
		if (!fire)
		{
			fire = (GameObject)UnityEngine.Object.Instantiate(firePrefab, transform.position + Vector3.up * 0.1f, Quaternion.identity);
			fire.transform.Rotate(-90f, 0f, 0f);
			fire.transform.parent = transform;
			// Burn damage is three times dam each second; dam 5 removes 15 HP per second until HP
			// reaches zero.
			fireDamage = (int)(dam * 3f);
			while (HP > 0)
			{
				HP -= fireDamage;
				UpdateInfo();
				if (HP < 1)
				{
					if (team)
					{
						team.AddCashZombie();
					}
					agent.Stop();
					ChangeState(3);
					stateChangerCD = 10f;
					if (monsterScript)
					{
						monsterScript.RemoveDog(gameObject);
					}
					agent.enabled = false;
				}
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
