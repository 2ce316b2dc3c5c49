/*
 * Instantiates a grid of button prefabs and forwards text and callback setup to each one by index.
 */
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class ButtonManager : MonoBehaviour
{
	GameObject[] buttonGO;
	Button[] button;

	public virtual void Start()
	{
	}

	public virtual void Generate(Vector3 pos, Vector2 delta, int w, int h, GameObject prefab)
	{
		buttonGO = new GameObject[h];
		button = new Button[h];
		int i = 0;
		for (i = 0; i < h; i++)
		{
			// h is the total count, laid out row by row with w buttons per row; with w = 3, index
			// 4 lands in column 1, row 1, at pos + (delta.x, delta.y). w must not be zero.
			int wi = i % w;
			int hi = i / w;
			buttonGO[i] = (GameObject)Instantiate(prefab, pos + new Vector3(delta.x * wi, delta.y * hi, 0), Quaternion.identity);
			button[i] = (Button)buttonGO[i].GetComponent(typeof(Button));
		}
	}

	public virtual void SetText(int i, string s)
	{
		button[i].SetText(s);
	}

	public virtual void SetParentFunParam(int i, GameObject p, string fun, int param)
	{
		button[i].SetParentFunParam(p, fun, param);
	}

	public virtual Button GetButton(int i)
	{
		return button[i];
	}
	
}
