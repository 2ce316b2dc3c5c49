/*
 * Every second, shows a translated offer with $2000 when AdManager.IsVideoReady is true, and empty
 * text otherwise.
 */
using System.Collections;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class GetMoneyInfo : MonoBehaviour
{
	public virtual void Start()
	{
		StartCoroutine(Idle());
	}

	public virtual IEnumerator Idle()
	{
		for (; ; )
		{
			((TextMesh)GetComponent(typeof(TextMesh))).text = (AdManager.IsVideoReady() ? (Trl.Get("tGetMoneyInfo") + "$2000") : string.Empty);
			yield return new WaitForSeconds(1);
		}
	}
	
}
