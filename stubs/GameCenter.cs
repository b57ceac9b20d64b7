// Stand-in for the Game Center plug-in (a sign-in service and game server, not rebuilt): always
// available; authenticateLocalPlayer signs in at once and raises playerAuthenticated; reports are
// kept in `reported` and raise their Finished event (Failed when not signed in); the views asked for
// are kept in `shown`. Nothing leaves the machine.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public class GameCenterPlayer
{
}

public class GameCenterLeaderboard
{
}

public class GameCenterScore
{
}

public class GameCenterAchievement
{
}

public class GameCenterAchievementMetadata
{
}

#pragma warning disable 0067 // the stand-in raises only the events of what it does
public static class GameCenterManager
{
	public static event Action<string> loadPlayerDataFailed;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action playerLoggedOut;
	public static event Action<string> loadCategoryTitlesFailed;
	public static event Action<List<GameCenterLeaderboard>> categoriesLoaded;
	public static event Action<string> reportScoreFailed;
	public static event Action reportScoreFinished;
	public static event Action<string> retrieveScoresFailed;
	public static event Action<List<GameCenterScore>> scoresLoaded;
	public static event Action<string> retrieveScoresForPlayerIdFailed;
	public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static event Action<string> reportAchievementFailed;
	public static event Action reportAchievementFinished;
	public static event Action<string> loadAchievementsFailed;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<string> resetAchievementsFailed;
	public static event Action resetAchievementsFinished;
	public static event Action<string> retrieveAchievementMetadataFailed;
	public static event Action<List<GameCenterAchievementMetadata>> achievementMetadataLoaded;

	internal static void Authenticated()
	{
		if (playerAuthenticated != null)
		{
			playerAuthenticated();
		}
	}

	internal static void Reported(bool score, bool ok)
	{
		Action finished = score ? reportScoreFinished : reportAchievementFinished;
		Action<string> failed = score ? reportScoreFailed : reportAchievementFailed;
		if (ok && finished != null)
		{
			finished();
		}
		else if (!ok && failed != null)
		{
			failed("player not authenticated");
		}
	}
}
#pragma warning restore 0067

public static class GameCenterBinding
{
	static bool signedIn;
	public static List<string> reported = new List<string>();
	public static List<string> shown = new List<string>();

	internal static void Reset()
	{
		signedIn = false;
		reported.Clear();
		shown.Clear();
	}

	public static bool isGameCenterAvailable() { return true; }
	public static bool isPlayerAuthenticated() { return signedIn; }

	public static void authenticateLocalPlayer()
	{
		signedIn = true;
		GameCenterManager.Authenticated();
	}

	// Kept as "<leaderboard> <score>".
	public static void reportScore(long score, string leaderboardId)
	{
		if (signedIn)
		{
			reported.Add(leaderboardId + " " + score);
		}
		GameCenterManager.Reported(true, signedIn);
	}

	/// <summary>
	/// percentComplete is dropped in this stub, so a partial report is kept like a full one; Game
	/// Center keeps the progress it is sent.
	/// </summary>
	public static void reportAchievement(string identifier, float percentComplete)
	{
		if (signedIn)
		{
			reported.Add(identifier);
		}
		GameCenterManager.Reported(false, signedIn);
	}

	public static void showAchievements() { shown.Add("achievements"); }
	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { shown.Add(timeScope.ToString()); }

	public static void showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope timeScope, string category)
	{
		shown.Add(timeScope + " " + category);
	}
}
