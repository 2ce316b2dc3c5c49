/*
 * The last instance to wake serves the static Play, which plays sound[i] at the tap-sound volume.
 * Nothing plays when there is no instance or tap sounds are off.
 */
using UnityEngine;

[System.Serializable]
public class MUI_Sound : MonoBehaviour
{
	public AudioClip[] sound = new AudioClip[0];
	static MUI_Sound instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public static void Play(int i)
	{
		if (!instance || !MUI_data.Get(4))
		{
			return;
		}
		instance.audio.clip = instance.sound[i];
		instance.audio.volume = MUI_data.GetFloat(4);
		instance.audio.Play();
	}
}
