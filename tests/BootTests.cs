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
		Assert.True(screen.activeSelf);
		Host.Frame();
		Assert.Equal("Loading...", screen.GetComponent<TextMesh>().text);
	}
}
