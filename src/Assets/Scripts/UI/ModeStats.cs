/*
 * Fills the TextMesh at start with finished/total missions and earned/possible stars for the set
 * difficulty, counting three possible stars per mission.
 */
using UnityEngine;

[System.Serializable]
public class ModeStats : MonoBehaviour {
	public  int 	difficulty						= 0;
	
	public void Start () 
	{
		int missions 	= MissionManager.GetMissionsNum(difficulty);
		int finished 	= MissionManager.GetFinishedMissionsNum(difficulty);
		int stars 		= MissionManager.GetStarsNum(difficulty);
		((TextMesh)GetComponent(typeof(TextMesh))).text = finished+" / "+missions+"\n"+stars+" / "+(missions*3);
	}
}
