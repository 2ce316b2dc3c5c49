/*
 * Builds one buy button per store item and drives the store through messages to other components
 * on the same object: AddSku, Init, QueryInventory, BuySku and Deinit. It waits for ShopEvents to
 * report initialization before showing the buttons. ProcessPurchase grants each item. Cash items
 * add to the "Cash" pref and are consumed, while the others set flag keys that
 * CheckButtonsCoroutine watches to hide their buttons. End leaves to a scene chosen from the
 * previous one, with a three-second wait if a purchase was started.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShopManager : MonoBehaviour
{
	public Transform anchor=null;
	public GameObject buttonPrefab=null;

	public GameObject waitText=null;  

	public GameObject longEndingBkg=null;
	public TextMesh longEndingText=null;

	private string SKU_CASH_1="cash_1";
	private string SKU_CASH_2="cash_2";
	private string SKU_CASH_3="cash_3";
	private string SKU_CASH_4="cash_4";
	private string SKU_UPGR="cheap_upgrades";
	private string SKU_GIN="gold_in_normal";
	private string SKU_REMOVE_ADS="remove_ads";

	/// <summary>
	/// price, SKU and SKUname are parallel arrays indexed by button number: 0 is remove ads, 1 to 4
	/// are cash, 5 is upgrades and 6 is gold. CheckButtonsCoroutine relies on indexes 0, 5 and 6.
	/// </summary>
	private string[] price ={"200","150","200","250","300","200","150"};
	private string[] SKU;
	private string[] SKUname ={"tRemoveAd","tCash_1","tCash_2","tCash_3","tCash_4","tCheapUpgrades","tGoldInNormal"};

	private GameObject[] button;

    private bool longEnd=false;

    private bool ending=false;

	/// <summary>
	/// SKU is built here because a C# field initializer cannot read other instance fields.
	/// </summary>
	public ShopManager()
	{
		SKU=new string[]{SKU_REMOVE_ADS,SKU_CASH_1,SKU_CASH_2,SKU_CASH_3,SKU_CASH_4,SKU_UPGR,SKU_GIN};
	}
	
	/// <summary>
	/// Ownership is judged by HasKey in CheckButtonsCoroutine, so the stored value of 173 only
	/// needs to exist. An unknown SKU grants nothing.
	/// </summary>
	public virtual void ProcessPurchase(OnePF.Purchase item)
	{
		string sku=item.Sku;
		
		if(sku==SKU_REMOVE_ADS)
		{
			AdJpController.GA_LogTransaction(SKU_REMOVE_ADS,200);
			PlayerPrefs.SetInt("shopMapPack1",173);
			PlayerPrefs.SetInt("Upgrade110",1);//Upgrade110 is 0/1
			PlayerPrefs.SetInt("Upgrade170",1);//Upgrade170 is 0/1
		}
		else
		if(sku==SKU_UPGR)
		{
			AdJpController.GA_LogTransaction(SKU_UPGR,200);
			PlayerPrefs.SetInt("shopCheapUpgrades",173);
		}
		else
		if(sku==SKU_GIN)
		{
			AdJpController.GA_LogTransaction(SKU_GIN,150);
			PlayerPrefs.SetInt("gold_in_normal",173);
		}
		else
		if (sku== SKU_CASH_1)
		{
			AdJpController.GA_LogTransaction(SKU_CASH_1,150);
			// Adds to the current balance, so 5000 becomes 35000. The pref is saved before the
			// product is consumed.
			PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")+30000);
			PlayerPrefs.Save();
			OnePF.OpenIAB.consumeProduct(item);
		}
		else
		if(sku==SKU_CASH_2)
		{
			AdJpController.GA_LogTransaction(SKU_CASH_2,200);
			PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")+60000);
			PlayerPrefs.Save();
			OnePF.OpenIAB.consumeProduct(item);
		}
		else if(sku==SKU_CASH_3)
		{
			AdJpController.GA_LogTransaction(SKU_CASH_3,250);
			PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")+110000);
			PlayerPrefs.Save();
			OnePF.OpenIAB.consumeProduct(item);
		}
		else if(sku==SKU_CASH_4)
		{
			AdJpController.GA_LogTransaction(SKU_CASH_4,300);
			PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")+200000);
			PlayerPrefs.Save();
			OnePF.OpenIAB.consumeProduct(item);
		}
	}
  
	// Use this for initialization
	public virtual IEnumerator Start ()
	{
		longEndingBkg.SetActive(false);
    
		gameObject.SendMessage("FadeIn",1);
		anchor.localScale=new Vector3(1,1,1);
		button=new GameObject[SKU.Length];
		float dy=2.5f;
		// Each button sits 2.5 units lower than the last, so index 3 is 7.5 units below the
		// anchor.
		for(int c=0;c<SKU.Length;c++)
		{
			//AddSku
			gameObject.SendMessage("AddSku",SKU[c]);
		
			//生成按钮
			button[c]=(GameObject)Instantiate(buttonPrefab,new Vector3(anchor.position.x,anchor.position.y-c*dy,0),Quaternion.identity);
			Transform but=button[c].transform.Find("Button");
			Button script=(Button)but.GetComponent(typeof(Button));

				// A click calls Buy on this object with the button's index.
				script.SetParentFunParam(gameObject,"Buy",c);
				script.SetText(price[c]+"円");
			
			but=button[c].transform.Find("Description");
			((TextMesh)but.GetComponent(typeof(TextMesh))).text=Trl.Get(SKUname[c]);

			// Hidden until the store reports initialization below.
			button[c].SetActive(false);
			button[c].transform.parent=anchor;
		}

		anchor.gameObject.SendMessage("UpdateScale");
		//尝试初始化
		gameObject.SendMessage("Init");
			
		//等待完成
		while(!((ShopEvents)gameObject.GetComponent(typeof(ShopEvents)))._isInitialized)yield return new WaitForSeconds(0.2f);
		
		//关闭文本
		waitText.SetActive(false);
		
			
		//开启按钮
		for(int c=0;c<SKU.Length;c++)button[c].SetActive(true);
    
		StartCoroutine(CheckButtonsCoroutine());
		gameObject.SendMessage("QueryInventory");
	}
  
	/// <summary>
	/// Starts End on every frame the key is held, and the ending flag makes the repeats return at
	/// once.
	/// </summary>
	public virtual void Update ()
	{
		if(Input.GetKey(KeyCode.Escape))
			StartCoroutine(End());
	}
  
	public virtual IEnumerator CheckButtonsCoroutine()
	{
		while(true)
		{
			// Hides the non-consumable buttons within 0.5 s of their flag appearing.
			if(button[0].activeSelf && PlayerPrefs.HasKey("shopMapPack1"))button[0].SetActive(false);
      if(button[5].activeSelf && PlayerPrefs.HasKey("shopCheapUpgrades"))button[5].SetActive(false);  
			if(button[6].activeSelf && PlayerPrefs.HasKey("gold_in_normal"))button[6].SetActive(false);
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public virtual void Buy (int i)
	{
		gameObject.SendMessage("BuySku",SKU[i]);
    // Makes End wait before leaving, so a pending purchase has time to report.
    longEnd=true;
	}

	
  public virtual IEnumerator End ()
  {
    if(ending)
			yield break;
		ending=true;
		if(longEnd)
		{
				longEndingBkg.SetActive(true);
				// Counts 3, 2 and 1 at one-second intervals, three seconds in all.
				for(int s=3;s>0;s--)
				{
					longEndingText.text=Trl.Get("tuCheckingPurchases")+"  "+s+"s";
  		  	yield return new WaitForSeconds(1);
				}
		}
		
		gameObject.SendMessage("FadeOut",0.55f);
    yield return new WaitForSeconds(0.5f);
		gameObject.SendMessage("Deinit");
    
		// Returns to missions. From menu or menuGold, the menu is chosen by difficulty: above 0
		// goes to menuGold, otherwise menu. Any other previous scene goes to mainmenu.
		if(AdManager.GetPrevScene()=="missions")
		{
      AdManager.SetScene("missions");
			Application.LoadLevel("missions");
			yield break;
		}
		else
    if(AdManager.GetPrevScene()=="menuGold" || AdManager.GetPrevScene()=="menu")
    {
      if(MissionManager.difficulty>0)
      {
				AdManager.SetScene("menuGold");
				Application.LoadLevel("menuGold");
      }
			else
			{
				AdManager.SetScene("menu");
				Application.LoadLevel("menu");
			}
			
			yield break;
		}
		else
    {
      AdManager.SetScene("mainmenu");
			Application.LoadLevel("mainmenu");
    }
	}
}
