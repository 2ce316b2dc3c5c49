/*
 * Sets this object's audio volume once, from MUI_data, when it wakes.
 */
using UnityEngine;

[System.Serializable]
public class VolumeSetup : MonoBehaviour {
	public virtual void Awake () {
		audio.volume = MUI_data.GetFloat(1);
	}
	public virtual void Update () {
	}
}
