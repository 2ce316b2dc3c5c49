/*
 * Boots the game's first screen through the starter script, and gives the screen tests their
 * object and button makers. The assembly attribute turns off parallel runs, since Host,
 * PlayerPrefs and the other statics are shared by every test.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	[Fact]
	public void StarterShowsItsFirstScreenAfterAThirdOfASecondWithTheTranslationsLoaded()
	{
		Host.Reset();
		GameObject screen = null;
		// Host.Load runs this builder to fill the scene it loads.
		Host.SceneBuilder = level =>
		{
			screen = new GameObject("MainMenu");
			screen.SetActive(false);
			screen.AddComponent<TextMesh>().text = "tLoading";
			screen.AddComponent<ch>();
			new GameObject("Starter").AddComponent<starter>().objtostart = screen;
		};
		Host.Load("starter");
		Host.Run(0.25f);
		Assert.False(screen.activeSelf);
		Host.Run(0.1f);
		// The screen turns on between 0.25 s and 0.35 s.
		Assert.True(screen.activeSelf);
		Host.Frame();
		// The ch component swaps the tLoading key for its text on the next frame.
		Assert.Equal("Loading...", screen.GetComponent<TextMesh>().text);
	}
}

// the screen tests' makers: an object (under a parent, with a text), and a Button on it sending fun(param) to handler
public static class Make
{
	public static GameObject Obj(string name, GameObject parent = null, string text = null)
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.parent = parent.transform;
		if (text != null) go.AddComponent<TextMesh>().text = text;
		return go;
	}

	public static GameObject Btn(GameObject handler, string fun, int param = 0)
	{
		GameObject go = Obj(fun + param, handler);
		go.AddComponent<MeshRenderer>();
		// The button is named after its function and parameter, and hangs under the handler it
		// calls.
		go.AddComponent<Button>().SetParentFunParam(handler, fun, param);
		return go;
	}
}
