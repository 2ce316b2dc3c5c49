/*
 * A turret that the soldier menu treats like a soldier. After its cooldown, each frame it looks
 * for a target through the Team's MonsterScript: before its one upgrade only ahead of it within
 * gun range, afterwards through GetMonsterSentryGun, turning to face the target. It then deals
 * damage in the way its kind uses and plays the gun's Shoot. Spawning code must call the setters
 * (menu, texts, price, type) before Select runs.
 */
using UnityEngine;

[System.Serializable]
public class SentryGun: MonoBehaviour{
public GameObject gun;
public string myName=string.Empty;
public bool flamethrower;
public bool tesla;
public GameObject selection;
public GameObject spot;
private Gun gunScript;
private MonsterScript monsterScript;
private SoldierMenu soldierMenu;
private TextMesh soldierText;
private TextMesh soldierTextData;
private int type;
/// <summary>
/// What was paid; it is also the upgrade price and the base of the sell price.
/// </summary>
private int price;
/// <summary>
/// 0 until Upgrade, then 1.
/// </summary>
private int upgrade;
/// <summary>
/// The Time.time before which Update does nothing.
/// </summary>
private float time;

public void Awake(){
	monsterScript=(MonsterScript)GameObject.Find("Team").GetComponent(typeof(MonsterScript));
	gunScript=(Gun)gun.GetComponent(typeof(Gun));
	selection.SetActive(false);
}
public void Update(){
	if(time>Time.time)return;
	Vector3 pos=transform.position;
	float range=gunScript.range;
	GameObject t;
	if(upgrade>0)t=monsterScript.GetMonsterSentryGun(pos, range);
	else t=monsterScript.GetMonsterInFrontDist(pos, Forward(), range, type==15);
	if(!t){
		// It looks for a target again after 0.2 seconds instead of every frame.
		time=Time.time+0.2f;
		return;
	}
	if(upgrade>0)Face(t.transform.position);
	time=Time.time+gunScript.delay;
	float d=GetDamage();
	if(flamethrower){
		// The flamethrower sets alight and hits everything ahead within range, not only t.
		monsterScript.SetFireMonsterInFrontDist(pos, Forward(), range, d);
		monsterScript.HitMonsterInFrontDist(pos, Forward(), range, d);
	}
	else if(tesla)monsterScript.ElectroChain(gunScript.fire.transform.position, t, 4f, gunScript.missileFake, d);
	else if(gunScript.hitRange>0)monsterScript.HitMonster(t.transform.position-gun.transform.forward, gunScript.hitRange, d);
	else t.SendMessage("Hit", new Vector4(pos.x, 0, pos.z, d));
	StartCoroutine(gunScript.Shoot());
	if(gunScript.maxRounds>0 && gunScript.rounds<1){
		gunScript.Reload();
		// After the shot that empties it, the gun reloads and adds 1.2 seconds to the wait: with
		// delay 0.5 the next shot comes 1.7 seconds later.
		time+=1.2f;
	}
}
private Vector3 Forward(){
	Vector3 f=transform.forward;
	// Tilt is dropped, so the targeting direction stays level.
	f.y=0;
	return Vector3.Normalize(f);
}
private void Face(Vector3 p){
	// The height is kept, so LookAt only turns the turret around the vertical.
	p.y=transform.position.y;
	transform.LookAt(p);
}
/// <summary>
/// The flamethrower scales by Gun.DamMulFlamethrower, the tesla is not scaled, and other guns get
/// 2x with Upgrade39, or else 1.5x with Upgrade86. The two upgrades don't stack, so 40 becomes 80
/// with both.
/// </summary>
private float GetDamage(){
	float d=gunScript.damage;
	if(flamethrower)return d*Gun.DamMulFlamethrower();
	if(tesla)return d;
	if(PlayerPrefs.HasKey("Upgrade39"))return d*2f;
	if(PlayerPrefs.HasKey("Upgrade86"))return d*1.5f;
	return d;
}
public bool SetTarget(Vector3 p){
	// An upgraded turret aims itself, so it refuses manual aiming and returns false.
	if(upgrade>0)return false;
	Face(p);
	return true;
}
public bool ShowRotateText(){
	return upgrade==0;
}
public void SetSoldierText(TextMesh s){
	soldierText=s;
}
public void SetSoldierTextData(TextMesh s){
	soldierTextData=s;
}
public void SetSoldierMenu(GameObject go){
	soldierMenu=(SoldierMenu)go.GetComponent(typeof(SoldierMenu));
}
public void SetSpot(GameObject s){
	spot=s;
}
public void SetAngle(float a){
	Vector3 e=transform.eulerAngles;
	e.y=a;
	transform.eulerAngles=e;
}
public float GetAngle(){
	return transform.eulerAngles.y;
}
public void SetGunType(int t){
	type=t;
}
public int GetGunType(){
	return type;
}
public void SetPrice(int p){
	price=p;
}
public void GrenadeRange(bool b){
	// a turret bounds no throw, so it shows no grenade range
}
public void Select(bool v){
	selection.SetActive(v);
	if(!v)return;
	float r=gunScript.range;
	// The selection circle is scaled to the gun's range.
	selection.transform.localScale=new Vector3(r, r, r);
	// The turret carries no throwables, so those slots show zero, and the accuracy slot shows the
	// upgrade price (-1 once upgraded).
	soldierMenu.SetGrenade(0);
	soldierMenu.SetMolotov(0);
	soldierMenu.SetDynamite(0);
	soldierMenu.SetAccuracy(GetUpgradePrice());
	soldierText.text=Trl.Get(myName)+"\n"+Trl.Get("tDamage")+"\n"+Trl.Get("tRatio")+"\n"+Trl.Get("tRange");
	// Rate is 60/delay per minute, so delay 0.5 shows 120/min, and the flamethrower's damage is
	// shown per second.
	soldierTextData.text="\n"+(int)Mathf.Abs(GetDamage())+(flamethrower?"/s":"")+"\n"+(int)(60/gunScript.delay)+"/min\n"+(int)gunScript.range+"m";
}
public int GetUpgradePrice(){
	if(upgrade>0)return -1;
	return price;
}
public void Upgrade(){
	upgrade=1;
	// Refreshes the menu's figures if this turret is the one selected.
	if(selection.activeSelf)Select(true);
}
public int GetUpgrade(){
	return upgrade;
}
public int GetSellPrice(){
	// On the last wave, a sale always gives 20.
	if(MissionManager.LastWave())return 20;
	// Otherwise the sale gives half the price before the upgrade and the full price after it, with
	// integer division: 300 gives 150 or 300, and 25 gives 12.
	return price*(1+upgrade)/2;
}
}
