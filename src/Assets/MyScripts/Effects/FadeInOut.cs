/// <summary>
/// Fades the whole screen to or from black. OnGUI stretches a one-pixel texture over the screen and
/// interpolates its alpha over the requested duration.
/// </summary>
[System.Serializable]
public class FadeInOut : UnityEngine.MonoBehaviour
{
	private UnityEngine.Texture2D theTexture;
	private float StartTime = -2;
	private float duration;
	private UnityEngine.Color color;
	private bool isActive;
	private bool fadeIn;
	
	public virtual void Start ()
	{
	 	theTexture = new UnityEngine.Texture2D (1, 1);
	}

	public virtual void FadeIn (float dur)
	{
		// Reuses FadeOut's setup, then flips the direction so alpha runs from 1 down to 0.
		FadeOut(dur);
		fadeIn = true;
	}
	
	public virtual void FadeOut (float dur)
	{
	 	StartTime = UnityEngine.Time.time;
	 	duration = dur;
	 	color = UnityEngine.Color.black;	 
	 	isActive = true;
		fadeIn = false;
	}
	public virtual void OnGUI ()
	{
	 	if (isActive) 
		{
	  		//calculate alpha
		 	if (UnityEngine.Time.time - StartTime > duration)
		 		isActive = false;
			else
			{
				if (fadeIn)
	  			 	color.a = UnityEngine.Mathf.Lerp(1.0f, 0.0f, ((UnityEngine.Time.time - StartTime) / duration));
				else	
					color.a = UnityEngine.Mathf.Lerp(0.0f, 1.0f, ((UnityEngine.Time.time - StartTime) / duration));
				//apply
				theTexture.SetPixel(0, 0, color);
				theTexture.Apply();
			 	UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), theTexture);
			}
		}
	}
}
