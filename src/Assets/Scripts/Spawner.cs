/*
 * Spawns zombies, ravens and zombie dogs at random points within this object's area, polling every
 * half second from Idle. Each kind has its own due time in whole seconds of Time.time. When that
 * time passes, its spawn method checks the limits and then sets a new due time. Only zombie spawns
 * decrement amount, but birds and dogs also need it above zero. Start must run first, since it
 * resolves the Team and Player/Scripts objects and the area extents.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Spawner : MonoBehaviour
{
	private float timeMin = 3f;
	private float timeMax = 5f;
	public int amount;
	public int birdsAmount;
	public int dogsAmount;
	private TeamManager team;
	private int time;
	private int timeBird;
	private int timeDog;
	private SpawnerData spawnerData;
	private MonsterScript monsterScript;
	private float dx;
	private float dz;
	private GameObject birdPrefab;
	private GameObject dogPrefab;
	
	public virtual void Start()
	{
		birdPrefab = (GameObject)Resources.Load("Raven");
		dogPrefab = (GameObject)Resources.Load("ZombieDog");
		amount = 0;
		birdsAmount = 0;

		((MeshRenderer)this.GetComponent(typeof(MeshRenderer))).enabled = false;
		var t = GameObject.Find("Team");
		team = ((TeamManager)t.GetComponent(typeof(TeamManager)));
		monsterScript = ((MonsterScript)t.GetComponent(typeof(MonsterScript)));
		t = GameObject.Find("Player/Scripts");
		spawnerData = ((SpawnerData)t.GetComponent(typeof(SpawnerData)));
		// These are half extents taken from the scale. For example, a scale x of 10 gives x
		// offsets from -5 to 5.
		dx = this.transform.localScale.x/2;
		dz = this.transform.localScale.z/2;

		ResetTime();
		// Integer Range excludes its upper bound, so the first bird comes 10 to 49 s in and the
		// first dog 5 to 9 s in.
		timeBird = (int)(Time.time+UnityEngine.Random.Range(10,50));
		timeDog  = (int)(Time.time+UnityEngine.Random.Range(5,10));
		StartCoroutine(Idle());
	}
	
	public virtual void ResetTime()
	{
		// The time is truncated to whole seconds. At Time.time 12.4 the next zombie is due between
		// 15 and 17.
		time = (int)(Time.time+UnityEngine.Random.Range(timeMin,timeMax));
	}
	
	public virtual IEnumerator Spawn()
	{
		if (amount > 0 && monsterScript.CanAddMonster() && team.Count() > 0)
		{
			spawnerData.SpawnZombie(this.transform.position+new Vector3(UnityEngine.Random.Range(-dx,dx),0,UnityEngine.Random.Range(-dz,dz)));
			ResetTime();
			// The budget drops a frame after the zombie appears, and ResetTime has already pushed
			// the next due time at least 3 s out.
			yield return null;
			amount--;
		} else ResetTime();
	}
	
	public virtual void SpawnBird()
	{
		if (amount > 0 && birdsAmount > 0 && monsterScript.CanAddBird() && team.Count() > 0)
		{
			var pos = this.transform.position+new Vector3(UnityEngine.Random.Range(-dx,dx),4,UnityEngine.Random.Range(-dz,dz));
			GameObject.Instantiate(birdPrefab,pos,Quaternion.identity);
		}
		// This resets whether or not a raven spawned, so a blocked attempt retries 10 to 19 s
		// later.
		timeBird = (int)(Time.time+UnityEngine.Random.Range(10,20));
	}
	
	public virtual void SpawnDog()
	{
		if (amount > 0 && dogsAmount > 0 && monsterScript.CanAddDog() && team.Count() > 0)
		{
			var pos = this.transform.position+new Vector3(UnityEngine.Random.Range(-dx,dx),0,UnityEngine.Random.Range(-dz,dz));
			GameObject.Instantiate(dogPrefab,pos,Quaternion.identity);
		}
		timeDog = (int)(Time.time+UnityEngine.Random.Range(6,15));
	}

	public virtual IEnumerator Idle()
	{
		for (;;) {
			// Spawn runs as its own coroutine, so its one-frame wait does not stall this loop.
			if (Time.time > time) StartCoroutine(Spawn());
			if (Time.time > timeBird) SpawnBird();
			if (Time.time > timeDog)  SpawnDog();
			yield return new WaitForSeconds(0.5f);
		}
	}
}
