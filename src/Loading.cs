/*
 * Loads the scene named in the sceneToLoad preference after recording it with AdManager.SetScene;
 * with exitApp set, it only shows three dots.
 */
using UnityEngine;

[System.Serializable]
public class Loading : MonoBehaviour
{
	public bool exitApp;

	public virtual void Start()
	{
		if (exitApp)
		{
			((TextMesh)GetComponent(typeof(TextMesh))).text = "...";
			AdManager.ResetTime();
		}
		else
		{
			((TextMesh)GetComponent(typeof(TextMesh))).text = Trl.Get("tLoading");
		}
		if (exitApp)
		{
			return;
		}
		AdManager.SetScene(PlayerPrefs.GetString("sceneToLoad"));
		Application.LoadLevel(PlayerPrefs.GetString("sceneToLoad"));
	}
	
}
