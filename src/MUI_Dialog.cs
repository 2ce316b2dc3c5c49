/*
 * Confirm window for an upgrade: two texts and buttons set by other code. Its handlers either open
 * the shop or buy the upgrade through UpgradeManager, and every exit goes through Close, which
 * shows upgradeManager.objectToHide again.
 */
using UnityEngine;

[System.Serializable]
public class MUI_Dialog : MonoBehaviour {
	public TextMesh text0;
	public TextMesh text1;
	public GameObject[] button; // 0: get money (shop), 1: upgrade
	public UpgradeManager upgradeManager;
	
	public void SetText0(string s) { text0.text = s; }
	
	public void SetText1(string s) { text1.text = s; }
	
	public void HideButton(int i) { button[i].SetActive(false); }
	
	public void ShowButton(int i) { button[i].SetActive(true); }
	
	// the buttons' handlers
	public void GetMoney() {
		Close();
		// The dialog closes before the shop is asked to start, so it does not stay over the shop.
		upgradeManager.gameObject.SendMessage("StartShop");
	}
	
	public void Upgrade() {
		// The upgrade is made before Close, so the object shown again already reflects it.
		upgradeManager.Upgrade();
		Close();
	}
	
	public void Close() {
		gameObject.SetActive(false);
		if(upgradeManager.objectToHide) upgradeManager.objectToHide.SetActive(true);
	}
}
