/*
 * Gives the object a random tint at start by picking one of nine 0–255 RGB triples.
 */
using UnityEngine;

[System.Serializable]
public class Repaint : MonoBehaviour
{
	Vector3[] color = { new Vector3(255,255,255),
						new Vector3(150,150,150),
						new Vector3(80,80,80),
						new Vector3(57,92,65),
						new Vector3(98,81,56),
						new Vector3(124,42,44),
						new Vector3(167,142,0),
						new Vector3(90,140,160),
						new Vector3(70,114,186)
						};
	
	public virtual void Start ()
	{
		int i = Random.Range(0,color.Length);
		// Dividing by 255 moves the triple into Color's 0–1 range, e.g. (255,255,255) becomes
		// (1,1,1).
		Vector3 c = color[i]/255;
		Color c2 = new Color(c.x, c.y, c.z);
		renderer.material.SetColor("_Color", c2);
	}
}
