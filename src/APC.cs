/*
 * Once ActivateAPC sets isActivated, each frame past the cooldown asks the Team object's
 * MonsterScript for the nearest monster within range and sends it Hit with this object's x, z and
 * the damage, then waits delay seconds before the next shot.
 */
using UnityEngine;

[System.Serializable]
public class APC: MonoBehaviour{
public bool isActivated;
public float range=12f;
public float damage=150f;
public float delay=0.4f;
private float time;
private MonsterScript monsterScript;

public void Awake(){
	monsterScript=(MonsterScript)GameObject.Find("Team").GetComponent(typeof(MonsterScript));
}
public void ActivateAPC(){
	isActivated=true;
}
public void Update(){
	if(!isActivated || time>Time.time)return;
	GameObject t=monsterScript.GetNearestMonster(transform.position, range);
	if(!t){
		// With no monster in range it looks again after 0.3 seconds instead of every frame.
		time=Time.time+0.3f;
		return;
	}
	time=Time.time+delay;
	if(audio && MUI_data.Get(1)){
		audio.volume=MUI_data.GetFloat(1);
		audio.Play();
	}
	t.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, damage));
}
}
