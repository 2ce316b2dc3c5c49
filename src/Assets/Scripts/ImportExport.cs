/*
 * Signs in to Google Play Games with saved games enabled, then compares the local save with the
 * copy in one cloud slot and lets the player move it either way. After sign-in, control runs
 * OnSignIn, Import, ImportStart, ImportReadEnd and SetupInportExportButtons. Export runs
 * ExportStart and then ExportEnd. stateLocal and stateCloud are the shared state, and the button
 * logic and Apply read them. Each cloud step is an asynchronous callback, so the UI text and
 * buttons are updated as each one finishes.
 */
using UnityEngine;
using System.Collections;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;

[System.Serializable]
public class ImportExport : MonoBehaviour
{
	public GameObject buttonImport=null;
	public GameObject buttonExport=null;
	public TextMesh text=null;
	public TextMesh textLabel=null;
	public TextMesh textLabelTop=null;
	public TextMesh textLocal=null;
	public TextMesh textCloud=null;

	/// <summary>
	/// stateLocal is the save string built at sign-in. stateCloud is cleared at each Import, filled
	/// by a successful read, and set to stateLocal after a successful export.
	/// </summary>
	private string stateLocal = string.Empty;
	private string stateCloud = string.Empty;

	private int SAVE_SLOT=0;

    private bool loading=false;

	// Use this for initialization
	public virtual void Start ()
	{
		buttonExport.SetActive(false);
		buttonImport.SetActive(false);
		textLocal.text=string.Empty;
		textCloud.text=string.Empty;

		buttonImport.SetActive(false);
		buttonExport.SetActive(false);
		
		textLabel.text=string.Empty;
		textLabelTop.text=string.Empty;
		textLocal.text=string.Empty;
		textCloud.text=string.Empty;

		text.text=Trl.Get("tSigningIn");

		// enable saved games by default
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
				.Build();
		PlayGamesPlatform.InitializeInstance(config);
		
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate(OnLogin);
	}
	
	/// <summary>
	/// On a failed login nothing else runs, so the signing-in text stays and no buttons appear.
	/// </summary>
	public virtual void OnLogin(bool success)
	{
		
		Debug.Log("OnSignedIn: "+success);
		
		if (success)
			OnSignIn();
	}

	public virtual string PrintLabel()
	{
		string label=string.Empty;
		label+=Trl.Get("tCash");
		label+="\n"+Trl.Get("tUpgrades");
		label+="\n"+Trl.Get("tMissions");
		label+="\n"+Trl.Get("tStars");
		label+="\n"+Trl.Get("tScore");
		return label;
	}

	/// <summary>
	/// The five counts from SaveLoad.CountSaveData line up with the five PrintLabel lines, and
	/// indexes 0 and 4 get a "$" prefix. For example, counts {100,3,2,7,900} print as
	/// "$100\n3\n2\n7\n$900".
	/// </summary>
	public virtual string PrintData(string text)
	{
		string data=string.Empty;
		int[] numbers=new int[5];
		SaveLoad.CountSaveData(text,numbers);

		data+="$"+numbers[0];
		data+="\n"+numbers[1];
		data+="\n"+numbers[2];
		data+="\n"+numbers[3];
		data+="\n"+"$"+numbers[4];
		return data;
	}

	/// <summary>
	/// Returns true only if every one of the five counts in A is at least the matching count in B,
	/// so equal saves return true. With A {5,2,0,0,10} and B {5,1,0,0,9} it returns true; swapped,
	/// it returns false at index 1.
	/// </summary>
	public virtual bool DataAGreaterOrEqualThanB(string A,string B)
	{
		int c=0;
		int[] v=new int[5];
		int[] n=new int[5];
		SaveLoad.CountSaveData(A,v);
		SaveLoad.CountSaveData(B,n);
		for(c=0;c<5;c++)
		{
			if(v[c]<n[c])
				return false;
		}
		return true;
	}

	public virtual void OnSignIn()
	{
		text.text=Trl.Get("tSignedIn");
		textLabel.text=PrintLabel();
		textLabelTop.text=Trl.Get("tLocalData")+"        "+Trl.Get("tCloudData");
		stateLocal=SaveLoad.CreateSaveString();

		textLocal.text=PrintData(stateLocal);
		// These placeholders stay until ImportReadEnd replaces them.
		textCloud.text="?\n?\n?\n?";
		
		// stateLocal must be set before Import, because the button choice after the cloud read
		// compares against it.
		Import();
	}

