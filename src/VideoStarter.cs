/*
 * Starts a video through AdManager, then deactivates its own object.
 */
using UnityEngine;

 [System.Serializable]
public class VideoStarter : MonoBehaviour {

	public void StartVideo() {
		AdManager.StartVideo();
		gameObject.SetActive(false);
	}
}
