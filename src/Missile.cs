/*
 * Moves a projectile straight toward a target point set by SetData, and explodes it through Bum on
 * arrival or when it starts moving away. When meat or fire is set, it also lifts the projectile
 * along a sine arc. Bum spawns effects, applies the hit through MonsterScript, hides the
 * projectile and destroys it.
 */
using UnityEngine;

[System.Serializable]
public class Missile : MonoBehaviour {
	
	public float speed = 100f;
	public GameObject explPrefab;
	public GameObject sfxPrefab;
	private MonsterScript monsterScript;
	/// <summary>
	/// Set by Bum so that Update stops moving the projectile and cannot trigger a second explosion.
	/// </summary>
	private bool dead;
	
	Vector3 vspeed;
	
	Vector3 target;
	Vector3 startPos;
	float dist;
	
	// grenade launcher
	public bool meat;
	public bool fire;
	public float time = 0.0f;
	public float flyTime = 0.7f;
	public float height = 1.0f;
	float damage = 10f;
	public float damageRange = 10f;
	
	
	
	public void Update() {
		
		if(dead) return;
		
		transform.position += vspeed * Time.deltaTime;
		time += Time.deltaTime;
		
		if(meat || fire) {
			// The height rises from startPos.y to startPos.y + height at half of flyTime and
			// returns at flyTime. Example: flyTime 0.6, time 0.3 gives sin(π/2), so the height is
			// at its peak.
			float z = startPos.y + (Mathf.Sin(3.14f * time / flyTime) * height);
			transform.position = new Vector3(transform.position.x, z, 
				transform.position.z);
		}
		
		float d = Vector3.SqrMagnitude(transform.position - target);
		
		// A squared distance under 1 means the projectile is within 1 unit of the target. Growing
		// past the previous frame's value means it overshot.
		if(d < 1 || d > dist) Bum();
		
		dist = d;
	}
	
	public void SetData(Vector3 pos, MonsterScript ms, float dam ) {
		if(meat || fire) {
			dist = Vector3.Magnitude(transform.position - pos);
			startPos = transform.position;
			// The straight distance sets the arc. Example: 60 units at speed 100 gives height 10
			// and flyTime 0.6.
			height = dist / 6f;
			flyTime = dist / speed;
			
			time = 0;
		}
		// The straight distance is then replaced by the squared one, which Update compares
		// against.
		dist = Vector3.SqrMagnitude(transform.position - pos);
		damage = dam;
		monsterScript = ms;
		target = pos;
		transform.LookAt(target);
		vspeed = transform.forward * speed;
	}
	
	public void Bum() {
		if(explPrefab) Instantiate(explPrefab, transform.position, Quaternion.identity);
		if(sfxPrefab && MUI_data.Get(1)) {
			GameObject o = (GameObject)Instantiate(sfxPrefab, transform.position, 
				Quaternion.identity);
			Destroy(o, 4);
		}
		// The else chain binds to if(meat), so all three calls require monsterScript. Feeding uses
		// a fixed 5 and ignores damage.
		if(monsterScript) if(meat) monsterScript.FeedMonster(transform.position, damageRange, 5f);
			else if(fire) monsterScript.SetFireMonster(transform.position, damageRange, damage);
			else monsterScript.HitMonster(transform.position, damageRange, damage);
		dead = true;
		// disable visuals
		renderer.enabled = false;
		Destroy(gameObject, 2f);
	}
}
