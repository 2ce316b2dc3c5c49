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
		var zero = -7f;
		var temp1 = transform.position;
		temp1.z = zero;
		transform.position = temp1;
		Zoom(0);
			var height = 1.5f;
			var temp2 = transform.position;
			temp2.y = height;
			transform.position = temp2;
			var width = 0;
			var temp3 = transform.position;
			temp3.x = width;
			transform.position = temp3;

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
		if (MUI_data.Get(7))
		{
			float num = 335;
			var temp1 = transform.localEulerAngles;
			temp1.x = num;
			transform.localEulerAngles = temp1;
		}
		else
		{
			float num2 = 0;
			var temp2 = transform.localEulerAngles;
			temp2.x = num2;
			transform.localEulerAngles = temp2;
		}
		UpdateButtons();
	}

	public void UpdateButtons()
	{
		var cash = Trl.Get("tCash");
		cashText.text = GlobalUtilities.getCurrentCash();

		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Upgrade"))
		{
			float num = transform.localEulerAngles.x;
			var temp = go.transform.localEulerAngles;
			temp.x = num;
			go.transform.localEulerAngles = temp;
		}
	}

	public void Scroll(Vector2 v)
	{
		if (noScrollWhenThisActive && noScrollWhenThisActive.activeSelf) return;

		var speed = 11f / Screen.width;
		speed *= (1f + (-transform.position.z - 5) / 5f);

		transform.position -= (Vector3)(speed * v);
		var temp1 = Mathf.Clamp(transform.position.x, -7, 7);
		var temp2 = transform.position;
		temp2.x = temp1;
		transform.position = temp2;

		var temp3 = Mathf.Clamp(transform.position.y, -20, 9);
		var temp4 = transform.position;
		temp4.y = temp3;
		transform.position = temp4;
	}

	public void Zoom(float a)
	{
		var temp1 = Mathf.Clamp(transform.position.z + a, zoomMin, zoomMax);
		var temp2 = transform.position;
		temp2.z = temp1;
		transform.position = temp2;
	}

	public void Update()
	{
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
