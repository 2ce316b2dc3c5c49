using UnityEngine;

[System.Serializable]
public class zombieSFX : MonoBehaviour
{
	[System.NonSerialized]
	public static bool play;
	[System.NonSerialized]
	public static bool boss;
	[System.NonSerialized]
	public static Vector3 playPos;
	public AudioClip[] sfx;
	public AudioClip sfxBoss;

	public virtual void Update()
	{
		if (!play)
		{
			return;
		}
		play = false;
		if (!MUI_data.Get(2))
		{
			return;
		}
		((Component)this).transform.position = playPos;
		audio.clip = boss ? sfxBoss : sfx[UnityEngine.Random.Range(0, sfx.Length)];
		audio.volume = MUI_data.GetFloat(2);
		audio.Play();
	}
}
