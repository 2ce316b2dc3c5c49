/*
 * Connects OpenIAB billing to the ShopManager on the same object. Init subscribes the four
 * handlers and then starts the service; the billing-supported answer marks the shop initialized.
 * Products owned according to an inventory query and purchases that succeed both go through
 * ShopManager.ProcessPurchase, while failures are only logged. Skus must be added before
 * QueryInventory, which sends only the list collected so far. Deinit removes the handlers, unbinds
 * the service and clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShopEvents : MonoBehaviour
{
	/// <summary>
	/// Becomes true only when billing is reported as supported, and false again on Deinit.
	/// </summary>
	public bool _isInitialized=false;

	private List<string> skus=new List<string>();

	public virtual void AddSku(string sku)
	{
		skus.Add(sku);
	}

	public virtual void Init()
	{
		OnePF.OpenIABEventManager.billingSupportedEvent+=OnBillingSupported;
		OnePF.OpenIABEventManager.queryInventorySucceededEvent+=OnQueryInventorySucceeded;
		OnePF.OpenIABEventManager.purchaseSucceededEvent+=OnPurchaseSucceeded;
		OnePF.OpenIABEventManager.purchaseFailedEvent+=OnPurchaseFailed;
		// Subscribing comes before init so that the billing-supported answer can't arrive with no
		// handler attached.
		OnePF.OpenIAB.init(new OnePF.Options());
	}

	public virtual void BuySku(string sku)
	{
		OnePF.OpenIAB.purchaseProduct(sku);
	}

	public virtual void QueryInventory()
	{
		OnePF.OpenIAB.queryInventory(skus.ToArray());
	}

	public virtual void Deinit()
	{
		OnePF.OpenIABEventManager.billingSupportedEvent-=OnBillingSupported;
		OnePF.OpenIABEventManager.queryInventorySucceededEvent-=OnQueryInventorySucceeded;
		OnePF.OpenIABEventManager.purchaseSucceededEvent-=OnPurchaseSucceeded;
		OnePF.OpenIABEventManager.purchaseFailedEvent-=OnPurchaseFailed;
		OnePF.OpenIAB.unbindService();
		_isInitialized=false;
	}

	private void OnBillingSupported()
	{
		Debug.Log("Billing supported");
		_isInitialized=true;
	}

	private void OnQueryInventorySucceeded(OnePF.Inventory inventory)
	{
		// Every purchase the store reports as owned takes the same ProcessPurchase path as a fresh
		// one.
		foreach(OnePF.Purchase item in inventory.GetAllPurchases())
			((ShopManager)GetComponent(typeof(ShopManager))).ProcessPurchase(item);
	}

	private void OnPurchaseSucceeded(OnePF.Purchase item)
	{
		Debug.Log("Purchase succeeded: "+item.Sku);
		((ShopManager)GetComponent(typeof(ShopManager))).ProcessPurchase(item);
	}

	/// <summary>
	/// Nothing reaches ShopManager on failure; the code and message only go to the log.
	/// </summary>
	private void OnPurchaseFailed(int code,string error)
	{
		Debug.Log("Purchase failed: "+code+" "+error);
	}
}
