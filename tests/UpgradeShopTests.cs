// The upgrades map and the shop: the screens built as their scenes hold them, tapped through Button.
using UnityEngine;
using Xunit;
using OnePF;
using static Make;

public class UpgradeShopTests : System.IDisposable
{
	GameObject map, hud;
	GameObject[] ups;
	MUI_Dialog dialog;
	ShopEvents events;
	TextMesh cash, shopCash;

	public UpgradeShopTests()
	{
		// Dispose runs here to reset statics a previous test may have changed. On a new instance
		// events is still null, so only the store and difficulty are reset.
		Host.Reset();
		Dispose();
		Button.locked = false;
		GameObject ads = new GameObject("AdJpController");
		ads.AddComponent<AdJpController>();
		// The ad controller survives Host.Load, so the scenes built later can still reach it.
		Object.DontDestroyOnLoad(ads);
		// Records "menu" as the scene the shop returns to. The last test shows that Escape in the
		// shop goes back to the scene set before "shop".
		AdManager.SetScene("menu");
		// From here on, each Host.Load calls Build to create that scene's objects.
		Host.SceneBuilder = Build;
	}

	public void Dispose()
	{
		if (events != null) events.Deinit();
		OpenIAB.PayForTesting = false;
		OpenIAB.Owned.Clear();
		MissionManager.difficulty = 0;
	}

