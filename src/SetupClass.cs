/*
 * Inspector-set parts of one character: its object, body, helmet, and shield and gun handles.
 */
using UnityEngine;

[System.Serializable]
public class SetupClass
{
	public GameObject character;
	public GameObject Body;
	public GameObject Helmet;
	public Transform ShieldHandle;
	public Transform GunHandle;
}
