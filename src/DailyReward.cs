/*
 * Grants a daily login bonus based on the month, day and streak row stored in PlayerPrefs. Start
 * classifies today as already claimed, a continued streak or a new streak. It then fills the tick
 * marks, pays 3000 plus 500 per streak day up to 5000, and notifies parentWindow. If today was
 * already claimed, it waits one frame and OK activates nextWindow and destroys the popup.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DailyReward : MonoBehaviour
{
	public TextMesh text;
	public GameObject nextWindow;
	public GameObject[] tick;
	public GameObject parentWindow;

	public virtual void Awake()
	{
		for (int i = 0; i < tick.Length; i++)
		{
			tick[i].renderer.enabled = false;
		}
	}

	public virtual IEnumerator Start()
	{
		int month = System.DateTime.Now.Month;
		int day = System.DateTime.Now.Day;
		// 0 means already claimed today, 1 means a first visit or broken streak, and 2 means the
		// next consecutive day.
		int state = 0;
		int row = 0;
		if (PlayerPrefs.HasKey("LastPlayedM"))
		{
			int lm = PlayerPrefs.GetInt("LastPlayedM");
			int ld = PlayerPrefs.GetInt("LastPlayedD");
			row = PlayerPrefs.GetInt("LastPlayedRow");
			if ((day - ld == 1) && (month == lm))
			{
				state = 2;
			}
			else
			{
				// Handles a month change: on the first of a month, the last play must equal
				// yesterday, for example the 31st of the previous month.
				if ((month != lm) && (day == 1) && (System.DateTime.Now.AddDays(-1).Month == lm) && (System.DateTime.Now.AddDays(-1).Day == ld))
				{
					state = 2;
				}
				else
				{
					if ((day != ld) || (month != lm))
					{
						state = 1;
					}
				}
			}
		}
		else
		{
			state = 1;
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log(("day: " + day + "  month: " + month));
		}
		if (state > 0)
		{
			int add = 3000;
			if (state != 2)
			{
				row = 0;
			}
			int i = 0;
			for (i = 0; i < tick.Length; i++)
			{
				// Ticks up to and including the uncapped row are shown.
				if (row >= i)
				{
					tick[i].renderer.enabled = true;
				}
				else
				{
					tick[i].renderer.enabled = false;
				}
			}
			if (row > 4)
			{
				row = 4;
			}
			// Example: row 2 gives 3000 + 1000 = 4000, and row 7 is capped to 4 for 5000.
			add += (500 * row);
			PlayerPrefs.SetInt("LastPlayedM", month);
			PlayerPrefs.SetInt("LastPlayedD", day);
			// Stored as row + 1 so that tomorrow's continued streak reads the next row.
			PlayerPrefs.SetInt("LastPlayedRow", row + 1);
			PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + add);
			PlayerPrefs.Save();
			if (parentWindow != null)
			{
				parentWindow.SendMessage("DailyRewardClaimed");
			}
		}
		else
		{
			yield return null;
			OK();
		}
	}
	
	public virtual void OK()
	{
		StartNextPopup();
		Destroy(gameObject);
	}
	
	public virtual void StartNextPopup()
	{
		nextWindow.SetActive(true);
	}
	
}
