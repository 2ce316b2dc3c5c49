/*
 * Sets this renderer's material by the current mission difficulty index.
 */
using UnityEngine;

[System.Serializable]
public class MenuMapColor : MonoBehaviour
{
	public Material[] material;

	public void Start()
	{
		GetComponent<Renderer>().material = material[MissionManager.difficulty];
	}
}
