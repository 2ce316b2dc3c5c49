/*
 * Removes the whole object when Platform.amazon is set; otherwise only this component is
 * destroyed.
 */
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class DestroyOnAmazon : MonoBehaviour
{
	public virtual void Awake()
	{
		if (Platform.amazon)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
		else
		{
			Destroy(this);
		}
	}
	
}
