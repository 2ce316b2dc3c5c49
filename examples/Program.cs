// The start: Unity is not here, so this does the engine's part and no more. It builds the first screen as its
// scene holds it (starter -> main menu with its cash text, fade, daily reward popup, and AdManager with the ad
// controller's object), runs frames on the stand-in, and prints what the screen shows.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Host.Reset();
		Host.SceneBuilder = level =>
		{
			if (level != "starter") return;
			GameObject menu = new GameObject("MainMenu");
			menu.SetActive(false);
			menu.AddComponent<MainMenu>().cashText = Text("CashText", menu, "$0");
			GameObject title = new GameObject("Title");
			title.transform.parent = menu.transform;
			title.AddComponent<TextMesh>().text = "tPlay";
			title.AddComponent<ch>();
			menu.AddComponent<FadeInOut>();
			GameObject popup = new GameObject("DailyReward");
			popup.transform.parent = menu.transform;
			TextMesh reward = Text("RewardText", popup, "tDailyReward");
			reward.gameObject.AddComponent<ch>();
			DailyReward daily = popup.AddComponent<DailyReward>();
			daily.text = reward;
			daily.parentWindow = menu;
			daily.nextWindow = new GameObject("NextPopup");
			daily.nextWindow.transform.parent = menu.transform;
			daily.nextWindow.SetActive(false);
			daily.tick = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				daily.tick[i] = new GameObject("Tick" + i);
				daily.tick[i].transform.parent = popup.transform;
				daily.tick[i].AddComponent<MeshRenderer>();
			}
			GameObject ads = new GameObject("AdManager");
			AdManager adManager = ads.AddComponent<AdManager>();
			adManager.addObject = new GameObject("AdJpController");
			adManager.addObject.SetActive(false);
			adManager.addObject.AddComponent<AdJpController>();
			new GameObject("Starter").AddComponent<starter>().objtostart = menu;
		};
		Host.Load("starter");
		Host.Run(2f);
		Console.WriteLine("Scene: " + Host.LastLevel);
		foreach (TextMesh t in (TextMesh[])Resources.FindObjectsOfTypeAll(typeof(TextMesh)))
			Console.WriteLine(t.name + ": " + t.text);
		Console.WriteLine("Cash: " + GlobalUtilities.getCurrentCash());
		Console.WriteLine("Ads asked: " + string.Join(", ", AdJpController.Instance.requests));
		foreach (string e in Host.Errors) Console.WriteLine("Error: " + e);
	}

	static TextMesh Text(string name, GameObject parent, string text)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}
}
