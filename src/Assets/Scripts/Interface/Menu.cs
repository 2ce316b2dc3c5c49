/*
 * Drives the menu camera. On start it sets the zoom and position, fades in, makes sure a saved
 * cash value exists, refreshes the buttons, shows ads and applies the camera tilt. Each frame it
 * reads MUI_Input to zoom or pan, keeping the camera inside a fixed box. The coroutines fade out,
 * then load a named scene.
 */
using UnityEngine;

[System.Serializable]
public class Menu : MonoBehaviour
{
	public TextMesh cashText;
	public GameObject noScrollWhenThisActive;

	Vector3 destination;
	bool drag;
	int starty;
	int startx;
	int zoomMin = -12;
	int zoomMax = -4;
	Vector3 mousePos;
	bool zoom;

	public void Start()
	{
		var pos = transform.position;
		pos.z = -7f;
		transform.position = pos;
		// Zoom(0) clamps the z of -7 into the range -12 to -4, so z stays at -7.
		Zoom(0);
		pos = transform.position;
		pos.y = 1.5f;
		pos.x = 0;
		transform.position = pos;

		gameObject.SendMessage("FadeIn", 0.3f);

		if (!PlayerPrefs.HasKey("Cash")) PlayerPrefs.SetInt("Cash", 0);
		destination = transform.position;

		gameObject.SendMessage("Init");
		gameObject.SendMessage("UpdateButtons");

		AdManager.CheckBannerOff();
		AdManager.ShowBanner();
		AdManager.ShowFullScreen("levels");
		
		Switch2D3D();
	}

	public void Switch2D3D()
	{
		// The flag picks a tilt of 335 degrees or a level view. UpdateButtons then copies that
		// tilt to the upgrade objects.
		if (MUI_data.Get(7))
		{
			var angles = transform.localEulerAngles;
			angles.x = 335;
			transform.localEulerAngles = angles;
		}
		else
		{
			var angles = transform.localEulerAngles;
			angles.x = 0;
			transform.localEulerAngles = angles;
		}
		UpdateButtons();
	}

	public void UpdateButtons()
	{
		cashText.text = GlobalUtilities.getCurrentCash();

		// Each object tagged Upgrade takes the camera's x rotation, so it stays angled like the
		// view.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Upgrade"))
		{
			var angles = go.transform.localEulerAngles;
			angles.x = transform.localEulerAngles.x;
			go.transform.localEulerAngles = angles;
		}
	}

	public void Scroll(Vector2 v)
	{
		if (noScrollWhenThisActive && noScrollWhenThisActive.activeSelf) return;

		var speed = 11f / Screen.width;
		// Panning speeds up as the camera zooms out. At z -7 the factor is 1 + 2/5 = 1.4, at -4 it
		// is 0.8, and at -12 it is 2.4.
		speed *= (1f + (-transform.position.z - 5) / 5f);

		transform.position -= (Vector3)(speed * v);
		var pos = transform.position;
		// After the move, the position is clamped to x -7..7 and y -20..9.
		pos.x = Mathf.Clamp(pos.x, -7, 7);
		pos.y = Mathf.Clamp(pos.y, -20, 9);
		transform.position = pos;
	}

	public void Zoom(float a)
	{
		var pos = transform.position;
		pos.z = Mathf.Clamp(pos.z + a, zoomMin, zoomMax);
		transform.position = pos;
	}

	public void Update()
	{
		// Zoom takes precedence, so a frame never both zooms and pans.
		if (MUI_Input.zoom) Zoom(MUI_Input.zoomVal);
		else if (MUI_Input.drag) Scroll(MUI_Input.vDrag);
		else if (Debug.isDebugBuild)
		{
			// PLACE HOLDER TEST - Speed up cash collection
			if (Input.GetKeyDown(KeyCode.C))
			{
				PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + 1000);
				UpdateButtons();
			}
			if (Input.GetKeyDown(KeyCode.D))
			{
				PlayerPrefs.SetInt("Cash", 0);
				UpdateButtons();
			}
		}
	}

	public System.Collections.IEnumerator MainMenu()
	{
		gameObject.SendMessage("FadeOut", 0.35f);
		// The wait is 0.3 seconds, slightly shorter than the 0.35-second fade, before the scene
		// changes.
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("mainmenu");
		Application.LoadLevel("mainmenu");
	}

	public System.Collections.IEnumerator Play()
	{
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("missions");
		Application.LoadLevel("missions");
	}

	public System.Collections.IEnumerator StartShop()
	{
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		AdManager.SetScene("shop");
		Application.LoadLevel("shop");
	}
}
