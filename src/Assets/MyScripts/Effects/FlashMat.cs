/// <summary>
/// Flashes a translucent full-screen color in OnGUI, fading its alpha from 0.6 to 0 over the given
/// duration. Each colored variant calls Flash and then sets its color, while Flash alone keeps the
/// last color used.
/// </summary>
[System.Serializable]
public class FlashMat : UnityEngine.MonoBehaviour
{
	private UnityEngine.Texture2D theTexture;
	private float StartTime = -2;
	private float duration;		
	private UnityEngine.Color color;
	private bool isActive;
	
	public virtual void Start ()
	{
	 	theTexture = new UnityEngine.Texture2D (1, 1);
	}

	public virtual void FlashWhite (float dur)
	{
		this.Flash(dur);
		color = UnityEngine.Color.white;
	}

	public virtual void FlashRed (float dur)
	{
		this.Flash(dur);
		color = UnityEngine.Color.red;
	}

	public virtual void FlashGreen (float dur)
	{
		this.Flash(dur);
		color = UnityEngine.Color.green;
	}

	public virtual void FlashYellow (float dur)
	{
		this.Flash(dur);
		color = UnityEngine.Color.yellow;
	}

	public virtual void Flash (float dur)
	{
	 	StartTime = UnityEngine.Time.time;
	 	duration = dur;	 
	 	isActive = true;
	}
	
	public virtual void OnGUI ()
	{
	 	if (isActive) 
		{
	  		//calculate alpha
		 	if (UnityEngine.Time.time - StartTime > duration)
		 		isActive = false;
			
			// Lerp clamps its factor, so on the frame the flash ends alpha is already 0.
			color.a = UnityEngine.Mathf.Lerp(0.6f, 0.0f, ((UnityEngine.Time.time - StartTime) / duration));
			//apply
			theTexture.SetPixel(0, 0, color);
			theTexture.Apply();
		 	UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), theTexture);
		}
	}
}
