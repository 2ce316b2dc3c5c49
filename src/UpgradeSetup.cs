/*
 * Holds an upgrade's key number, name, price and prerequisite number, which is negative for none.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeSetup : MonoBehaviour {
	public int uIndex = 0;
	public string uName = "name";
	public int uPrice = 1000;
	public int uPrev = 0;
}
