/*
 * Drives the main menu controller the way its buttons and system callbacks would, by sending it
 * named messages. It checks which screen is shown, which prefs change, which level is asked for,
 * and what reaches Game Center and the review prompt. MenuTests builds its menu after setting
 * start-up prefs, while MenuNavigationTests builds a fresh one in its constructor before every
 * test.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Scene
{
	/// <summary>
	/// Saved cont and EventLoc choose the first screen: zeros give the main screen, and cont 1 with
	/// EventLoc 1 returns to the second event list. Cont 1 with all ten race scores of the first
	/// location saved shows that location's scores instead.
	/// </summary>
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
		// Start-up clears both cont and resets to 0, so the next launch starts fresh.
		Assert.Equal(0, Pref("cont"));
		Assert.Equal(0, Pref("resets"));

		// The review prompt appears between 0.9 and 1.3 seconds after the first frame, and by then
		// the player is signed in.
		Run(0.9f);
		Assert.Null(EtceteraBinding.reviewPrompt);
		Run(0.4f);
		Assert.Equal("Like this App?", EtceteraBinding.reviewPrompt);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
	}

	[Fact]
	public void StartUpDoesNotSignInWhenOffline()
	{
		// With online at 0, the prompt still appears but no sign-in happens.
		PlayerPrefs.SetInt("online", 0);
		BuildMenu();
		Run(1.5f);
		Assert.Equal("Like this App?", EtceteraBinding.reviewPrompt);
		Assert.False(GameCenterBinding.isPlayerAuthenticated());
	}

	[Fact]
	public void GenuineCheckQuitsTheApplication()
	{
		// The check runs in the first frame and asks the application to quit.
		Add<AndroidQuitApp>("QuitApp");
		Engine.Frame(0.02f);
		Assert.True(Application.quitRequested);
	}
}

public class MenuNavigationTests : Scene
{
	/// <summary>
	/// xUnit creates a new instance for every test, so each test starts from a freshly built menu
	/// on a reset engine.
	/// </summary>
	public MenuNavigationTests()
	{
		BuildMenu();
	}

	[Fact]
	public void ButtonsMoveBetweenScreens()
	{
		Send("Play");
		Assert.Equal("tStateLocSelect", Shown());
		// Play sets PlayMode to 1, resets nti to 0 and turns in-game help on.
		Assert.Equal(new[] { 1, 0, 1 }, new[] { Pref("PlayMode"), Pref("nti"), Pref("showInGameHelp") });
		// EventLoc1 overwrites the saved location with 0, the first location, while EventLoc2
		// opens a store page instead of a screen.
		PlayerPrefs.SetInt("EventLoc", 1);
		Send("EventLoc1");
		Assert.Equal("tStateEventSelect", Shown());
		Assert.Equal(0, Pref("EventLoc"));
		Send("EventLoc2");
		Assert.Equal("market://details?id=com.melvino.supertruck", Application.openedURL);
		Send("Options");
		Assert.Equal("tStateOptions", Shown());
		Send("HowToPlay");
		Assert.Equal("tStateHowToPlay", Shown());
		Send("MainFromOptions");
		Assert.Equal("tStateMain", Shown());
		// BackToEventSelect follows the saved EventLoc: 0 gives the first event list, 1 the
		// second.
		Send("BackToEventSelect");
		Assert.Equal("tStateEventSelect", Shown());
		PlayerPrefs.SetInt("EventLoc", 1);
		Send("BackToEventSelect");
		Assert.Equal("tStateEventSelect2", Shown());
		// LocationComplete takes a zero-based location, so 1 shows the second location's scores.
		menu.SendMessage("LocationComplete", 1);
		Assert.Equal("tStateLoc2Scores", Shown());
		PlayerPrefs.SetInt("nextStart", 5);
		// ExitGame returns to the main screen and resets nextStart to 0.
		Send("ExitGame");
		Assert.Equal("tStateMain", Shown());
		Assert.Equal(0, Pref("nextStart"));
	}

	[Fact]
	public void ClearScoresExitGameClearsOnlyTheCurrentLocation()
	{
		// Scores 0 to 9 belong to the first location and 10 to 19 to the second. Clearing from the
		// first location removes only 0 to 9 and the congratulation flag, keeping the other scores
		// and LocalBest3.
		for (int i = 0; i < 20; i++)
		{
			PlayerPrefs.SetInt("ValueScore" + i, 1000);
		}
		PlayerPrefs.SetInt("CongratsShown", 1);
		PlayerPrefs.SetInt("LocalBest3", 900);
		Send("EventLoc1", "ClearScoresExitGame");
		Assert.Equal("tStateMain", Shown());
		Assert.False(PlayerPrefs.HasKey("ValueScore0") || PlayerPrefs.HasKey("ValueScore9") || PlayerPrefs.HasKey("CongratsShown"));
		Assert.True(PlayerPrefs.HasKey("ValueScore10") && PlayerPrefs.HasKey("ValueScore19") && PlayerPrefs.HasKey("LocalBest3"));
	}

	[Fact]
	public void EscapeQuitsFromTheMainScreenOnly()
	{
		// The key is held throughout, but only the frame run while the main screen shows leads to
		// a quit.
		Input.keysHeld.Add(KeyCode.Escape);
		Send("Options");
		Engine.Frame(0.02f);
		Assert.False(Application.quitRequested);
		Send("MainFromOptions");
		Engine.Frame(0.02f);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ResumingSetsInGameHelpAndPromptsAgain()
	{
		// After the start-up prompt, pausing keeps it away; resuming turns in-game help on and
		// prompts again within 1.1 seconds.
		Run(1.5f);
		EtceteraBinding.reviewPrompt = null;
		menu.SendMessage("OnApplicationPause", true);
		Run(1.1f);
		Assert.Null(EtceteraBinding.reviewPrompt);
		menu.SendMessage("OnApplicationPause", false);
		Assert.Equal(1, Pref("showInGameHelp"));
		Run(1.1f);
		Assert.Equal("Like this App?", EtceteraBinding.reviewPrompt);
	}

	string[] GetReadyTexts()
	{
		return new[] { menu.tmGetReadyLocationName.text, menu.tmGetReadyRaceName.text, menu.tmGetReadyLocalBestTime.text, menu.tmGetReadyCurrentScore.text };
	}

	[Fact]
	public void GetReadyShowsTheTrackItsBestAndItsScore()
	{
		// LocalBest3 holds the best for race 4, as race names are one-based and keys zero-based.
		// 8325 hundredths shows as 01:23.25, and with no score saved the last line reads PRESS
		// START!.
		PlayerPrefs.SetInt("LocalBest3", 8325);
		Send("LoadLoc1Race4");
		Assert.Equal("tStateGetReady", Shown());
		Assert.Equal(new[] { "DESERT RIDGE", "RACE 4", "01:23.25", "PRESS START!" }, GetReadyTexts());
		// A saved score of 9000 hundredths is 90 seconds, shown as 01:30.00 after the SCORE label.
		PlayerPrefs.SetInt("ValueScore3", 9000);
		Send("LoadLoc1Race4");
		Assert.Equal("SCORE  01:30.00", menu.tmGetReadyCurrentScore.text);
		// A race with no best time shows NO SCORE YET! in place of the time.
		Send("LoadLoc2Race1");
		Assert.Equal(new[] { "SNOWY PEAK", "RACE 1", "NO SCORE YET!", "PRESS START!" }, GetReadyTexts());
		// With only races 1 to 3 scored, StartNextEvent picks Desert Ridge race 4, the first race
		// without a score, even though Snowy Peak was viewed last.
		PlayerPrefs.DeleteKey("ValueScore3");
		PlayerPrefs.SetInt("ValueScore0", 1);
		PlayerPrefs.SetInt("ValueScore1", 1);
		PlayerPrefs.SetInt("ValueScore2", 1);
		Send("StartNextEvent");
		Assert.Equal(new[] { "DESERT RIDGE", "RACE 4" }, new[] { menu.tmGetReadyLocationName.text, menu.tmGetReadyRaceName.text });
	}

	[Fact]
	public void SelectedEventLoadsItsTrackAfterTheLoadingScreen()
	{
		Send("LoadLoc1Race4", "LoadSelectedEvent");
		Assert.Equal("tStateLoading", Shown());
		Assert.Equal(new[] { "DESERT RIDGE", "RACE 4" }, new[] { menu.tmLoadingLocationName.text, menu.tmLoadingRaceName.text });
		// The level is asked for between 1.4 and 1.6 seconds after the loading screen appears.
		Run(1.4f);
		Assert.Null(Application.levelAsked);
		Run(0.2f);
		Assert.Equal("DesertRidge4", Application.levelAsked);
		// Race 4 of the first location saves ti as the zero-based index 3 and nti as 4, and
		// nextStart also becomes 3.
		Assert.Equal(new[] { 3, 4, 3 }, new[] { Pref("ti"), Pref("nti"), Pref("nextStart") });

		// With the iPhone3G generation setting, the same SnowyPeak3 level name is still asked for.
		iPhoneSettings.generation = iPhoneGeneration.iPhone3G;
		Send("LoadLoc2Race3", "LoadSelectedEvent");
		Assert.Equal("SnowyPeak3", Application.levelAsked);
		Send("LoadLoc1Race10", "LoadSelectedEvent");
		// The tenth race gives ti 9 and nti -10.
		Assert.Equal(new[] { 9, -10 }, new[] { Pref("ti"), Pref("nti") });
	}

	[Fact]
	public void RestartAndUnlockFollowTheSavedTrack()
	{
		// Track index 12 is the third race of the second location, so restarting loads SnowyPeak3,
		// and each restart adds one to resets.
		PlayerPrefs.SetInt("ti", 12);
		MainMenuController.RestartTrack();
		MainMenuController.RestartTrack();
		Assert.Equal(2, Pref("resets"));
		Assert.Equal("SnowyPeak3", Application.levelAsked);

		// Unlocking does nothing outside PlayMode 1; in PlayMode 1, tl4 is written as 0 and
		// nextStart follows nti to 4.
		PlayerPrefs.SetInt("nti", 4);
		MainMenuController.UnlockNextTrack();
		Assert.False(PlayerPrefs.HasKey("tl4"));
		PlayerPrefs.SetInt("PlayMode", 1);
		MainMenuController.UnlockNextTrack();
		Assert.Equal(new[] { 0, 4 }, new[] { Pref("tl4"), Pref("nextStart") });
	}

	void SetLocationScores()
	{
		// Fills all ten races of the first location with 1000 hundredths and a matching display
		// string.
		for (int i = 0; i < 10; i++)
		{
			PlayerPrefs.SetInt("ValueScore" + i, 1000);
			PlayerPrefs.SetString("DispScore" + i, "00:10.00");
		}
	}

	[Fact]
	public void FinalScoresShowEachRaceAndReportTheTotal()
	{
		// The total is 10 times 1000, that is 10000 hundredths or 100 seconds. It shows as
		// 01:40.00 and is reported under desertridge.allraces half a second later.
		SetLocationScores();
		Send("ShowFinalScores");
		Assert.Equal("tStateFinalScore", Shown());
		Assert.Equal("1 - 00:10.00", menu.tmFinalScoreRace[0].text);
		Assert.Equal("10 - 00:10.00", menu.tmFinalScoreRace[9].text);
		Assert.Equal("FINAL SCORE - 01:40.00", menu.tmFinalScore.text);
		Run(0.5f);
		Assert.Equal(new[] { "desertridge.allraces 10000" }, GameCenterBinding.reported);
		Assert.True(menu.GetSubmitIsDone());
	}

	[Fact]
	public void FinalScoresWithAMissingRaceGoToMain()
	{
		SetLocationScores();
		// With race 8 missing, the location is incomplete, so the menu falls back to the main
		// screen and reports nothing.
		PlayerPrefs.DeleteKey("ValueScore7");
		Send("ShowFinalScores");
		Assert.Equal("tStateMain", Shown());
		Run(0.5f);
		Assert.Empty(GameCenterBinding.reported);
	}

	[Fact]
	public void LeaderboardsAndAchievementsShowOnceAfterSignIn()
	{
		// HighScores with online off turns online on and signs in, and the all-time board is shown
		// only once even though start-up also signs in.
		PlayerPrefs.SetInt("online", 0);
		Send("HighScores");
		Assert.Equal(1, Pref("online"));
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
		Run(1.5f);
		Assert.Equal(new[] { "AllTime" }, GameCenterBinding.shown);
		// The race and location boards are prefixed AllTime and follow the selected track and the
		// saved EventLoc.
		Send("LoadLoc1Race4", "HighScoresForSelected");
		PlayerPrefs.SetInt("EventLoc", 1);
		Send("HighScoresForLocation", "ShowAchievements");
		Assert.Equal(new[] { "AllTime", "AllTime desertridge.race4", "AllTime snowypeak.allraces", "achievements" }, GameCenterBinding.shown);
	}

	[Fact]
	public void SignInReportsPendingAchievementsInOrder()
	{
		// Start-up sign-in reports achievements whose prefs are 1, in the manager's own order
		// rather than the order they were saved, and deletes their keys. A value of 2 is neither
		// reported nor removed.
		PlayerPrefs.SetInt("DesertRidgeRace1", 1);
		PlayerPrefs.SetInt("Main.Pause", 1);
		PlayerPrefs.SetInt("Main.Abysmal", 2);
		Run(1.5f);
		Assert.Equal(new[] { "Main.Pause", "DesertRidgeRace1" }, GameCenterBinding.reported);
		Assert.False(PlayerPrefs.HasKey("Main.Pause") || PlayerPrefs.HasKey("DesertRidgeRace1"));
		Assert.Equal(2, Pref("Main.Abysmal"));
	}

	[Fact]
	public void ScoresAreReportedOnlyWhenSignedIn()
	{
		// The first call comes before sign-in and is dropped; int.MaxValue is not reported either,
		// and track 12 maps to snowypeak.race3.
		MainMenuController.staticReportScore(12, 5000);
		GameCenterBinding.authenticateLocalPlayer();
		MainMenuController.staticReportScore(12, 5000);
		MainMenuController.staticReportScore(3, int.MaxValue);
		Assert.Equal(new[] { "snowypeak.race3 5000" }, GameCenterBinding.reported);
	}

	[Fact]
	public void SwitchingOnlineOnSignsIn()
	{
		// An online option change signs in only when the saved value is 1.
		PlayerPrefs.SetInt("online", 0);
		menu.SendMessage("HandleOptionChanged", "online");
		Run(0.3f);
		Assert.False(GameCenterBinding.isPlayerAuthenticated());
		PlayerPrefs.SetInt("online", 1);
		menu.SendMessage("HandleOptionChanged", "online");
		Run(0.3f);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
	}
}
