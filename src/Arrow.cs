/*
 * Swaps the icon's material to mat2 when ChangeColor is called.
 */
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class Arrow : MonoBehaviour
{
	public GameObject icon;
	public Material mat2;

	public virtual void ChangeColor()
	{
		icon.renderer.material = mat2;
	}
	
}
