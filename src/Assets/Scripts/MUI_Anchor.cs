using UnityEngine;

[System.Serializable]
public class MUI_Anchor : MonoBehaviour
{
	public float aspect = 4f/3f;	// the aspect the layout was made for

	public virtual void UpdateScale()
	{
		// Shrinks only below aspect: a 1:1 screen with 4:3 gives 0.75, wider stays 1.
		float s = Mathf.Min(1f, Screen.width * 1f / Screen.height / aspect);
		transform.localScale = new Vector3(s, s, s);
	}
}
