/*
 * Tests the in-race display pieces one at a time: the achievement manager with its sliding
 * notification, the announcement text and its shadow, the digit clock and the screen-edge aligner.
 * Each test builds only the objects it needs through the Scene helpers and steps the engine frame
 * by frame. It then checks positions, text, colour alpha, saved prefs and what reached the Game
 * Center binding.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests : Scene
{
	static AchievementNotification Notification(float y)
	{
		// Places the notification at x 0 and the given y, which is where it rests while showing;
		// the slide test expects it parked at y 7 before any notice, two units above a resting y
		// of 5.
		AchievementNotification note = Add<AchievementNotification>("Notification", null, 0, y);
		note.gameObject.AddComponent<PackedSprite>().height = 1;
		return note;
	}

	[Fact]
	public void AchievementsAreEarnedOnceAndReportedWhenSignedIn()
	{
		AchievementMgr mgr = Add<AchievementMgr>("Achievements");
		mgr.notification = Notification(5);
		Engine.Frame(0.02f);
		// While signed out, earning an achievement still saves its key as 1 but reports nothing.
		mgr.Achieve("Main.Pause");
		Assert.Equal(1, Pref("Main.Pause"));
		Assert.Empty(GameCenterBinding.reported);

		// Deleting the key makes the achievement new again; after sign-in it is earned twice, yet
		// the final reported list holds Main.Pause only once.
		PlayerPrefs.DeleteKey("Main.Pause");
		GameCenterBinding.authenticateLocalPlayer();
		mgr.Achieve("Main.Pause");
		mgr.Achieve("Main.Pause");
		Assert.True(mgr.notification.isShowing() && mgr.hasAchievementsInFlight());
		// With track index 9 but no PlayMode saved, completing the track awards nothing; once
		// PlayMode is 1, the same completion earns DesertRidgeRace10 and DesertRidge1x.
		PlayerPrefs.SetInt("ti", 9);
		mgr.TrackComplete();
		Assert.False(PlayerPrefs.HasKey("DesertRidgeRace10"));
		PlayerPrefs.SetInt("PlayMode", 1);
		mgr.TrackComplete();
		// Ten seconds lets the notifications drain: all three are reported in the order earned and
		// nothing is left in flight.
		Run(10);
		Assert.Equal(new[] { "Main.Pause", "DesertRidgeRace10", "DesertRidge1x" }, GameCenterBinding.reported);
		Assert.False(mgr.hasAchievementsInFlight());
		// The dr.cc counter rises by one per completion: 8 becomes 9 with no award, then 10, which
		// earns DesertRidge10x.
		PlayerPrefs.SetInt("dr.cc", 8);
		mgr.TrackComplete();
		Assert.False(PlayerPrefs.HasKey("DesertRidge10x"));
		mgr.TrackComplete();
		Assert.Equal(new[] { 10, 1 }, new[] { Pref("dr.cc"), Pref("DesertRidge10x") });
	}

	[Fact]
	public void NotificationSlidesInHoldsAndSlidesOut()
	{
		AchievementNotification note = Notification(5);
		Engine.Frame(0.02f);
		Assert.Equal(7f, note.transform.position.y);
		note.Notify("Main.Pause");
		Run(0.3f);
		Assert.InRange(note.transform.position.y, 5.5f, 6.5f);
		note.Notify("Main.Pause");
		Run(2f);
		Assert.Equal(5f, note.transform.position.y);
		Assert.True(note.isShowing());
		Run(0.9f);
		Assert.Equal(7f, note.transform.position.y);
		Assert.False(note.isShowing());
	}

	static float[] Alphas(DropShadow ds)
	{
		// Reads the alpha of each mesh's _Color, text first and then shadow, where 0 is hidden and
		// 1 is fully shown.
		return new[] { ds.text, ds.shadow }.Select(t => t.renderer.material.GetColor("_Color").a).ToArray();
	}

	[Fact]
	public void AnnouncementShowsFiveSecondsThenFades()
	{
		DropShadow ds = Add<DropShadow>("Announcement");
		ds.text = Text("Text", ds.transform);
		ds.shadow = Text("Shadow", ds.transform);
		Announcement announcer = Add<Announcement>("Announcer");
		announcer.dsText = ds;
		Run(1);
		Assert.Equal(new[] { 0f, 0f }, Alphas(ds));
		announcer.Announce("LAP 2");
		// Announced at 1 s, the text is still fully shown at 5 s and gone by 7 s, so the fade ends
		// between those points.
		Run(4);
		Assert.Equal(new[] { "LAP 2", "LAP 2" }, new[] { ds.text.text, ds.shadow.text });
		Assert.Equal(new[] { 1f, 1f }, Alphas(ds));
		Run(2);
		Assert.Equal(new[] { 0f, 0f }, Alphas(ds));
	}

	[Fact]
	public void ClockShowsMinutesSecondsAndHundredths()
	{
		ClockDisplay clock = Add<ClockDisplay>("Clock");
		clock.gameObject.AddComponent<Renderer>();
		clock.gameObject.AddComponent<SpriteManager>();
		clock.ps = Enumerable.Range(0, 8).Select(i => Add<PackedSprite>("digit" + i, clock.transform)).ToArray();
		// 83.25 seconds is 1 minute 23.25 seconds, so the eight sprites show two minute digits, a
		// colon, two second digits, a dot and two hundredths digits.
		clock.SetTime(83.25f);
		Assert.Equal("0 1 Colon 2 3 Dot 2 5", string.Join(" ", clock.ps.Select(p => p.animationPlaying)));
		clock.SetTime(754.5f);
		Assert.Equal("1 2 Colon 3 4 Dot 5 0", string.Join(" ", clock.ps.Select(p => p.animationPlaying)));
		// 2.1 as a float is just under 2.1, and the expected 09 shows that hundredths are cut off
		// rather than rounded.
		clock.SetTime(2.1f);
		Assert.Equal("0 0 Colon 0 2 Dot 0 9", string.Join(" ", clock.ps.Select(p => p.animationPlaying)));
		clock.HideTime();
		Assert.False(clock.renderer.enabled);
		clock.ShowTime();
		Assert.True(clock.renderer.enabled);
		// GetDisplayForTime takes hundredths of a second: 8325 is 83.25 seconds, the same time as
		// the first SetTime.
		Assert.Equal("01:23.25", GameClock.GetDisplayForTime(8325));
		Assert.Equal("12:34.50", GameClock.GetDisplayForTime(75450));
	}

	[Fact]
	public void AlignLeftRightPutsObjectsOnTheScreenEdges()
	{
		Camera cam = Add<Camera>("Camera");
		cam.orthographicSize = 5;
		AlignLeftRight left = Add<AlignLeftRight>("Left", null, -1, 3);
		left.c = cam;
		AlignLeftRight right = Add<AlignLeftRight>("Right", null, 2, 3);
		// With an orthographic size of 5, both objects move out to x -7.5 and 7.5 whatever their
		// starting x; the right one is given no camera field, yet it still reaches its edge and
		// keeps its y of 3.
		Engine.Frame(0.02f);
		Assert.Equal(-7.5f, left.transform.localPosition.x);
		Assert.Equal(7.5f, right.transform.localPosition.x);
		Assert.Equal(3f, right.transform.localPosition.y);
	}
}
