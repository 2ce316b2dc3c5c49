/*
 * Extras menu actions that open external store or social pages; the first link also credits a
 * one-time cash reward and hides its teaser.
 */
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class ExtrasScreen : MonoBehaviour
{
	public TextMesh offerText;
	public GameObject[] teaser;

	public virtual void Start()
	{
		if (PlayerPrefs.HasKey("LinkClicked1") && teaser[0])
		{
			teaser[0].SetActive(false);
		}
	}

	public virtual void OpenLink1()
	{
		Application.OpenURL("https://store.example/books/details?id=BOOK_ID");
		AddLinkCash(1, 2000);
		teaser[0].SetActive(false);
	}
	
	public virtual void Facebook()
	{
		AdJpController.GA_LogSocial("Facebook", "Open", "http://social.example/studio");
		Application.OpenURL("https://social.example/studio");
	}

	public virtual void OpenLink2()
	{
		Application.OpenURL("https://store.example/apps/details?id=PARTNER_APP_ID");
	}

	public virtual void AddLinkCash(int offerID, int reward)
	{
		// The LinkClicked key marks an offer as claimed, so repeat clicks pay nothing; Start also
		// reads this key to hide the teaser on later visits.
		if (PlayerPrefs.HasKey(("LinkClicked" + offerID)))
		{
			return;
		}
		PlayerPrefs.SetInt(("LinkClicked" + offerID), reward);
		int c = 0;
		if (PlayerPrefs.HasKey("Cash"))
		{
			c = PlayerPrefs.GetInt("Cash");
		}
		c += reward;
		PlayerPrefs.SetInt("Cash", c);
	}
	
}
