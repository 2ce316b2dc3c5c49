using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActiveBanner: MonoBehaviour{
public int reward=500;
public float delay=120f;
private bool ready=true;

public bool IsReady(){
	return ready;
}
public int GetReward(){
	return reward;
}
public IEnumerator Off(){
	ready=false;
	gameObject.SetActive(false);
	yield return new WaitForSeconds(delay);
	gameObject.SetActive(true);
	ready=true;
}
}
