/*
 * Turns this object every frame to face the obj transform.
 */
using UnityEngine;

[System.Serializable]
public class LookAtObject : MonoBehaviour
{
	public Transform obj;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		transform.LookAt(obj);
	}
	
}
