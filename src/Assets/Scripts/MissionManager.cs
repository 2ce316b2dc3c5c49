using UnityEngine;
using System.Collections;

// The missions: the current mission's statics and data (36 missions in each of four difficulties), and the
// missions screen's script: a mission button sends StartMission with its mission number (0..35).
[System.Serializable]
public class MissionManager : MonoBehaviour {
	// 0 normal, 1 nightmare, 2 a team of at most 3, 3 one TV man who must live
	[System.NonSerialized]
	public static int difficulty = 0;
	[System.NonSerialized]
	public static int mIndex = 0;	// mission 0..35 in its difficulty
	[System.NonSerialized]
	public static int mIndexD = 0;	// mIndex + 1000 x difficulty: the key of saves and scores
	[System.NonSerialized]
	public static int wave = 0;	// waves done in the current mission (the current wave - 1)
	// spawners open in the first wave (one more each wave)
	[System.NonSerialized]
	public static int[] mStartSpawner = {
		1,1,1,1,2,2, 2,2,2,3,3,3,
		3,3,3,3,4,4, 4,4,4,4,5,5,
		5,5,5,5,6,6, 6,6,6,7,7,8 };
	
	const int missionsNum = 36;
	// by difficulty: normal, nightmare, team of 3, TV man
	static float[] hpMul = { 1f, 3f, 2f, 2f };
	static float[] damageMul = { 1f, 2f, 1.5f, 1.5f };
	static float[] cashMul = { 1f, 1.5f, 1.25f, 1.25f };
	static float[] startCashMul = { 1f, 2f, 3f, 2f };
	
	bool loading = false;
	
	public virtual void Start (){
		gameObject.SendMessage("FadeIn", 0.3f);
	}
	
	// mission button: loads the mission's level ("level1".."level36") through the loading screen
	public virtual IEnumerator StartMission (int mission){
		// A second tap while fading out is ignored.
		if(loading) yield break;
		loading = true;
		mIndex = mission;
		// Mission 5 in nightmare gives 1005.
		mIndexD = mission + 1000 * difficulty;
		wave = 0;
		PlayerPrefs.SetString("sceneToLoad", "level" + (mission + 1));
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("loading");
		Application.LoadLevel("loading");
	}
	
	// per mission
	public static int MaxWaves (int index){
		if(index == 0) return 5;	// the tutorial
		// Missions 1..11 have 10 waves, 12..23 have 15, 24..35 have 20.
		return 10 + 5 * (index / 12);
	}
	
	public static int GetZombieNum (int index){
		// 2 at missions 0..5, up to 7 at 30..35.
		return 2 + index / 6;
	}
	
	public static int GetBirdsNum (int index){
		// None for 0..2, one for 3..11, two for 12..23, three for 24..35.
		return index < 3 ? 0 : 1 + index / 12;
	}
	
	public static int GetZombieDogsNum (int index){
		// None for 0..7, then one more every 7 missions: four at 29..35.
		return index < 8 ? 0 : 1 + (index - 8) / 7;
	}
	
	public static int GetZombieDogsNum (){
		return GetZombieDogsNum(mIndex);
	}
	
	// kinds 0 walker, 1 shambler, 2 crawler, 3 runner, 4 sprinter, 5 spitter: a mission has kinds below GetEnemyType()
	public static int GetEnemyType (){
		// Missions 0..5 get two kinds; from 24 on all six.
		return Mathf.Min(6, 2 + mIndex / 6);
	}
	
	// kinds below this come as crawlers
	public static int GetEnemyMinType (){
		return mIndex / 12;
	}
	
	// every sixth mission (4, 10, 16...) sends only its newest kind
	public static bool OneEnemyType (){
		return mIndex % 6 == 4;
	}
	
	// the one soldier a mission allows (5, 11, 17...: riflemen only), else -1
	public static int GetMissionSoldier (){
		return mIndex % 6 == 5 ? 0 : -1;
	}
	
