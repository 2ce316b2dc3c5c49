/*
 * Keeps its object only on Android and iPhone, destroying it elsewhere.
 */
using UnityEngine;

[System.Serializable]
public class MobileOnly : MonoBehaviour {
	public void Awake () {
		if(Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer) 
				Destroy(this);
		else Destroy(gameObject);
	}
}
