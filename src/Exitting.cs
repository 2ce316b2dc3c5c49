/*
 * Quits the application as soon as its object starts.
 */
using UnityEngine;

[System.Serializable]
public class Exitting : MonoBehaviour
{
	public virtual void Start()
	{
		Application.Quit();
	}
	
}
