/*
 * Shows or hides menu buttons by how many of each item is left. A button and its TextMesh share
 * one index per item: 1 grenade, 5 molotov, 6 dynamite, 3 accuracy.
 */
using System;
using UnityEngine;

[Serializable]
public class SoldierMenu : MonoBehaviour
{
	public GameObject[] button;
	public TextMesh[] text;
	
	public virtual void Start()
	{
		var t = GameObject.Find("Team");
		var tm = ((TeamManager)t.GetComponent(typeof(TeamManager)));
		((SetupText)text[3].GetComponent(typeof(SetupText))).SetTeam(tm);
	}
	
	public virtual void SetGrenade(int a)
	{
		// A count below 1 hides the button and leaves its old label text as it was.
		if (a < 1) button[1].SetActive(false);
		else {
			text[1].text = ""+a;
			button[1].SetActive(true);
		}
	}
	
	public virtual void SetMolotov(int a)
	{
		if (a < 1) button[5].SetActive(false);
		else {
			text[5].text = ""+a;
			button[5].SetActive(true);
		}
	}
	
	public virtual void SetDynamite(int a)
	{
		if (a < 1) button[6].SetActive(false);
		else {
			text[6].text = ""+a;
			button[6].SetActive(true);
		}
	}
	
	public virtual void SetAccuracy(int a)
	{
		if (a < 1) button[3].SetActive(false);
		else {
			// Accuracy passes its value to SetupText as a price instead of writing a count.
			button[3].SetActive(true);
			((SetupText)text[3].GetComponent(typeof(SetupText))).SetPrice(a);
		}
	}
}
