/// <summary>
/// Destroys its own object time seconds after it starts.
/// </summary>
[System.Serializable]
public class Fire : UnityEngine.MonoBehaviour
{
	public float time = 10;

	public virtual void Start () 
	{
		UnityEngine.Object.Destroy(gameObject, time);
	}
}
