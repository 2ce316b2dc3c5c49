/// <summary>
/// Drives a lamp that can blink, dims its material when off and is destroyed by any Hit message.
/// Start tags it Hitable, removes the glass object and switches it on.
/// </summary>
[System.Serializable]
public class Lamp : UnityEngine.MonoBehaviour
{
	public bool bBlinking = false;
	public float fBlinkTime = 1;
	public bool bRandomBlinking = false;
	public UnityEngine.GameObject pLight;
	public UnityEngine.GameObject pGlass;
	public UnityEngine.Color lightColor;
	private float fTime;
	public bool bRandomRemove = false;

	public virtual void Start () 
	{
		if (bRandomRemove)
		{
			// Integer Range excludes 10, so 5 of the 10 values remove the lamp; Destroy is
			// deferred, so the rest of Start still runs.
			if (UnityEngine.Random.Range(0, 10) < 5)
				UnityEngine.Object.Destroy(gameObject);
		}

		gameObject.tag = "Hitable";

		if (bBlinking)
			fTime = UnityEngine.Time.time + UnityEngine.Random.Range(0, fBlinkTime);

		if (pGlass)
			UnityEngine.Object.Destroy(pGlass);

		pGlass = null;

		On();
	}

	public virtual void On() 
	{
		if (pLight)
			pLight.SetActive(true);

		renderer.material.SetColor("_Color", lightColor);
	}

	public virtual void Off() 
	{
		if (pLight)
			pLight.SetActive(false);
		
		renderer.material.SetColor("_Color", lightColor*0.3f);
	}

	public virtual void Hit(UnityEngine.Vector4 damage)
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void Update () 
	{
		if (bBlinking && pLight)
		{
			if (UnityEngine.Time.time - fTime > fBlinkTime)
			{
				if (pLight.activeSelf)
					Off();
				else
					On();

				// Random mode delays the next toggle by an extra 0 to fBlinkTime, so toggles come
				// between fBlinkTime and twice that apart.
				if (bRandomBlinking)
					fTime = UnityEngine.Time.time + UnityEngine.Random.Range(0, fBlinkTime);
				else
					fTime = UnityEngine.Time.time;
			}
		}
	}
}
