/*
 * Shifts the object's local x once at start by offset scaled to screen aspect: zero at 4:3, the
 * full offset at 16:9 ((1.778 − 1.333) / 0.444 = 1).
 */
using UnityEngine;

[System.Serializable]
public class MoveMenuButtonToSide : MonoBehaviour {
	public    float 	offset						= 0;
	
	public void Start () 
	{
		float scr 	= 1f*Screen.width/(1f*Screen.height);
			  scr  -= 1.3333334f;
			  scr	/= 0.44444445f;
		float x 	= transform.localPosition.x + offset*scr;
		transform.localPosition	= new Vector3(x, transform.localPosition.y, transform.localPosition.z); 
	}
	
	public void Update () 
	{}
}
