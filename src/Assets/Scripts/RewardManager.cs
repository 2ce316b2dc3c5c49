/*
 * Places one collectable box on a randomly chosen "Spot"-tagged object once a timer runs out,
 * keeps the box on that spot while it is up, and hides it when it is collected. The static alive,
 * instance and myPos fields let other code check the box and call Found without holding a
 * reference. SpawnBox refuses while a box exists and puts off the spawn by one second while the
 * team's spawn menu is open. Update retries every second when the chosen spot holds a soldier.
 * Collecting the box resets the timer to 120, 180 or 240 seconds, depending on which upgrade keys
 * are stored.
 */
using UnityEngine;
using System;			

[System.Serializable]
public class RewardManager : MonoBehaviour
{
    [NonSerialized]
	public static bool alive = false;
    [NonSerialized]
	public static RewardManager instance = null;
    [NonSerialized]
	public static Vector3 myPos = Vector3.zero;
	public AudioClip[] sfxAvailable;
	public AudioClip[] sfxCollected;
	GameObject box = null;
	public GameObject[] spots = null;
	public Transform select = null;
	public Transform boxT = null;
	GameObject mySpot;
	float time;
	
	TeamManager team;
	
	GameObject nextSpot;

	public virtual void Awake ()
	{
        instance = this;
	}
	
	public virtual void Start ()
	{
		alive = false;
		
		GameObject gameteam = GameObject.Find("Team");
		team = (TeamManager) gameteam.GetComponent(typeof(TeamManager));
		
		spots = GameObject.FindGameObjectsWithTag("Spot");
		
		// The first box appears no sooner than two minutes after Start.
		time = Time.time+120;
		
		audio.volume = 1;
		audio.pitch = 1;
		
		select.localPosition = Vector3.zero;
		boxT.localPosition = Vector3.zero;
	}
	
	public virtual bool SpawnBox(GameObject spot)
	{
		if(alive)
		{
			return false;
		}
		else
		{
			if(team.spawnMenuButtons.activeSelf)
			{
				time = Time.time+1;	
			}
			else
			{
				mySpot = spot;
				transform.position = spot.transform.position;
				myPos = spot.transform.position;
				alive = true;
				
				team.Print();
				
				if(MUI_data.Get(2))
				{
					AudioClip c = sfxAvailable[UnityEngine.Random.Range(0,sfxAvailable.Length)];
					audio.clip = c;
					audio.volume = MUI_data.GetFloat(2);
					audio.Play();
				}
				
				return true;
			}
		}
		// This line is reached when the open spawn menu has delayed the spawn.
		return false;
	}
	
	public virtual void Update ()
	{
		if(alive)
		{
			if(select)
				select.Rotate(new Vector3(0,0,1), Time.deltaTime*50);
			transform.position = mySpot.transform.position;
		}
		else
		{
			if(time < Time.time)
			{
				int i = UnityEngine.Random.Range(0,spots.Length);
				GameObject s = team.GetSoldierOnSpot(spots[i]);
				if(!s)
					SpawnBox(spots[i]);
				else
					time = Time.time+1;
			}
		}
	}
	
	public static void	Found() {
		if (instance)
			instance.FoundInternal();
	}
	public virtual void	FoundInternal() 
	{
		if(!alive)
			return;
		
		alive = false;
		
		AudioClip c;
		
		Vector3 p = transform.position;
		// Parks the box at x = 200 instead of destroying it, so the next SpawnBox reuses the same
		// object.
		p.x = 200;
		transform.position = p;
		
		if(PlayerPrefs.HasKey("Upgrade72"))
			time = Time.time+120;
		else if(PlayerPrefs.HasKey("Upgrade71"))
			time = Time.time+180;
		else
			time = Time.time+240;
		
		team.Print();
		
		if(MUI_data.Get(2))
		{
			c =  sfxCollected[UnityEngine.Random.Range(0,sfxCollected.Length)];
			audio.volume = MUI_data.GetFloat(2);
			audio.clip = c;
			audio.Play();
		}
	}
}
