/*
 * Turns stored player progress (cash, owned upgrades and mission results) into an
 * ampersand-separated string and back, and can also tally such a string without applying it.
 * CreateSaveString writes Cash, then an Upg…End list of upgrade indices, then a Mis…End list of
 * id/value/wave triples for each mission id and for that id plus 1000, 2000 and 3000.
 * ApplyLoadString first wipes the existing upgrade and mission keys and then rewrites PlayerPrefs
 * from the tokens, so keys missing from the string end up deleted.
 */
using UnityEngine;

[System.Serializable]
public class SaveLoad : MonoBehaviour
{
	[System.NonSerialized]
	public static bool changed = false;
	
	[System.NonSerialized]
	static int missionsNum = 36;
	[System.NonSerialized]
	static int upgradesNum = 300;
	
	public static string CreateSaveString() 
	{
		string saveString = "";
		
		saveString += "Cash";
		saveString += "&";
		// For example, 500 cash with Upgrade3 and Upgrade71 owned starts
		// "Cash&500&Upg&3&71&End&Mis&".
		saveString += PlayerPrefs.GetInt("Cash");
		saveString += "&";

		saveString += "Upg";
		saveString += "&";
		
		//upgrades
		for(int i = 0; i < upgradesNum; i++)
		{
			if(PlayerPrefs.HasKey("Upgrade"+i))
			{
				saveString += i;
				saveString += "&";
			}
		}
		
		saveString += "End";
		saveString += "&";
		
		//missions
		saveString += "Mis";
		saveString += "&";
		
		missionsNum = MissionManager.GetMissionsNum();
		
		for(int i = 0; i < missionsNum; i++)
		{
			// Missions with no stored key add nothing, so the section can be just "Mis&End&".
			saveString += CreateSaveMissionString(i);
			saveString += CreateSaveMissionString(i+1000);
			saveString += CreateSaveMissionString(i+2000);
			saveString += CreateSaveMissionString(i+3000);
		}
		saveString += "End";
		saveString += "&";
		
		if(Debug.isDebugBuild)
			Debug.Log(saveString);
		
		return saveString;
	}
	
	public static void ClearUpgradesAndMissions()
	{
		for(int i = 0; i < upgradesNum; i++)
		{
			if(PlayerPrefs.HasKey("Upgrade"+i))
				PlayerPrefs.DeleteKey("Upgrade"+i);
		}
		
		missionsNum = MissionManager.GetMissionsNum();
		for(int i = 0; i < missionsNum; i++)
		{
			int k = i;
			if(PlayerPrefs.HasKey("Mission"+k))
				PlayerPrefs.DeleteKey("Mission"+k);
			if(PlayerPrefs.HasKey("WaveMax"+k))
				PlayerPrefs.DeleteKey("WaveMax"+k);
			
			k = i+1000;
			if(PlayerPrefs.HasKey("Mission"+k))
				PlayerPrefs.DeleteKey("Mission"+k);
			if(PlayerPrefs.HasKey("WaveMax"+k))
				PlayerPrefs.DeleteKey("WaveMax"+k);
			
			k = i+2000;
			if(PlayerPrefs.HasKey("Mission"+k))
				PlayerPrefs.DeleteKey("Mission"+k);
			if(PlayerPrefs.HasKey("WaveMax"+k))
				PlayerPrefs.DeleteKey("WaveMax"+k);
			
			k = i+3000;
			if(PlayerPrefs.HasKey("Mission"+k))
				PlayerPrefs.DeleteKey("Mission"+k);
			if(PlayerPrefs.HasKey("WaveMax"+k))
				PlayerPrefs.DeleteKey("WaveMax"+k);
		}
	}
	
	/// <summary>
	/// Returns "k&amp;mission&amp;wavemax&amp;", or "" when there is no Mission key; a missing
	/// WaveMax key reads as 0, the PlayerPrefs.GetInt default.
	/// </summary>
	public static string CreateSaveMissionString(int k)
	{
		if(PlayerPrefs.HasKey("Mission"+k))
		{
			string saveString = "";
			saveString += k;
			saveString += "&";
			saveString += PlayerPrefs.GetInt("Mission"+k);
			saveString += "&";
			saveString += PlayerPrefs.GetInt("WaveMax"+k);
			saveString += "&";
			
			return saveString;
		}
		else
			return "";
	}
	
	public static void ApplyLoadString(string loadString) 
	{
		// Splitting on '&' leaves an empty last token after the trailing separator; it matches no
		// section name and is passed over.
		string[] values = loadString.Split("&"[0]);
		
		ClearUpgradesAndMissions();
		
		for(int i = 0, x = 0; i < values.Length; i++)
		{
			string v = values[i];
			if(v  == "Cash")
			{
				i++;
				x = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
				PlayerPrefs.SetInt("Cash", x);
			}
			else if(v  == "Upg")
			{
				i++;
				for(; values[i] != "End"; i++)
				{
					x = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
					PlayerPrefs.SetInt("Upgrade"+x, 1);
				}
			}
			else if(v  == "Mis")
			{
				i++;
				// Each mission entry takes three tokens in order: id, mission value and wave max.
				for(; values[i] != "End"; i++)
				{
					x = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
					i++;
					int y = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
					
					PlayerPrefs.SetInt("Mission"+x, y);
					
					i++;
					y = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
					
					PlayerPrefs.SetInt("WaveMax"+x, y);
				}
			}
		}
	}
	
    /// <summary>
    /// Adds into dataArr instead of resetting it, so the caller must pass a zeroed array of at
    /// least five slots: [0] cash, [1] upgrade count, [2] mission entries, [3] star total, [4] sum
    /// of mission values.
    /// </summary>
    public static void CountSaveData(string loadString, int[] dataArr) 
	{
		string[] values = loadString.Split("&"[0]);
		
		for(int i = 0, x = 0; i < values.Length; i++)
		{
			string v = values[i];
			if(v  == "Cash")
			{
				i++;
				dataArr[0] = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
			}
			else if(v  == "Upg")
			{
				i++;
				for(; values[i] != "End"; i++)
				{
					dataArr[1] = dataArr[1]+1;
				}
			}
			else if(v  == "Mis")
			{
				i++;
				for(; values[i] != "End"; i++)
				{
					dataArr[2] = dataArr[2]+1;
					
					int miss = UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
					i++;
					dataArr[4] = dataArr[4]+UnityScript.Lang.UnityBuiltins.parseInt(values[i]);
					i++;
					dataArr[3] = dataArr[3]+MissionManager.GetStars(miss,UnityScript.Lang.UnityBuiltins.parseInt(values[i]));
				}
			}
		}
	}
}
