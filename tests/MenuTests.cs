using UnityEngine;
using Xunit;

public class MenuTests : Scene
{
	[Theory]
	[InlineData(0, 0, 0, "tStateMain")]
	[InlineData(1, 1, 0, "tStateEventSelect2")]
	[InlineData(1, 0, 10, "tStateLoc1Scores")]
	public void StartUpShowsTheSavedScreenThenPromptsAndSignsIn(int cont, int eventLoc, int scores, string screen)
	{
		PlayerPrefs.SetInt("cont", cont);
		PlayerPrefs.SetInt("EventLoc", eventLoc);
		PlayerPrefs.SetInt("resets", 3);
		for (int i = 0; i < scores; i++)
		{
			PlayerPrefs.SetInt("ValueScore" + i, 1000);
		}
		BuildMenu();
		Assert.Equal(screen, Shown());
		Assert.Equal(0, Pref("cont"));
		Assert.Equal(0, Pref("resets"));

		Run(0.9f);
		Assert.Null(EtceteraBinding.reviewPrompt);
		Run(0.4f);
		Assert.Equal("Like this App?", EtceteraBinding.reviewPrompt);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
	}

	[Fact]
	public void StartUpDoesNotSignInWhenOffline()
	{
		PlayerPrefs.SetInt("online", 0);
		BuildMenu();
		Run(1.5f);
		Assert.Equal("Like this App?", EtceteraBinding.reviewPrompt);
		Assert.False(GameCenterBinding.isPlayerAuthenticated());
	}

	[Fact]
	public void GenuineCheckQuitsTheApplication()
	{
		Add<AndroidQuitApp>("QuitApp");
		Engine.Frame(0.02f);
		Assert.True(Application.quitRequested);
	}
}
