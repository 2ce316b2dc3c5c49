/*
 * Destroys its object at start if PlayerPrefs holds the configured key.
 */
using UnityEngine;

[System.Serializable]
public class RemoveWhenHasKey : MonoBehaviour {
	public string key 			= "";
	
	public void Start () 
	{
		if(PlayerPrefs.HasKey(key)) Destroy (gameObject);
	}
}
