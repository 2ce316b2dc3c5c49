/*
 * Single-button dialog under a parent that handles FadeIn and FadeOut messages. Setup hides the
 * menu buttons, moves the parent to y 50 and wires the OK button. Hide, which Escape also
 * triggers, fades the parent, restores the buttons and returns the parent to the position saved by
 * SafeCameraPos. SafeCameraPos therefore has to be called before Setup.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DialogWindow : MonoBehaviour
{
	public GameObject buttons;
	Button button;
	TextMesh textMesh;
	TextMesh textDMesh;
	Vector3 startPos;

	public virtual void Start()
	{
		button = (Button)transform.Find("ButtonOK").GetComponent(typeof(Button));
		textMesh = (TextMesh)transform.Find("Text").GetComponent(typeof(TextMesh));
		textDMesh = (TextMesh)transform.Find("TextD").GetComponent(typeof(TextMesh));
		buttons.SetActive(true);
		// Starts hidden once its child references are cached.
		gameObject.SetActive(false);
	}
	
	public virtual void SafeCameraPos()
	{
		startPos = transform.parent.position;
	}

	public virtual void Setup(string text, string textD, string buttonText, GameObject buttonGO, string fun, int param)
	{
		buttons.SetActive(false);
		transform.parent.position = new Vector3(0, 50, transform.parent.position.z);
		textMesh.text = text;
		textDMesh.text = textD;
		button.gameObject.SetActive(true);
		button.SetText(buttonText);
		button.SetParentFunParam(buttonGO, fun, param);
	}

	public virtual void DisableStart()
	{
		button.gameObject.SetActive(false);
	}

	public virtual IEnumerator Hide()
	{
		// Blocks every Button's action during the fade; Unlock runs after 0.3 seconds.
		Button.Lock();
		transform.parent.gameObject.SendMessage("FadeOut", 0.3f);
		yield return new WaitForSeconds(0.3f);
		transform.parent.gameObject.SendMessage("FadeIn", 0.3f);
		Button.Unlock();
		buttons.SetActive(true);
		gameObject.SetActive(false);
		transform.parent.position = startPos;
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			StartCoroutine(Hide());
		}
	}
	
}
