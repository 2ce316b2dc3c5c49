/*
 * Logs an error to the Unity console at start and does nothing else.
 */
using UnityEngine;

[System.Serializable]
public class ReduceTextSizeIn34 : MonoBehaviour {
	public void Start () { Debug.LogError("kro tego uzywa - usunac!!!"); }
}