	// bosses every 10th wave and in the final wave, from the fourth mission
	public static int GetBossNum (int w){
		if(mIndex < 3 || (w % 10 != 0 && w != WaveManager.maxWave)) return 0;
		// Wave 20 gives 2 bosses in normal, 3 in nightmare.
		return 1 + w / 20 + (difficulty == 1 ? 1 : 0);
	}
	
	// by difficulty, mission and wave
	public static int GetZombieHP (){
		// Mission 10, wave 5, normal: 80 × 1.5 × 2 = 240 HP; nightmare triples it to 720.
		return (int)(80f * (1f + mIndex * 0.05f) * (1f + wave * 0.2f) * hpMul[difficulty]);
	}
	
	public static float GetZombieDamage (){
		return 10f * (1f + mIndex * 0.02f) * (1f + wave * 0.05f) * damageMul[difficulty];
	}
	
	public static float GetZombieCashMul (){
		return cashMul[difficulty] * (1f + mIndex * 0.01f);
	}
	
	public static int StartCash (int cash){
		// 100 cash at mission 4 with a team: (100 + 200) × 3 = 900.
		return (int)((cash + 50 * mIndex) * startCashMul[difficulty]);
	}
	
	// no wave bonus in nightmare, nor for waves beyond the mission's own
	public static bool NoBonus (){
		return difficulty == 1 || wave >= MaxWaves(mIndex);
	}
	
	public static bool LastWave (){
		return wave + 1 >= WaveManager.maxWave;
	}
	
	// keeps the battle camera's rig over the battlefield (the spots and spawners), less far out when zoomed out
	public static void ClampCamera (Transform tr, float zoom){
		float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
		foreach(System.Type t in new System.Type[] { typeof(Spot), typeof(Spawner) })
			foreach(Object o in FindObjectsOfType(t)) {
				Vector3 s = ((Component)o).transform.position;
				minX = Mathf.Min(minX, s.x); maxX = Mathf.Max(maxX, s.x);
				minZ = Mathf.Min(minZ, s.z); maxZ = Mathf.Max(maxZ, s.z);
			}
		// No spots or spawners leave min above max; the camera is left alone.
		if(minX > maxX) return;
		// Margin 6 at zoom 20, 0.5 more per step below: zoom 10 gives 11.
		float m = 6f + (20f - zoom) * 0.5f;
		Vector3 p = tr.position;
		p.x = Mathf.Clamp(p.x, minX - m, maxX + m);
		p.z = Mathf.Clamp(p.z, minZ - m, maxZ + m);
		tr.position = p;
	}
	
	// missions and saved results
	public static int GetMissionsNum (){
		return missionsNum;
	}
	
	/// <summary>
	/// Every difficulty has the same number of missions.
	/// </summary>
	public static int GetMissionsNum (int dif){
		return missionsNum;
	}
	
	public static int GetFinishedMissionsNum (int dif){
		int n = 0;
		for(int i = 0; i < missionsNum; i++) if(PlayerPrefs.HasKey("Mission" + (i + 1000 * dif))) n++;
		return n;
	}
	
	// stars for waves played beyond the mission's own (the steps of WaveManager's victory)
	public static int GetStars (int key, int waveMax){
		// key % 1000 drops the difficulty; mission 12 (15 waves) reaching 25 has 10 extra, 2
		// stars.
		int extra = waveMax - MaxWaves(key % 1000);
		if(extra > 14) return 3;
		if(extra > 9) return 2;
		if(extra > 4) return 1;
		return 0;
	}
	
	public static int GetStarsNum (int dif){
		int n = 0;
		for(int i = 0; i < missionsNum; i++) {
			int k = i + 1000 * dif;
			if(PlayerPrefs.HasKey("Mission" + k)) n += GetStars(k, PlayerPrefs.GetInt("WaveMax" + k));
		}
		return n;
	}
	
	public static int GetTotalScore (int dif){
		int n = 0;
		// An unfinished mission has no key and adds 0.
		for(int i = 0; i < missionsNum; i++) n += PlayerPrefs.GetInt("Mission" + (i + 1000 * dif));
		return n;
	}
}
