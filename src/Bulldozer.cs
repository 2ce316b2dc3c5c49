/*
 * Go drives the bulldozer forward by distance along its current facing and back to where it
 * started, at speed units per second. On each frame of the trip it hits monsters within hitRange,
 * and its sound plays while it drives if effects are on.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Bulldozer: MonoBehaviour{
public bool isActivated;
public float distance=60f;
public float speed=8f;
public float hitRange=2.5f;
public float damage=10000f;
private bool driving;
private MonsterScript monsterScript;

public void Awake(){
	monsterScript=(MonsterScript)GameObject.Find("Team").GetComponent(typeof(MonsterScript));
}
public void ActivateBulldozer(){
	isActivated=true;
}
public void Go(){
	// The driving flag ignores Go while a trip is running, so two drives never overlap.
	if(!driving)StartCoroutine(Drive());
}
public IEnumerator Drive(){
	driving=true;
	if(audio && MUI_data.Get(2)){
		audio.volume=MUI_data.GetFloat(2);
		audio.Play();
	}
	Vector3 home=transform.position;
	// Both legs come from the start position, so the way back returns exactly to home.
	Vector3[] leg={home+transform.forward*distance, home};
	for(int i=0;i<leg.Length;i++)
		while(transform.position!=leg[i]){
			Vector3 v=leg[i]-transform.position;
			float step=speed*Time.deltaTime;
			// When the last step would overshoot, it snaps to the end of the leg, so the exact !=
			// test ends the loop. With speed 8 and deltaTime 0.02 the step is 0.16, and a
			// remaining 0.1 lands on the point.
			if(v.magnitude<=step)transform.position=leg[i];
			else transform.position+=Vector3.Normalize(v)*step;
			// Monsters are hit on every frame of both legs, the return included.
			monsterScript.HitMonsterByBulldozer(transform.position, hitRange, damage);
			yield return null;
		}
	if(audio)audio.Stop();
	driving=false;
}
}
