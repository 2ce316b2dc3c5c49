/*
 * A reward banner that counts as ready while its object is active: Off hides it, waits delay
 * seconds and shows it again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActiveBanner: MonoBehaviour{
public int reward=500;
public float delay=120f;

public bool IsReady(){
	return gameObject.activeSelf;
}
public int GetReward(){
	return reward;
}
public IEnumerator Off(){
	gameObject.SetActive(false);
	yield return new WaitForSeconds(delay);
	gameObject.SetActive(true);
}
}
