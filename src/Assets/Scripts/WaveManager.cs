/*
 * Runs a wave-based mission from its start to the scene that follows it. Start finds the spawners
 * and the team objects, restores a saved wave count and launches Idle. For each wave, Idle saves
 * progress, shows an intro panel, fills the spawners and polls the enemy count once a second, then
 * pays a prize. After the planned waves, a confirm window waits for FiveWavesMore or NoMoreWaves,
 * which act only while Idle holds fiveWavesQuestion set. Victory totals the cash and records the
 * best wave in PlayerPrefs, while losing every soldier hands control to Failure.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WaveManager : MonoBehaviour {
	/// <summary>
	/// TH FIVE WAVE MORE !!!
	/// </summary>
	public GameObject confirmWindow;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public AudioClip sfxFailed;
	public AudioClip sfxSuccesful;
	public AudioClip[] sfxStart;
	
	public Spawner[] spawner;
	public int maxSpawners = 10;
	
	public TextMesh text;
	public TextMesh hintText;
	
	[System.NonSerialized]
	public static int maxWave = 10;
	/// <summary>
	/// Number of the wave in progress (1-based once Idle increments it), or the completed count
	/// restored by Load.
	/// </summary>
	internal int wave = 0;
	internal MonsterScript monsterScript;
	internal TeamManager team;
	/// <summary>
	/// Set true before each click wait in Idle and cleared only by a left click above the bottom
	/// fifth of the screen.
	/// </summary>
	internal bool waitForMouse=false;
	
	/// <summary>
	/// index selects mission data from MissionManager, while indexD builds the PlayerPrefs keys
	/// used by Save, Load and ClearSave.
	/// </summary>
	internal int index;
	internal int indexD;
	
	/// <summary>
	/// Set only when the final planned wave ends; it also raises the victory minimum cash by 1000
	/// per star.
	/// </summary>
	internal int stars = 0;
	
	public bool fiveWavesQuestion = false;
	
	/// <summary>
	/// Lets only the first of EndGame or EndGameVictory start a scene load.
	/// </summary>
	bool ending=false;
	
	// Initialization
	public virtual void  Start (){
		
		MusicManager.Play(1);
		
		RenderSettings.fog = false;
		spawner = new Spawner[maxSpawners];
		index = MissionManager.mIndex;
		indexD = MissionManager.mIndexD;
		
		// Must run before Load, which raises maxWave from this base until it exceeds the saved
		// wave.
		maxWave=MissionManager.MaxWaves(index);
		
		star1.SetActive(false);
		star2.SetActive(false);
		star3.SetActive(false);
		for(int i=0; i<maxSpawners; i++) {
			// Objects are looked up by path, so for the default of 10 they are Spawners/spawner1
			// through Spawners/spawner10.
			spawner[i] = (Spawner)GameObject.Find("Spawners/spawner"+(i+1)).GetComponent(typeof(Spawner));
		}

		// Find components
		GameObject teamob = GameObject.Find ("Team");
		if (teamob) {
			team = (TeamManager)teamob.GetComponent(typeof(TeamManager));
			monsterScript = (MonsterScript)teamob.GetComponent(typeof(MonsterScript));
			team.gameObject.SendMessage("FadeIn", 2.0f);
		}
		
		Load();
		
		StartCoroutine(Idle());
	}

	// Waves pump!
	public virtual IEnumerator Idle (){
		int prize = 0;
		
		yield return null;
		
		team.Lock();
		while (wave < maxWave) {
			// Save runs from the second pass on, before the increment, so it stores the number of
			// waves finished; Load resumes there and the next wave begins one later.
			MissionManager.wave = wave;
			if(wave>0) Save();
			wave++;

			// With MUI_data flag 5 off, the intro panel appears only before the first wave.
			if(MUI_data.Get(5)||wave==1){
				text.gameObject.SetActive(true);
				if (wave == maxWave) text.text = Trl.Get("tFinalWave"); else text.text = Trl.Get("tWave")+" "+wave;
				
				hintText.text = Trl.Get("tZombieHP")+": "+MissionManager.GetZombieHP();
				// The integer overload of Random.Range excludes its upper bound, so keys tHint1 to
				// tHint16 are possible.
				hintText.text += "\n\n\n"+Trl.Get("tHint"+Random.Range(1,17));
				
				AdManager.ShowIcons("wave_left",true);
				AdManager.ShowIcons("wave_right",true);
				
				waitForMouse=true;
				while(waitForMouse){
					// mousePosition.y is measured from the bottom, so clicks in the lowest fifth
					// of the screen do not end the wait.
					if (Input.GetMouseButtonDown(0)) if (Input.mousePosition.y>Screen.height/5) waitForMouse=false;
					yield return null;
				}
			}
			
			AdManager.HideBanner();
			AdManager.ShowIcons("wave_left",false);
			AdManager.ShowIcons("wave_right",false);
			hintText.text = string.Empty;
			text.gameObject.SetActive(false);
			team.Unlock();

			team.SetWave(string.Empty);
			// Waits in one-second steps until at least one soldier exists and no tutorial is
			// running.
			while (team.SoldiersCount() < 1 || team.IsTutorial()) {
				yield return new WaitForSeconds(1);
			}
			FillSpawners();
			yield return new WaitForSeconds(2);
			if(MUI_data.Get(2)){
				int cl=Random.Range(0, sfxStart.Length);
				audio.clip = sfxStart[cl];
				audio.volume = MUI_data.GetFloat(2);
				audio.Play();
			}
			
			// The seed of 100 only makes the loop run; CountRemaining replaces it on the first
			// pass, and the wave ends once the count falls to zero or below.
			int count = 100;
			while (count > 0) {
				count = CountRemaining();
				team.SetWave(Trl.Get("tWave")+" "+wave+"/"+maxWave+"   "+Trl.Get("tZombies")+" "+count);
				if (team.SoldiersCount() < 1) {
					AdManager.ShowBanner();
					AdManager.ShowIcons("wave_left", false);
					AdManager.ShowIcons("wave_right", false);
					// Idle ends here with yield break, so no prize, save or victory follows.
					StartCoroutine(Failure());
					yield break;
				}

				yield return new WaitForSeconds(1);
			}

			team.ClearInterface();
			team.Lock();
			team.SetWave(string.Empty);
			// With wave 1 the prize is 100, with wave 3 it is 200, and from wave 4 it stays at
			// 250.
			prize = Mathf.Min(50 + wave * 50, 250);

			text.gameObject.SetActive(true);
			if (wave == maxWave) text.text = Trl.Get("tFinalWaveFinished"); else text.text = Trl.Get("tWave")+" "+wave+" "+Trl.Get("tFinished");
			
			if(MissionManager.NoBonus()) prize=0;
			else text.text += "\n\n"+Trl.Get("tBonus")+": $"+prize;
			
			waitForMouse=true;
			if(MUI_data.Get(5)){
				AdManager.ShowBanner();
				AdManager.ShowIcons("wave_left",true);
				AdManager.ShowIcons("wave_right",true);
				while(waitForMouse){
					if (Input.GetMouseButtonDown(0)) if (Input.mousePosition.y>Screen.height/5) waitForMouse=false;
					yield return null;
				}
			}
			AdManager.ShowIcons("wave_left",false);
			AdManager.ShowIcons("wave_right",false);
			
			// At the final planned wave this prize is not paid here; it is added to the victory
			// total, or replaced by the flat 1000 from FiveWavesMore.
			if (wave < maxWave) team.Restart(prize);
			else {
				text.text = string.Empty;
				confirmWindow.SetActive(true);
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get("t5WavesQuaestion");
				// Stars are counted against the mission's base wave count: with a base of 10, wave
				// 15 gives one star, 20 gives two and 25 gives three.
				if(wave>MissionManager.MaxWaves(index)+14){
					star3.SetActive(true);
					stars=3;
				}else if(wave>MissionManager.MaxWaves(index)+9){
					star2.SetActive(true);
					stars=2;
				}else if(wave>MissionManager.MaxWaves(index)+4){
					star1.SetActive(true);
					stars=1;
				}
				fiveWavesQuestion = true;
				yield return new WaitForSeconds(0.5f);
				while(fiveWavesQuestion) yield return null;
				star1.SetActive(false);
				star2.SetActive(false);
				star3.SetActive(false);
				confirmWindow.SetActive(false);
			}
			
			yield return null;
		}
		AdManager.ShowBanner();
		AdManager.ShowIcons("wave_left",false);
		AdManager.ShowIcons("wave_right",false);
		// Only the SaveMission flag is removed, and Load checks that flag, so the next start
		// begins at wave 0.
		ClearSave();
		if(MUI_data.Get(2)){
			audio.clip = sfxSuccesful;
			audio.Play();
		}
		text.text = Trl.Get("tMissionAccomplished");
		
		text.text=text.text+"\n\n"+Trl.Get("tCash")+": $"+team.GetCash();
		
		int bonus10=0;
		int bonusMul=10;
		if(UpgradeManager.Has(224)) bonusMul=40;
		else if(UpgradeManager.Has(223)) bonusMul=30;
		else if(UpgradeManager.Has(222)) bonusMul=20;
		// Integer percentage of cash, taken only above 10: for example 1500 cash with upgrade 222
		// gives 1500*20/100 = 300.
		if(team.GetCash()>10) bonus10=team.GetCash()*bonusMul/100;
		if(bonus10>0) text.text+="\n"+"+ "+bonusMul+"% x "+team.GetCash()+" = $"+bonus10;
		
		text.text=text.text+"\n"+Trl.Get("tBonus")+": $"+prize;
		
		int endCash=0;
		
		// Each extra wave pays (base/5)*100: a base of 10 reaching wave 20 gives 10 x 200 = 2000,
		// and a base of 12 gives 200 per wave because of integer division.
		int extraWaves=wave-MissionManager.MaxWaves(index);
		if(extraWaves>0){
			int waveBonus=MissionManager.MaxWaves(index)/5; //  every 5 wave extra bonus
			waveBonus*=100;
			text.text+="\n"+Trl.Get("tWaves")+": +"+extraWaves+" x "+waveBonus+" = $"+(extraWaves*waveBonus);
			endCash+=(extraWaves*waveBonus);
		}
		
		team.Restart(prize + bonus10 + endCash);

		// Tops up the total to 2000 plus 1000 per star: with two stars and 3100 cash, 900 is
		// added.
		int minCash=2000+stars*1000;
		if(team.GetCash()<minCash){
			int extraCash=minCash-team.GetCash();
			team.AddCash(extraCash);
			text.text+="\n"+Trl.Get("tBonus")+": $"+extraCash;
		}
		
		text.text+="\n\n"+Trl.Get("tMissionTotalCash")+": $"+team.GetCash();
		
		// The best wave per mission is kept, and it is overwritten only by a higher wave.
		if(PlayerPrefs.HasKey("WaveMax"+MissionManager.mIndexD)){
			int w = PlayerPrefs.GetInt("WaveMax"+MissionManager.mIndexD);
			if(w<wave) PlayerPrefs.SetInt("WaveMax"+MissionManager.mIndexD, wave);
		}else PlayerPrefs.SetInt("WaveMax"+MissionManager.mIndexD, wave);
		team.Victory();
		
		yield return new WaitForSeconds(0.5f);
		
		waitForMouse=true;
		while(waitForMouse){
			if (Input.GetMouseButtonDown(0)) if (Input.mousePosition.y>Screen.height/5 ) waitForMouse=false;
			yield return null;
		}

		StartCoroutine (EndGameVictory());
	}
	
	public virtual void FiveWavesMore (){
		if(fiveWavesQuestion) {
			fiveWavesQuestion = false;
			maxWave += 5;
			team.Restart( 1000 );
		}
	}
	
	public virtual void NoMoreWaves (){
		if(fiveWavesQuestion) fiveWavesQuestion = false;
	}
	
	/// <summary>
	/// Counts live zombies minus one, plus the remaining amount in every spawner; birdsAmount and
	/// dogsAmount are not counted.
	/// </summary>
	public virtual int CountRemaining (){
		int count = monsterScript.AliveZombieNum() - 1;
		for(int i=0; i<spawner.Length; i++) count += spawner[i].amount;
		return count;
	}
	
	public virtual IEnumerator Failure (){
		Time.timeScale = 1.0f;
		if(MUI_data.Get(2)){
			audio.clip = sfxFailed;
			audio.Play();
		}
		text.gameObject.SetActive(true);
		text.text = "\n\n"+Trl.Get("tMissionFailed");
		yield return new WaitForSeconds(0.5f);
		// This local variable hides the field, and any left click ends this wait, with no
		// screen-area filter.
		bool waitForMouse=true;
		while(waitForMouse){
			if (Input.GetMouseButtonDown(0)) waitForMouse=false;
			yield return null;
		}
		
		if(MissionManager.difficulty>0) PlayerPrefs.SetString("sceneToLoad", "menuGold");
		else PlayerPrefs.SetString("sceneToLoad", "menu");
		
		gameObject.SendMessage("FadeOut", 0.55f);
		MusicManager.Play(0);
		yield return new WaitForSeconds(0.5f);
		AdManager.SetScene("loading");
		Application.LoadLevel("loading");
	}

	// End Game, return to menu
	public virtual IEnumerator EndGame (){
		if(ending) yield break;
		
		Time.timeScale = 1.0f;
		ending=true;
		
		if(MissionManager.difficulty>0) PlayerPrefs.SetString("sceneToLoad", "menuGold");
		else PlayerPrefs.SetString("sceneToLoad", "menu");
		
		MusicManager.Play(0);
		gameObject.SendMessage("FadeOut", 0.55f);
		yield return new WaitForSeconds(0.5f);
		AdManager.SetScene("loading");
		Application.LoadLevel("loading");
	}
	
	// End Game, return to menu
	public virtual IEnumerator EndGameVictory (){
		if(ending) yield break;
		
		Time.timeScale = 1.0f;
		ending=true;
		
		PlayerPrefs.SetString("sceneToLoad", "saveQuestion");
		
		MusicManager.Play(0);
		gameObject.SendMessage("FadeOut", 0.55f);
		yield return new WaitForSeconds(0.5f);
		AdManager.SetScene("loading");
		Application.LoadLevel("loading");
	}

	// Fill spawners with zombies
	public virtual void FillSpawners (){
		int zombieNum = MissionManager.GetZombieNum(index);
		
		// Active spawners are the mission's starting count plus wave - 1, capped at the array
		// length: a start of 2 at wave 3 gives 4.
		int spNum=Mathf.Min(spawner.Length, MissionManager.mStartSpawner[index]+wave-1);
		
		int birdsNum = MissionManager.GetBirdsNum(index);
		
		int dogNum = MissionManager.GetZombieDogsNum(index);
		// Adds one dog per ten waves, but only to missions that already have dogs.
		if(dogNum>0) dogNum+=wave/10;
		
		int numPerZomb;
		// From the wave equal to the spawner count, each spawner gets 1 + (wave - length) more:
		// with 10 spawners, wave 12 adds 3, and the total is capped at 15 before the multiplier.
		if(wave<spawner.Length) numPerZomb=zombieNum;
		else numPerZomb=zombieNum+1+wave-spawner.Length;
		
		numPerZomb = Mathf.Min(15,numPerZomb);

		// Mega waves !!!
		float mul=1.0f;
		if(wave==5 || wave==10) mul = 1.5f;
		// The final-wave check comes second, so it overrides 1.5; the cast truncates, so 15
		// becomes 22 at 1.5 and 30 at 2.0.
		if(wave==maxWave) mul=2.0f;
		
		numPerZomb = (int)(numPerZomb*mul);

		int bossNum = MissionManager.GetBossNum(wave);
		if(bossNum>0) ZombieBasicBehavior.createBoss=bossNum;
		
		int i=0;
		// Every spawner is zeroed first, so those beyond spNum stay empty for this wave.
		for(; i<spawner.Length; i++) {
			spawner[i].amount = 0;
			spawner[i].birdsAmount = 0;
			spawner[i].dogsAmount = 0;
		}
		if(Debug.isDebugBuild) Debug.Log("Fill spawners dogNum: "+dogNum);
		for(i=0; i<spNum; i++) {
			spawner[i].amount = numPerZomb;
			spawner[i].birdsAmount = birdsNum;
			spawner[i].dogsAmount = dogNum;
		}
	}

	// Loading game
	public virtual void Load (){
		if(Debug.isDebugBuild)Debug.Log("Load attempt index "+indexD);
		// Without the saved flag, wave keeps its initial value and maxWave is unchanged.
		if (!PlayerPrefs.HasKey("SaveMission"+(indexD))) return;
		
		wave = PlayerPrefs.GetInt("Wave"+(indexD));
		while(wave>=maxWave) maxWave+=5;

		if(Debug.isDebugBuild)Debug.Log("Loaded wave "+wave);
	}

	// Saving game
	public virtual void Save (){
		PlayerPrefs.SetInt("SaveMission"+(indexD), 1);
		PlayerPrefs.SetInt("Wave"+(indexD), wave);
		
		if(Debug.isDebugBuild)Debug.Log("Save wave "+wave);
		team.Save(indexD);
		// Writes the flag, the wave and the team state, then flushes PlayerPrefs to storage.
		PlayerPrefs.Save();
	}

	public virtual void ClearSave (){
		if(Debug.isDebugBuild)Debug.Log("Savegame Cleared !!!");
		PlayerPrefs.DeleteKey("SaveMission"+(indexD));
	}
	
	public virtual void Update (){
		
	}
}
