/*
 * Initialises Trl, waits 0.3 seconds, then activates objtostart.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class starter : MonoBehaviour {

	public GameObject objtostart;
		
	public IEnumerator Start() {
		Trl.Init();
		
		yield return new WaitForSeconds(0.3f);
		objtostart.SetActive(true);
	}
}
