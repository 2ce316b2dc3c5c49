/*
 * Builds an upgrade tree screen from scene objects tagged "Upgrade", each carrying an
 * UpgradeSetup. Init must run first, since it fills the arrays that every instance method indexes.
 * Ownership of an upgrade is the PlayerPrefs key "Upgrade"+uIndex, and money is the "Cash" key. A
 * button click reaches StartDialogU, which fills the dialog and remembers numToUpgrade. The
 * parameterless Upgrade then buys that upgrade and sends UpdateButtons to refresh every button.
 * Static helpers count and query purchases without an instance.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeManager : MonoBehaviour {
	public GameObject buttonPrefab;
	public GameObject linkPrefab;
	public GameObject dialogGO;
	public GameObject objectToHide;
	public GameObject glow;
	public GameObject lockGO;
	public GameObject upgraded;
	
	// instance data
	
	GameObject[] buttonGO = null;
	Button[] button = null;
	UpgradeSetup[] upgrade = null;
	Vector3 uScale = new Vector3(0.8f, 0.8f, 0.8f);
	/// <summary>
	/// Becomes 0.8 when "shopCheapUpgrades" exists, and scales uPrice everywhere a price is shown,
	/// checked or charged. Example: 1000 becomes 800.
	/// </summary>
	float priceMul = 1f;
	
	// auto (not editor)
	[System.NonSerialized]
	public static int uNum = 0;
	/// <summary>
	/// Holds the position chosen in StartDialogU for the parameterless Upgrade.
	/// </summary>
	int numToUpgrade = -1;
	
	// static
	public static int GetUpgradesCount(int dif) {
		// Each difficulty owns a block of 200 key numbers starting at dif*200. Example: dif 1
		// checks Upgrade200 through Upgrade399.
		int ret = 0;
		dif *= 200;
		for(int i = 0; i < 200; i++) if(PlayerPrefs.HasKey("Upgrade" + (i+dif))) ret++;
		return ret;
	}
	
	public static int GetAllUpgradesCount(int dif) {
		if(dif >= 1) return 32; // nightmare
		else return 120; // normal
	}
	
	/// <summary>
	/// Keys 200 and above count only in a difficulty above 0 or after "gold_in_normal" is set.
	/// Lower keys count whenever they exist.
	/// </summary>
	public static bool Has(int i) {
		// 200 - NIGHTMARE UPGRADES, THERE IS NO NORMAL UPGRADE WITH 200 INDEX
		if(i >= 200) return (MissionManager.difficulty > 0 || PlayerPrefs.HasKey("gold_in_normal"))
			&& PlayerPrefs.HasKey("Upgrade" + i);
		else return PlayerPrefs.HasKey("Upgrade" + i);
	}
	
	public void Init() {
		if(PlayerPrefs.HasKey("shopCheapUpgrades")) priceMul = 0.8f;
		GameObject[] uGO = GameObject.FindGameObjectsWithTag("Upgrade");
		// Each tagged object must carry an UpgradeSetup and a child named "Text" with a TextMesh,
		// or the lookups below fail.
		uNum = uGO.Length;
		if(Debug.isDebugBuild) Debug.Log("Upgrades num: " + uNum);
		buttonGO = new GameObject[uNum];
		button = new Button[uNum];
		upgrade = new UpgradeSetup[uNum];
		
		Transform bParent = GameObject.Find("Buttons").transform;

		int maxUpgradeIndex = 0;
		for(int i = 0; i < uNum; i++) {
			buttonGO[i] = uGO[i];
			// The z position is zeroed so that all buttons share one plane. The lock and link
			// depths below are set relative to it.
			buttonGO[i].transform.position = new Vector3(buttonGO[i].transform.position.x, 
				buttonGO[i].transform.position.y, 0);
			buttonGO[i].transform.localScale = uScale;
			
			// set button component
			buttonGO[i].AddComponent(typeof(Button));
			upgrade[i] = (UpgradeSetup)buttonGO[i].GetComponent(typeof(UpgradeSetup));
			// This ends one past the largest uIndex, giving the range for the free-index scan.
			// Example: uIndex values 0, 3 and 5 give 6.
			if(upgrade[i].uIndex >= maxUpgradeIndex) maxUpgradeIndex = upgrade[i].uIndex + 1;
			button[i] = (Button)buttonGO[i].GetComponent(typeof(Button));
			button[i].textMesh = (TextMesh)buttonGO[i].transform.Find("Text").GetComponent(typeof(TextMesh));
			button[i].textMesh.transform.localScale = new Vector3(0.9f, 
				button[i].textMesh.transform.localScale.y, 
				button[i].textMesh.transform.localScale.z);
			
			// lock
			button[i].lockGO = (GameObject)Instantiate(lockGO, 
				buttonGO[i].transform.position - new Vector3(0, 0, 0.001f),
				Quaternion.identity);
			button[i].lockGO.transform.parent = buttonGO[i].transform;
			// The lock is created hidden.
			button[i].lockGO.SetActive(false);
			
			// colors
			if(MissionManager.difficulty == 0) {
				button[i].SetColorEnable(new Color(0.3f, 0.6f, 0.5f));
				button[i].textMesh.color = new Color(0.3f, 0.6f, 0.5f);
				button[i].colorDisable = new Color(0.3f, 0.6f, 0.5f, 0.4f);
			} else {
				button[i].SetColorEnable(new Color(0.8f, 0.6f, 0.4f));
				button[i].textMesh.color = new Color(0.8f, 0.6f, 0.4f);
				button[i].colorDisable = new Color(0.8f, 0.6f, 0.4f, 0.6f);
			}
			
			button[i].textMesh.transform.localPosition = new Vector3(0, -0.49f, 0);
			
			// glow
			button[i].glow = (GameObject)Instantiate(glow, buttonGO[i].transform.position, 
				Quaternion.identity);
			// The glow is 1.14 × 0.8 = 0.912 per axis, slightly larger than the button.
			button[i].glow.transform.localScale = 114f/100f * uScale;
			button[i].glow.transform.parent = buttonGO[i].transform;
			
			// upgraded
			if(upgraded) {
				button[i].upgraded = (GameObject)Instantiate(upgraded, buttonGO[i].transform.position, 
					Quaternion.identity);
				button[i].upgraded.transform.localScale = uScale * 113f/100f;
				button[i].upgraded.transform.parent = buttonGO[i].transform;
			} else button[i].upgraded = null;
		}
		
		if(Debug.isDebugBuild) Debug.Log("First free upgrade index: " + maxUpgradeIndex);

		// links
		for(int i = 0; i < uNum; i++) {
			// When a prerequisite is found, a link is placed midway between the two buttons with
			// its z scale halved. It is turned to face the prerequisite and set at z 0.03.
			int j = GetPrevIndex(i);
			if(j >= 0) { // have to draw link
				Vector3 pos = (buttonGO[i].transform.position + buttonGO[j].transform.position) / 2;
				Transform trP = buttonGO[j].transform;
				GameObject link = (GameObject)Instantiate(linkPrefab, pos, trP.rotation);
				float lScale = link.transform.localScale.z * 0.5f;
				link.transform.localScale = new Vector3(link.transform.localScale.x,
					link.transform.localScale.y, lScale);
				link.transform.LookAt(trP.position);
				float height = 3/100f;
				link.transform.position = new Vector3(link.transform.position.x,
					link.transform.position.y, height);
			}
		}
		
		// This needs all three arrays filled, so it comes after the loop above.
		UpdateButtons();
		
		string freeUpgrades = "Free upgrade index:";
		int countFreeUpgrade = 0;
		// This is a debug-only scan for numbers below maxUpgradeIndex that no button uses,
		// checking each number against every button. Example: uIndex values 0, 3 and 5 report 1, 2
		// and 4.
		for(int i = 0; i < maxUpgradeIndex; i++) {
			bool flee = true;
			for(int j = 0; j < uNum; j++) {
				if(upgrade[j].uIndex == i) {
					flee = false;
					break;
				}
			}
			if(flee) {
				freeUpgrades += i + ",";
				countFreeUpgrade++;
			}
		}
		
		if(Debug.isDebugBuild) Debug.Log("Free indexes: " + countFreeUpgrade);
		if(Debug.isDebugBuild) Debug.Log(freeUpgrades);
	}

	/// <summary>
	/// Maps uPrev, which is an uIndex, back to an array position by linear search. The first match
	/// wins. It returns -1 when uPrev is negative or no button has that uIndex.
	/// </summary>
	public int GetPrevIndex(int k) {
		int ret = 0;
		if(upgrade[k].uPrev < 0) ret = -1;
		else {
			int prev = upgrade[k].uPrev;
			ret = -1;
			for(int i = 0; i < uNum; i++) if(upgrade[i].uIndex == prev) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Deletes only the keys of upgrades present in this scene, then saves.
	/// </summary>
	public void ClearUpgrades() {
		for(int i = 0; i < uNum; i++) {
			PlayerPrefs.DeleteKey("Upgrade" + upgrade[i].uIndex);
		}
		
		PlayerPrefs.Save();
	}
	
	public bool Upgraded(int i) {
		return PlayerPrefs.HasKey("Upgrade" + upgrade[i].uIndex);
	}
	
	/// <summary>
	/// True when the upgrade is not owned and either has no prerequisite or its prerequisite key
	/// exists. The key is read directly, without the difficulty gate used in Has.
	/// </summary>
	public bool CanUpgrade(int i) {
		return !PlayerPrefs.HasKey("Upgrade" + upgrade[i].uIndex)
			&&
			(upgrade[i].uPrev < 0 || 
				PlayerPrefs.HasKey("Upgrade" + upgrade[i].uPrev));
	}
	
	/// <summary>
	/// The listed uIndex values get a fixed amount appended to a shared translated label. Any other
	/// value translates its own uName.
	/// </summary>
	public string GetUpgradeName(int i) {
		int index = upgrade[i].uIndex;
		string str = string.Empty;
		switch(index) {
			// grenade dam
		case 121: str = Trl.Get("tGDam50") + " 500"; break;
		case 122: str = Trl.Get("tGDam50") + " 800"; break;
		case 123: str = Trl.Get("tGDam50") + " 1300"; break;
		case 124: str = Trl.Get("tGDam50") + " 2000"; break;
			
			// dynamite dam
		case 160: str = Trl.Get("tGDam50") + " 3000"; break;
		
			// gef dam
		case 33: str = Trl.Get("tGDam50") + " 300"; break;
		case 34: str = Trl.Get("tGDam50") + " 400"; break;
		case 36: str = Trl.Get("tGDam50") + " 700"; break;
		case 37: str = Trl.Get("tGDam50") + " 1200"; break;
			// add 4 gef
		case 159: str = Trl.Get("tGDam50") + " 2000"; break;
			// team size
		case 5: str = Trl.Get("tTeamSize") + " 4"; break;
		case 6: str = Trl.Get("tTeamSize") + " 5"; break;
		case 7: str = Trl.Get("tTeamSize") + " 6"; break;
		case 8: str = Trl.Get("tTeamSize") + " 8"; break;
		case 9: str = Trl.Get("tTeamSize") + " 32"; break;
			// airstrike dam
		case 48: str = Trl.Get("tuAirstrikeDamage") + " 1000"; break;
		case 49: str = Trl.Get("tuAirstrikeDamage") + " 1500"; break;
		case 50: str = Trl.Get("tuAirstrikeDamage") + " 2000"; break;
			// slots upgrade
		case 146: str = Trl.Get("tuSlotUpgrade") + " 2"; break;
		case 147: str = Trl.Get("tuSlotUpgrade") + " 3"; break;
			// cash mul
		case 218: str = Trl.Get("tuExtraCash") + " +500$"; break;
		case 219: str = Trl.Get("tuExtraCash") + " +1000$"; break;
		case 220: str = Trl.Get("tuExtraCash") + " +1500$"; break;
		case 221: str = Trl.Get("tuExtraCash") + " +2000$"; break;
			// bonus end battle
		case 222: str = Trl.Get("tuEndBonus") + " 20%"; break;
		case 223: str = Trl.Get("tuEndBonus") + " 30%"; break;
		case 224: str = Trl.Get("tuEndBonus") + " 40%"; break;
			// more bullets
		case 225: str = Trl.Get("tuBullets") + " 1"; break;
		case 226: str = Trl.Get("tuBullets") + " 2"; break;
		case 227: str = Trl.Get("tuBullets") + " 3"; break;
			// heal price
		case 45: str = Trl.Get("tuHealPrice") + " -20%"; break;
		case 46: str = Trl.Get("tuHealPrice") + " -40%"; break;
		case 47: str = Trl.Get("tuHealPrice") + " -60%"; break;
			// hp inc
		case 205: str = Trl.Get("tuIncreaseHP") + " +50%"; break;
		case 206: str = Trl.Get("tuIncreaseHP") + " +100%"; break;
		case 228: str = Trl.Get("tuIncreaseHP") + " +120%"; break;
		case 229: str = Trl.Get("tuIncreaseHP") + " +150%"; break;
		default:
			str = Trl.Get(upgrade[i].uName);
			break;
		}
		return str;
	}
	
	/// <summary>
	/// Uses the same index mapping as GetUpgradeName. The default case translates uName with "D"
	/// appended.
	/// </summary>
	public string GetUpgradeDescr(int i) {
		int index = upgrade[i].uIndex;
		string d = string.Empty;
		switch(index) {
			// grenade dam
		case 121: d = Trl.Get("tuDynamiteDamD") + " 500."; break;
		case 122: d = Trl.Get("tuDynamiteDamD") + " 800."; break;
		case 123: d = Trl.Get("tuDynamiteDamD") + " 1300."; break;
		case 124: d = Trl.Get("tuDynamiteDamD") + " 2000."; break;
			
			// dynamite dam
		case 160: d = Trl.Get("tuDynamiteDamD") + " 3000."; break;
			
			// gef dam
		case 33: d = Trl.Get("tGDam50D") + " 300"; break;
		case 34: d = Trl.Get("tGDam50D") + " 400"; break;
		case 36: d = Trl.Get("tGDam50D") + " 700"; break;
		case 37: d = Trl.Get("tGDam50D") + " 1200"; break;
			// add 4 gef
		case 159: d = Trl.Get("tGDam50D") + " 2000"; break;
			// airstrike dam
		case 48: d = Trl.Get("tuAirstrikeDamageD") + " 1000"; break;
		case 49: d = Trl.Get("tuAirstrikeDamageD") + " 1500"; break;
		case 50: d = Trl.Get("tuAirstrikeDamageD") + " 2000"; break;
			// team size
		case 5: d = Trl.Get("tTeamSizeD") + " 4"; break;
		case 6: d = Trl.Get("tTeamSizeD") + " 5"; break;
		case 7: d = Trl.Get("tTeamSizeD") + " 6"; break;
		case 8: d = Trl.Get("tTeamSizeD") + " 8"; break;
		case 9: d = Trl.Get("tTeamSizeD") + " 32"; break;
			// slots upgrade
		case 146: d = Trl.Get("tuSlotUpgradeD") + " 2"; break;
		case 147: d = Trl.Get("tuSlotUpgradeD") + " 3"; break;
			// cash mul
		case 218: d = Trl.Get("tuExtraCashD") + " 500$"; break;
		case 219: d = Trl.Get("tuExtraCashD") + " 1000$"; break;
		case 220: d = Trl.Get("tuExtraCashD") + " 1500$"; break;
		case 221: d = Trl.Get("tuExtraCashD") + " 2000$"; break;
			// bonus end battle
		case 222: d = Trl.Get("tuEndBonusD") + " 20%"; break;
		case 223: d = Trl.Get("tuEndBonusD") + " 30%"; break;
		case 224: d = Trl.Get("tuEndBonusD") + " 40%"; break;
			// more bullets
		case 225: d = Trl.Get("tuBulletsD") + " 1"; break;
		case 226: d = Trl.Get("tuBulletsD") + " 2"; break;
		case 227: d = Trl.Get("tuBulletsD") + " 3"; break;
			// heal price
		case 45: d = Trl.Get("tuHealPriceD") + " 20%"; break;
		case 46: d = Trl.Get("tuHealPriceD") + " 40%"; break;
		case 47: d = Trl.Get("tuHealPriceD") + " 60%"; break;
			// hp inc
		case 205: d = Trl.Get("tuIncreaseHPD") + " 50%"; break;
		case 206: d = Trl.Get("tuIncreaseHPD") + " 100%"; break;
		case 228: d = Trl.Get("tuIncreaseHPD") + " 120%"; break;
		case 229: d = Trl.Get("tuIncreaseHPD") + " 150%"; break;
		default:
			d = Trl.Get(upgrade[i].uName + "D");
			break;
		}
		
		// In a difficulty above 0 without "gold_in_normal", the nightmare-only note is appended,
		// matching the gate in Has.
		if(MissionManager.difficulty > 0 && !PlayerPrefs.HasKey("gold_in_normal")) {
			d += "\n\n" + Trl.Get("tOnlyNightmare");
		}
		return d;
	}
	
	/// <summary>
	/// Re-derives each button from the saved keys. Glow and overlay are cleared first, so an
	/// earlier state never lingers.
	/// </summary>
	public void UpdateButtons() {
		for(int i = 0; i < uNum; i++) {
			string buttonString = GetUpgradeName(i);
			button[i].glow.SetActive(false);
			if(button[i].upgraded) button[i].upgraded.SetActive(false);
			if(!Upgraded(i)) {
				// The cast truncates the discounted price. Example: uPrice 999 × 0.8 shows $799.
				buttonString += "\n" + "$" + GlobalUtilities.FormatCash((int)(upgrade[i].uPrice * priceMul));
			} else {
				if(button[i].upgraded) button[i].upgraded.SetActive(true);
			}
			
			// Glow marks an upgrade that can be bought. The button stays clickable when the
			// upgrade is buyable or owned, and is disabled otherwise.
			if(CanUpgrade(i) && !Upgraded(i)) button[i].glow.SetActive(true);
			if(CanUpgrade(i) || Upgraded(i)) button[i].Enable();
			else button[i].Disable();
			button[i].SetTextNoTranslate(buttonString);
			// Re-binds the click so that it calls StartDialogU on this object with the button's
			// position.
			button[i].SetParentFunParam(gameObject, "StartDialogU", i);
		}
	}
	
	public void StartDialogU(int i) {
		if(objectToHide) objectToHide.SetActive(false);
		
		dialogGO.SetActive(true);
		string descr = GetUpgradeDescr(i);
		// The fee shows only for an unowned upgrade. With the discount it shows the full price,
		// the 20% cut and the result.
		if(!PlayerPrefs.HasKey("Upgrade" + upgrade[i].uIndex)) {
			if(PlayerPrefs.HasKey("shopCheapUpgrades"))
				descr += "\n\n" + Trl.Get("tActivationFee") + ":  $" + upgrade[i].uPrice + " - 20% = $" + (upgrade[i].uPrice * priceMul);
			else
				descr += "\n\n" + Trl.Get("tActivationFee") + ":  $" + (upgrade[i].uPrice * priceMul);
		}
		numToUpgrade = i;
		dialogGO.SendMessage("SetText0", GetUpgradeName(i));
		dialogGO.SendMessage("SetText1", descr);
		// Both dialog buttons are hidden, then at most one is shown. Button 0 shows when cash is
		// short and a shop exists. Button 1 shows when the upgrade is affordable and CanUpgrade
		// allows it.
		dialogGO.SendMessage("HideButton", 0);
		dialogGO.SendMessage("HideButton", 1);
		if(PlayerPrefs.GetInt("Cash") < upgrade[i].uPrice * priceMul) {
			if(!Platform.noShop)
				dialogGO.SendMessage("ShowButton", 0);
		} else {
			if(CanUpgrade(i)) dialogGO.SendMessage("ShowButton", 1);
		}
	}
	
	public void Upgrade() {
		Upgrade(numToUpgrade);
	}
	
	public void Upgrade(int i) {
		// Owned upgrades and short cash return silently. The prerequisite is not checked here.
		if(PlayerPrefs.HasKey("Upgrade" + upgrade[i].uIndex)) return;
		if(PlayerPrefs.GetInt("Cash") < upgrade[i].uPrice * priceMul) return;
		AdJpController.GA_LogEvent("Upgrade", "Unlocked", Trl.Get(upgrade[i].uName), (long)(upgrade[i].uPrice * priceMul));
		// The discounted price is subtracted, then truncated. Example: Cash 1500 and a price of
		// 1000 × 0.8 leave 700.
		PlayerPrefs.SetInt("Cash", (int)(PlayerPrefs.GetInt("Cash") - upgrade[i].uPrice * priceMul));
		PlayerPrefs.SetInt("Upgrade" + upgrade[i].uIndex, 1);
		PlayerPrefs.Save();
		// SendMessage reaches UpdateButtons on every component of this object.
		gameObject.SendMessage("UpdateButtons");
		AdManager.CheckBannerOff();
	}
}
