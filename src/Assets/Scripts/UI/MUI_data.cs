using UnityEngine;

public class MUI_data
{
	// 1 weapon sounds, 2 voices and effects, 3 music, 4 tap sound, 5 wave messages, 6 confirm windows, 7 3D upgrades map
	public static bool Get(int i)
	{
		// A missing key counts as enabled; a stored value is enabled only when it is exactly 1.
		return !PlayerPrefs.HasKey("MUI_data" + i) || PlayerPrefs.GetInt("MUI_data" + i) == 1;
	}

	public static float GetFloat(int i)
	{
		// Volume defaults to full (1) when unset.
		return PlayerPrefs.HasKey("MUI_dataF" + i) ? PlayerPrefs.GetFloat("MUI_dataF" + i) : 1f;
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
