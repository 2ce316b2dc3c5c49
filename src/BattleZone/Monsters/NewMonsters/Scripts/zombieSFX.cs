/*
 * Other code sets the static play, boss and playPos. The next Update moves this object there and
 * plays the boss clip or a random zombie clip at the voices-and-effects volume.
 */
using UnityEngine;

[System.Serializable]
public class zombieSFX : MonoBehaviour
{
	public static bool play;
	public static bool boss;
	public static Vector3 playPos;
	public AudioClip[] sfx;
	public AudioClip sfxBoss;

	public virtual void Update()
	{
		if (!play)
		{
			return;
		}
		// The request is cleared even when sound is off, so requests made in the same frame merge
		// into one sound.
		play = false;
		if (!MUI_data.Get(2))
		{
			return;
		}
		transform.position = playPos;
		audio.clip = boss ? sfxBoss : sfx[UnityEngine.Random.Range(0, sfx.Length)];
		audio.volume = MUI_data.GetFloat(2);
		audio.Play();
	}
}
