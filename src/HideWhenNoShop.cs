/*
 * Deactivates its object when Platform.noShop is set.
 */
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class HideWhenNoShop : MonoBehaviour
{
	public virtual void Awake()
	{
		if (Platform.noShop)
		{
			gameObject.SetActive(false);
		}
	}
	
}
