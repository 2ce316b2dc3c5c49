/*
 * Activates Play Games and starts authentication, then waits two seconds and polls once a second
 * until the login callback reports success. After that, it submits each of four scores that is
 * positive and higher than the last one recorded in PlayerPrefs, 0.5 s apart, and opens the
 * leaderboard UI.
 */
using UnityEngine;
using System.Collections;

using GooglePlayGames;

[System.Serializable]
public class Leaderboards : MonoBehaviour
{
	public TextMesh text=null;

	public bool isSigned=false;

    private bool loading=false;

	// Use this for initialization
	public virtual IEnumerator Start ()
	{
		PlayGamesPlatform.Activate ();

		text.text=Trl.Get("tSigningIn");

		PlayGamesPlatform.DebugLogEnabled=true;

		Debug.Log("Authenticate");
		Social.localUser.Authenticate(OnSignedIn);

		yield return new WaitForSeconds(1);
		yield return new WaitForSeconds(1);

		StartCoroutine(WaitForSignIn());
    }

	/// <summary>
	/// If sign-in fails, isSigned stays false and this loop keeps polling while the scene is alive.
	/// </summary>
	public virtual IEnumerator WaitForSignIn()
	{
		while (true)
		{
			if(isSigned)
			{
				StartCoroutine(OnSignIn());
				yield break;
			}
			else
				yield return new WaitForSeconds(1);
		}
	}
	
	public virtual void OnReportScore (bool success)
	{
	}

	public virtual void OnSignedIn(bool success)
	{
		
		Debug.Log("Signed in: "+success);
		
		isSigned=success;
	}
	
	public virtual IEnumerator OnSignIn()
	{

		string[] ID={
			"YOUR_LEADERBOARD_ID_1",
			"YOUR_LEADERBOARD_ID_2",
			"YOUR_LEADERBOARD_ID_3",
			"YOUR_LEADERBOARD_ID_4"
		};

		text.text=string.Empty;

		long[] score =new long[ID.Length];
		long[] prev=new long[ID.Length];
		for(int c=0;c<ID.Length;c++)
		{
			score[c]=MissionManager.GetTotalScore(c);
			
			if( PlayerPrefs.HasKey("lastSubmittedScore"+c) )
				prev[c]=PlayerPrefs.GetInt("lastSubmittedScore"+c);
			else
				prev[c]=0;
			
			// A score is sent only when it is positive and above the stored value. For example,
			// with a stored value of 1200, a score of 1500 is sent and 1200 is skipped.
			if(score[c]>0 && (prev[c]<score[c]) )
			{
				// n copies c so that each callback stores its own board's key. The key is written
				// only when the report succeeds.
				int n=c;
				Social.ReportScore(score[c], ID[c], ok => { if(ok) PlayerPrefs.SetInt("lastSubmittedScore"+n, (int)score[n]); OnReportScore(ok); });
				yield return new WaitForSeconds(0.5f);
			}	
		}

		Social.ShowLeaderboardUI();
	}
	
	public virtual IEnumerator Back()
	{
		if(loading)
			yield break;
		loading=true;
		gameObject.SendMessage("FadeOut",0.35f);
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("mainMenu");
	}
}
