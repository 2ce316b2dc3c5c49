/*
 * Shows the player's Cash value with a translated prefix, re-reading PlayerPrefs every half second
 * so changes made elsewhere appear without any callback.
 */
using System.Collections;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class CashInShop : MonoBehaviour
{
	string tc = string.Empty;
	TextMesh tm;

	public virtual void Start()
	{
		tm = (TextMesh)GetComponent(typeof(TextMesh));
		tc = (Trl.Get("tCash") + ": ");
		StartCoroutine(CashCoroutine());
	}
	
	public virtual IEnumerator CashCoroutine()
	{
		for (; ; )
		{
			tm.text = tc + PlayerPrefs.GetInt("Cash");
			yield return new WaitForSeconds(0.5f);
		}
	}
	
}
