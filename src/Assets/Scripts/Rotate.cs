/*
 * Spins the object about its local x axis at 50 degrees per second.
 */
using UnityEngine;

[System.Serializable]
public class Rotate : MonoBehaviour
{

	public virtual void Start ()
	{
	
	}
	
	public virtual void Update ()
	{
		transform.Rotate(Time.deltaTime*50, 0, 0);
	}
}