	static Button Btn(string name, GameObject parent, GameObject target, string fun)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		Button b = go.AddComponent<Button>();
		b.textMesh = go.AddComponent<TextMesh>();
		// The button calls fun on target with param 0. The shop item template passes null for
		// both, and the shop test finds its items by fun == "Buy".
		b.SetParentFunParam(target, fun, 0);
		return b;
	}

	static GameObject Asset(string name)
	{
		GameObject go = new GameObject(name);
		// Marks the object as an asset so the managers can instantiate it, as the lookup of
		// "Link(Clone)" in the first test shows.
		Host.MarkAsset(go);
		return go;
	}

	GameObject Upgrade(int index, string name, int price, int prev, float x)
	{
		GameObject go = new GameObject("U" + index);
		go.tag = "Upgrade";
		go.transform.position = new Vector3(x, 0, 1);
		Obj("Text", go).AddComponent<TextMesh>();
		go.AddComponent<MeshRenderer>();
		UpgradeSetup u = go.AddComponent<UpgradeSetup>();
		// uPrev names the upgrade that must be owned first, and −1 means none. Medic, with uPrev
		// 5, stays locked until "Team size" (index 5) is bought.
		u.uIndex = index; u.uName = name; u.uPrice = price; u.uPrev = prev;
		return go;
	}

	void Build(string level)
	{
		if (level == "shop") { BuildShop(); return; }
		// Only the two map scenes get objects. Loading any other level, such as "missions" or
		// "mainmenu", builds nothing and only updates Host.LastLevel.
		if (level != "menu" && level != "menuGold") return;
		new GameObject("Input").AddComponent<MUI_Input>();
		new GameObject("Buttons");
		hud = new GameObject("Hud");
		cash = Obj("Cash", hud).AddComponent<TextMesh>();
		ups = new[] { Upgrade(5, "tTeamSize", 1000, -1, 0), Upgrade(100, "Medic", 2000, 5, 2) };
		map = new GameObject("Map");
		GameObject d = new GameObject("Dialog");
		dialog = d.AddComponent<MUI_Dialog>();
		dialog.text0 = Obj("Title", d).AddComponent<TextMesh>();
		dialog.text1 = Obj("Description", d).AddComponent<TextMesh>();
		// Index 0 is GetMoney and index 1 is Upgrade; the tests reach both through dialog.button
		// by these indices.
		dialog.button = new[] { Btn("GetMoney", d, d, "GetMoney").gameObject, Btn("Upgrade", d, d, "Upgrade").gameObject };
		d.SetActive(false);
		Menu menu = map.AddComponent<Menu>();
		menu.cashText = cash;
		// While the dialog is active the map does not scroll; the scroll test drags after opening
		// it and sees x unchanged.
		menu.noScrollWhenThisActive = d;
		map.AddComponent<FadeInOut>();
		UpgradeManager m = dialog.upgradeManager = map.AddComponent<UpgradeManager>();
		m.dialogGO = d; m.objectToHide = hud;
		m.linkPrefab = Asset("Link"); m.glow = Asset("Glow"); m.lockGO = Asset("Lock"); m.upgraded = Asset("Upgraded");
	}

	void BuildShop()
	{
		GameObject item = Asset("ShopItem");
		Btn("Button", item, null, null);
		Obj("Description", item).AddComponent<TextMesh>();
		GameObject shop = new GameObject("Shop");
		GameObject anchor = Obj("Anchor", shop);
		anchor.AddComponent<MUI_Anchor>();
		ShopManager sm = shop.AddComponent<ShopManager>();
		// The template holds a Button child and a Description sibling, and the listing test reads
		// both through transform.parent.
		sm.anchor = anchor.transform; sm.buttonPrefab = item; sm.waitText = Obj("Wait", shop);
		sm.longEndingBkg = Obj("LongEnding", shop);
		sm.longEndingText = Obj("LongEndingText", sm.longEndingBkg).AddComponent<TextMesh>();
		events = shop.AddComponent<ShopEvents>();
		shop.AddComponent<FadeInOut>();
		Btn("Back", shop, shop, "End");
		shopCash = Obj("Cash", shop).AddComponent<TextMesh>();
		shopCash.gameObject.AddComponent<CashInShop>();
	}

	Button Up(int i) { return ups[i].GetComponent<Button>(); }
	string Text(int i) { return Up(i).textMesh.text.TrimEnd(); }
	/// <summary>
	/// Keeps only the shop item buttons, leaving out Back (fun "End") and the template, whose fun
	/// stays null.
	/// </summary>
	static Button[] Items() { return System.Array.FindAll((Button[])Object.FindObjectsOfType(typeof(Button)), b => b.fun == "Buy"); }
	static GameObject Back() { return GameObject.Find("Back"); }

	[Fact]
	public void UpgradesMapShowsPricesAndBuysThroughTheDialog()
	{
		PlayerPrefs.SetInt("Cash", 2500);
		Host.Load("menu");
		Host.Frame();
		// Prices print with a space between thousands: 1000 shows as "$1 000".
		Assert.Equal("Team size 4\n$1 000", Text(0));
		Assert.Equal("Medic\n$2 000", Text(1));
		Assert.True(Up(0).glow.activeSelf);
		Assert.False(Up(0).lockGO.activeSelf);
		Assert.True(Up(1).lockGO.activeSelf);
		Assert.False(Up(1).glow.activeSelf);
		Assert.NotNull(GameObject.Find("Link(Clone)"));
		// Medic is still locked, so tapping it opens no dialog.
		Host.Tap(ups[1]);
		Assert.False(dialog.gameObject.activeSelf);
		Host.Tap(ups[0]);
		Assert.False(hud.activeSelf);
		Assert.Equal("Team size 4", dialog.text0.text);
		Assert.Equal("Raises the team size to 4\n\nActivation fee:  $1000", dialog.text1.text);
		// GetMoney is hidden while the cash (2500) covers the fee (1000).
		Assert.False(dialog.button[0].activeSelf);
		Host.Tap(dialog.button[1]);
		// 2500 − 1000 = 1500, and the purchase is saved as Upgrade5 = 1.
		Assert.Equal(1500, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(1, PlayerPrefs.GetInt("Upgrade5"));
		Assert.Equal("$1 500", cash.text.TrimEnd());
		Assert.False(dialog.gameObject.activeSelf);
		Assert.True(hud.activeSelf);
		Assert.Equal("Team size 4", Text(0));
		Assert.True(Up(0).upgraded.activeSelf);
		Assert.False(Up(0).glow.activeSelf);
		// Buying index 5 unlocks Medic, which now glows instead of showing the lock.
		Assert.True(Up(1).glow.activeSelf);
		Assert.False(Up(1).lockGO.activeSelf);
		// owned: no fee and no button; too little cash: get money, which leads to the shop
		Host.Tap(ups[0]);
		Assert.Equal("Raises the team size to 4", dialog.text1.text);
		Assert.False(dialog.button[0].activeSelf || dialog.button[1].activeSelf);
		Host.Tap(ups[1]);
		// The remaining 1500 is below Medic's 2000, so only GetMoney is shown, and it leads to the
		// shop once the 0.35 s fade ends.
		Assert.False(dialog.button[1].activeSelf);
		Host.Tap(dialog.button[0]);
		Host.Run(0.35f);
		Assert.Equal("shop", Host.LastLevel);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CheapUpgradesCostAFifthLessAndUpgradeBuysNothingWithoutCashOrTwice()
	{
		PlayerPrefs.SetInt("shopCheapUpgrades", 173);
		PlayerPrefs.SetInt("Cash", 1700);
		Host.Load("menu");
		Host.Frame();
		// With shopCheapUpgrades set, prices drop by a fifth: 2000 → 1600 and 1000 → 800.
		Assert.Equal("Medic\n$1 600", Text(1));
		Host.Tap(ups[0]);
		Assert.EndsWith("Activation fee:  $1000 - 20% = $800", dialog.text1.text);
		Host.Tap(dialog.button[1]);
		// 1700 − 800 = 900.
		Assert.Equal(900, PlayerPrefs.GetInt("Cash"));
		UpgradeManager m = map.GetComponent<UpgradeManager>();
		m.Upgrade(0);
		// Upgrade(0) is refused because index 0 is already owned. Upgrade(1) is refused because
		// 900 is below Medic's 1600. Cash and keys stay unchanged.
		m.Upgrade(1);
		Assert.Equal(900, PlayerPrefs.GetInt("Cash"));
		Assert.False(PlayerPrefs.HasKey("Upgrade100"));
	}

	[Fact]
	public void NightmareUpgradesCountOnlyInNightmareOrWithGoldInNormal()
	{
		PlayerPrefs.SetInt("Upgrade5", 1);
		PlayerPrefs.SetInt("Upgrade205", 1);
		PlayerPrefs.SetInt("Upgrade399", 1);
		TextMesh normal = Obj("Normal").AddComponent<TextMesh>();
		normal.gameObject.AddComponent<UpgradeStats>();
		TextMesh gold = Obj("Gold").AddComponent<TextMesh>();
		gold.gameObject.AddComponent<UpgradeStats>().difficulty = 1;
		Host.Frame();
		Assert.Equal("1 / 120", normal.text);
		// The normal counter counts only Upgrade5; the difficulty-1 counter counts Upgrade205 and
		// Upgrade399.
		Assert.Equal("2 / 32", gold.text);
		Assert.True(UpgradeManager.Has(5));
		Assert.False(UpgradeManager.Has(205));
		MissionManager.difficulty = 1;
		// Upgrade205 counts at difficulty 1, or at difficulty 0 once gold_in_normal is set, as the
		// end of this test shows.
		Assert.True(UpgradeManager.Has(205));
		Host.Load("menuGold");
		Host.Frame();
		Host.Tap(ups[0]);
		Assert.EndsWith("\n\nGold upgrades work in nightmare mode only.", dialog.text1.text);
		PlayerPrefs.SetInt("gold_in_normal", 173);
		Host.Tap(ups[0]);
		Assert.DoesNotContain("nightmare", dialog.text1.text);
		MissionManager.difficulty = 0;
		Assert.True(UpgradeManager.Has(205));
	}

	[Fact]
	public void MapScrollsAndZoomsThroughMUI_InputAndTiltsBySetting7()
	{
		Host.Load("menu");
		Host.Frame();
		// With the default setting the map and the upgrades are tilted to 335 degrees.
		Assert.Equal(335, map.transform.localEulerAngles.x, 2);
		Assert.Equal(335, ups[1].transform.localEulerAngles.x, 2);
		Host.SetPointer(new Vector3(100, 100), true);
		Host.Frame();
		Host.SetPointer(new Vector3(200, 100), true);
		Host.Frame();
		// A 100-pixel drag to the right moves the map by −1.203 along x.
		Assert.Equal(-1.203f, map.transform.position.x, 3);
		Host.Tap(ups[0]);
		Host.SetPointer(new Vector3(300, 100), true);
		Host.Frame();
		// The dialog opened by the tap blocks scrolling, so this drag leaves x unchanged.
		Assert.Equal(-1.203f, map.transform.position.x, 3);
		Host.SetPointer(new Vector3(300, 100), false);
		Host.SetAxis("Mouse ScrollWheel", 0.5f);
		Host.Frame();
		// Scrolling by 0.5 moves the map to z = −4.
		Assert.Equal(-4, map.transform.position.z);
		PlayerPrefs.SetInt("MUI_data7", 0);
		map.SendMessage("Switch2D3D");
		// With MUI_data7 at 0, Switch2D3D lays the map and its upgrades flat.
		Assert.Equal(0, map.transform.localEulerAngles.x, 2);
		Assert.Equal(0, ups[1].transform.localEulerAngles.x, 2);
	}

	[Fact]
	public void ShopListsSevenItemsUnpaidBuyGivesNothingAndBackReturns()
	{
		PlayerPrefs.SetInt("Cash", 500);
		AdManager.SetScene("shop");
		Host.Load("shop");
		Host.Frame();
		Assert.Equal("200円 Remove ads|150円 $30,000 cash|200円 $60,000 cash|250円 $110,000 cash|300円 $200,000 cash|200円 All upgrades 20% off|150円 Gold upgrades in normal mode",
			string.Join("|", System.Array.ConvertAll(Items(), b => b.textMesh.text + " " + b.transform.parent.Find("Description").GetComponent<TextMesh>().text)));
		// The shop reads the saved cash of 500.
		Assert.Equal("Cash: 500", shopCash.text);
		foreach (Button b in Items()) Host.Tap(b.gameObject);
		// Without PayForTesting, tapping every item gives neither cash nor any unlock key.
		Assert.Equal(500, PlayerPrefs.GetInt("Cash"));
		Assert.False(PlayerPrefs.HasKey("shopMapPack1") || PlayerPrefs.HasKey("shopCheapUpgrades") || PlayerPrefs.HasKey("gold_in_normal"));
		Host.Tap(Back());
		Host.Frame();
		// Back first shows a 3-second "checking purchases" countdown, then the shop returns to the
		// menu.
		Assert.Equal("Checking purchases  3s", GameObject.Find("LongEndingText").GetComponent<TextMesh>().text);
		Host.Run(3.6f);
		Assert.Equal("menu", Host.LastLevel);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PaidPurchasesGiveTheirCashOrUnlockAndOwnedItemsHide()
	{
		OpenIAB.PayForTesting = true;
		Host.Load("shop");
		Host.Frame();
		// Running cash totals: the first item adds nothing, the four cash packs add 30000, 60000,
		// 110000 and 200000 (reaching 400000), and the last two add nothing.
		int[] after = { 0, 30000, 90000, 200000, 400000, 400000, 400000 };
		Button[] items = Items();
		for (int c = 0; c < 7; c++)
		{
			Host.Tap(items[c].gameObject);
			Assert.Equal(after[c], PlayerPrefs.GetInt("Cash"));
		}
		Assert.True(PlayerPrefs.HasKey("shopMapPack1") && PlayerPrefs.HasKey("Upgrade110") && PlayerPrefs.HasKey("Upgrade170"));
		Assert.True(PlayerPrefs.HasKey("shopCheapUpgrades") && PlayerPrefs.HasKey("gold_in_normal"));
		// Only the three unlock items are recorded as owned; the cash packs are not.
		Assert.Equal(new[] { "remove_ads", "cheap_upgrades", "gold_in_normal" }, OpenIAB.Owned.ConvertAll(p => p.Sku));
		Host.Run(0.6f);
		// After 0.6 s the owned items are gone, leaving four items with params 1 to 4.
		Assert.Equal(new[] { 1, 2, 3, 4 }, System.Array.ConvertAll(Items(), b => b.param));
		// the store's owned items are given again on the next visit
		Host.Tap(Back());
		Host.Run(3.6f);
		PlayerPrefs.DeleteKey("gold_in_normal");
		Host.Load("shop");
		Host.Frame();
		// On the next visit the shop restores gold_in_normal from the store's owned list.
		Assert.True(PlayerPrefs.HasKey("gold_in_normal"));
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData("missions", 0)]
	[InlineData("menuGold", 1)]
	[InlineData("mainmenu", 0)]
	public void ShopEndGoesBackToTheScreenItCameFrom(string from, int difficulty)
	{
		MissionManager.difficulty = difficulty;
		AdManager.SetScene(from);
		// The shop's return target is the scene set before "shop", so Escape ends up at the scene
		// named by `from`.
		AdManager.SetScene("shop");
		Host.Load("shop");
		Host.Frame();
		Host.SetKey(KeyCode.Escape, true);
		Host.Run(0.6f);
		Assert.Equal(from, Host.LastLevel);
	}
}
