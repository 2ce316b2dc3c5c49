/*
 * Slides the object along x at speed units per second and moves it back by offset whenever x +
 * startx passes offset.
 */
using UnityEngine;

[System.Serializable]
public class River : MonoBehaviour
{

	public float startx = -20;
	public float offset = 35;
	public float speed = 2;
	
	public virtual void Start ()
	{
	
	}
	
	public virtual void Update ()
	{
		Vector3 p = transform.position;
		p.x = transform.position.x + Time.deltaTime*speed;
		transform.position = p;
		
		// With the default values, once x goes past 55 it wraps back to about 20.
		if(transform.position.x+startx > offset)
		{
			p = transform.position;
			p.x = transform.position.x - offset;
			transform.position = p;
		}	
			
			
	}
}
