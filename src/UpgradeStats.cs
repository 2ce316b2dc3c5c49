/*
 * On start, shows owned versus total upgrades for its difficulty in its TextMesh, for example "5 /
 * 120".
 */
using UnityEngine;

[System.Serializable]
public class UpgradeStats : MonoBehaviour {
	public int difficulty;
	
	public void Start () {
		int c = UpgradeManager.GetUpgradesCount(difficulty);
		int c2 = UpgradeManager.GetAllUpgradesCount(difficulty);
		((TextMesh)GetComponent(typeof(TextMesh))).text = "" + c + " / " + c2;
	}
}