	public virtual void ImportReadEnd(SavedGameRequestStatus status, byte[] data)
	{
		bool completed=false;

		// A failed status and zero-length data are both treated as having no cloud save, so only
		// Export is offered.
		if(status==SavedGameRequestStatus.Success && data.Length!=0 )
			completed=true;
		
		if (completed)
		{
			text.text=Trl.Get("tSignedIn");
			stateCloud=Encoding.UTF8.GetString(data);
			if(stateCloud==string.Empty)
			{
				textCloud.text="\n"+Trl.Get("tNoDataOnCloud");
				buttonExport.SetActive(true);
			}
			else
			{
				textCloud.text=PrintData(stateCloud);
				SetupInportExportButtons();
			}
		}
		else
		{
			textCloud.text="\n"+Trl.Get("tNoDataOnCloud");
			buttonExport.SetActive(true);
		}
	}

	public virtual void ImportStart(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.ReadBinaryData (game, ImportReadEnd);
		}
		else
		{
			textCloud.text="\n"+Trl.Get("tNoDataOnCloud");
			buttonExport.SetActive(true);
		}
	}

	/// <summary>
	/// On import, any conflict is settled by keeping the original metadata.
	/// </summary>
	public virtual void ImportConflict (IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
	{
		resolver.ChooseMetadata (original);
	}

	public virtual void Import()
	{
		buttonImport.SetActive(false);
		
		stateCloud=string.Empty;

		textCloud.text="\n"+Trl.Get("tImporting");
		text.text=Trl.Get("tSignedIn");
		// Opens the fixed slot name, reading from cache or network and asking for conflict data to
		// be prefetched. ImportConflict settles conflicts and ImportStart receives the opened
		// game.
		PlayGamesPlatform.Instance.SavedGame.OpenWithManualConflictResolution ("TALDEVAN_DEFAULT_SLOT", DataSource.ReadCacheOrNetwork, true, ImportConflict, ImportStart);
	}

	/// <summary>
	/// If local is at least cloud everywhere (equal included), only Export is shown. If cloud is at
	/// least local everywhere, only Import is shown. If neither holds, both are shown. For example,
	/// local {10,2,0,0,0} against cloud {5,3,0,0,0} shows both.
	/// </summary>
	public virtual void SetupInportExportButtons()
	{
		buttonExport.SetActive(false);
		buttonImport.SetActive(false);
		if(DataAGreaterOrEqualThanB(stateLocal,stateCloud))
		{
			buttonExport.SetActive(true);
		}
		else
		if(DataAGreaterOrEqualThanB(stateCloud,stateLocal))
		{
			buttonImport.SetActive(true);
		}
		else
		{
			buttonExport.SetActive(true);
			buttonImport.SetActive(true);
		}
	}

	/// <summary>
	/// Writes stateCloud into the local save and shows it as local data. stateLocal is left
	/// unchanged.
	/// </summary>
	public virtual void Apply()
	{
		text.text=Trl.Get("tGameImported");
		SaveLoad.ApplyLoadString(stateCloud);
		textLocal.text=PrintData(stateCloud);

		buttonExport.SetActive(false);
		buttonImport.SetActive(false);
	}

	public virtual void ExportEnd(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			Debug.Log("Export finished");
			text.text=Trl.Get("tGameExported");
			// Once the commit succeeds, the cloud holds stateLocal, so both columns show the same
			// data and both buttons are hidden.
			stateCloud=stateLocal;
			textCloud.text=PrintData(stateLocal);
			buttonExport.SetActive(false);
			buttonImport.SetActive(false);
		}
		else
			SetupInportExportButtons();
	}

	/// <summary>
	/// On export, conflicts are settled in favour of the unmerged metadata.
	/// </summary>
	public virtual void ExportConflict (IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
	{
		resolver.ChooseMetadata(unmerged);
	}

    /// <summary>
    /// Commits stateLocal as UTF-8 bytes, with the current time as the description, then hands the
    /// result to ExportEnd.
    /// </summary>
    public virtual void ExportStart (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			Debug.Log("Save start !!");
			// handle reading or writing of saved game.
			
			byte[] savedData = Encoding.UTF8.GetBytes (stateLocal);
			SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ();
			builder = builder.WithUpdatedDescription(string.Empty+DateTime.Now);
			
			SavedGameMetadataUpdate updatedMetadata = builder.Build();
			
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			
			//对象,参数,保存的数据,回调函数
			savedGameClient.CommitUpdate(game, updatedMetadata, savedData, ExportEnd);
		}
		else
			SetupInportExportButtons();
	}

	public virtual void Export()
	{
		buttonExport.SetActive(false);
		buttonImport.SetActive(false);
		
		PlayGamesPlatform.Instance.SavedGame.OpenWithManualConflictResolution ("TALDEVAN_DEFAULT_SLOT", DataSource.ReadCacheOrNetwork, true, ExportConflict, ExportStart);
	}
	
	/// <summary>
	/// The loading flag stops repeat calls. The 0.35 s fade gets 0.3 s before mainMenu loads.
	/// </summary>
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
