/*
 * Inspector-set stats and gear for one soldier kind. GetHP scales the base hp by the best HP
 * upgrade the player owns.
 */
using UnityEngine;

[System.Serializable]
public class SetupSoldier
{
	public string myName;
	public int price = 100;
	public float hp = 100;
	public float speed = 3;
	public GameObject gun;
	public Material body;
	public Material helmet;
	public GameObject shieldPrefab;
	public int grenades;
	public int molotov;
	public int dynamite;
	public bool decoy;
	public bool civil;
	public bool immuneToThrowers;
	public bool birdHunter;
	public GameObject missile;
	public GameObject grenadePrefab;
	public int grenadeDelay;
	public bool sentryGun;
	public GameObject sentryGunPrefab;

	public int GetHP()
	{
		float mul = 1;
		// Only the first owned upgrade in the order 229, 228, 206, 205 counts, with no stacking:
		// hp 100 with 205 and 228 gives 220. The cast truncates, so 33 x 1.5 gives 49.
		if(UpgradeManager.Has(229)) mul = 2.5f;
		else if(UpgradeManager.Has(228)) mul = 2.2f;
		else if(UpgradeManager.Has(206)) mul = 2.0f;
		else if(UpgradeManager.Has(205)) mul = 1.5f;
		return (int) (hp * mul);
	}
}
