/*
 * Keeps a single music player alive across scene loads: Awake destroys any later copy, and Start
 * loads volume and the on/off switch from MUI_data slot 3. Update then follows later changes to
 * that slot. The static Play and Stop act through the surviving instance, with lastClip shared as
 * static state.
 */
using UnityEngine;

[System.Serializable]
public class MusicManager : MonoBehaviour {
	[System.NonSerialized]
	private static 	MusicManager 		instance				= null;
	public 			AudioClip[] 		clip;
	[System.NonSerialized]
	private static 	int 				lastClip 				= 0;
	private 		float 				vol						= 1f;
	private 		bool				on						= true;
	
	public void  Awake ()
	{
		if(instance != null) Destroy(gameObject);
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
	
	public void Start () 
	{ 
		vol	= MUI_data.GetFloat(3);
		on	= MUI_data.Get	   (3);
		Play();
	}
	
	public static void Play (int num)
	{
		lastClip	= num;
		if(instance)
		{
			Stop ();
			if(lastClip > 0) instance.Play ();
		}
	}
	
	public void Play () 
	{ 
		if(!on) return;
		if(lastClip > 0) return;
		audio.clip 		= clip[lastClip];
		// Playback runs at half the stored volume, so a stored 1.0 plays at 0.5.
		audio.volume	= vol/2;
		audio.Play ();
	}
	
	public static void	Stop ()
	{
		if(instance) instance.audio.Stop();
	}
	
	public void Resume ()
	{
		audio.volume	= vol/2;
		audio.Play ();
	}
	
	public void Update () 
	{ 
		if(lastClip > 0) return;
		if(vol	!= MUI_data.GetFloat (3))
		{
			vol	= MUI_data.GetFloat(3);
			audio.volume	= vol/2;
		}
		if(on	!= MUI_data.Get(3))
		{
			on	= MUI_data.Get(3);
			if(!on && audio.isPlaying) audio.Stop();
		}
		if(on && !audio.isPlaying) Play();
	}
}
