/*
 * Reports one-time achievements to Game Center, letting only one report be outstanding at a time.
 * Achieve marks each name in PlayerPrefs and, when Game Center is available and the player signed
 * in, starts CoAchieve. CoAchieve waits until no notification shows and no earlier report is
 * pending, then reports. The finished and failed callbacks, hooked up only while the component is
 * enabled, clear the pending flag and lower the in-flight count; success also shows the
 * notification. TrackComplete turns a finished track into race and finish-count achievements.
 */
using UnityEngine;
using System.Collections;

public class AchievementMgr : MonoBehaviour
{
	public AchievementNotification notification;

	/// <summary>
	/// Name of the pending report; the finished callback reads it, which is why CoAchieve lets only
	/// one report run at once.
	/// </summary>
	string achievement;
	bool reportingAchievement;
	int countAchievementsInFlight;


	void reportScoreFinished()
	{
		Debug.Log("reportScoreFinished");
	}


	void reportScoreFailed(string error)
	{
		Debug.Log("reportScoreFailed: " + error);
	}

	void resetAchievementsFinished()
	{
		Debug.Log("resetAchievmenetsFinished");
	}


	void resetAchievementsFailed(string error)
	{
		Debug.Log("resetAchievementsFailed: " + error);
	}


	void reportAchievementFinished()
	{
		Debug.Log("reportAchievementFinished " + achievement);
		// Keeps the count from going below zero, e.g. when enabling reset it to 0 while a report
		// was still pending.
		if (0 < countAchievementsInFlight) {
			countAchievementsInFlight--;
		}

		notification.Notify(achievement);
		reportingAchievement = false;
	}


	void reportAchievementFailed(string error)
	{
		Debug.Log("reportAchievementFailed: " + error);
		if (0 < countAchievementsInFlight) {
			countAchievementsInFlight--;
		}
		reportingAchievement = false;
	}


	void ConnectGameCenterEvents()
	{
		// set game center counter and hook into game center events
		countAchievementsInFlight = 0;
		GameCenterManager.reportScoreFailed += reportScoreFailed;
		GameCenterManager.reportScoreFinished += reportScoreFinished;
		GameCenterManager.reportAchievementFailed += reportAchievementFailed;
		GameCenterManager.reportAchievementFinished += reportAchievementFinished;
		GameCenterManager.resetAchievementsFailed += resetAchievementsFailed;
		GameCenterManager.resetAchievementsFinished += resetAchievementsFinished;
	}


	void DisconnectGameCenterEvents()
	{
		countAchievementsInFlight = 0;
		// reset game center counter and unhook from game center events
		GameCenterManager.reportScoreFailed -= reportScoreFailed;
		GameCenterManager.reportScoreFinished -= reportScoreFinished;
		GameCenterManager.reportAchievementFailed -= reportAchievementFailed;
		GameCenterManager.reportAchievementFinished -= reportAchievementFinished;
		GameCenterManager.resetAchievementsFailed -= resetAchievementsFailed;
		GameCenterManager.resetAchievementsFinished -= resetAchievementsFinished;
	}

	// connect to GameCenterManager events
	void OnEnable()
	{
		ConnectGameCenterEvents();

	}

	void OnDisable()
	{
		DisconnectGameCenterEvents();
	}



	public bool hasAchievementsInFlight()
	{
		return countAchievementsInFlight > 0 || isShowingNotification();
	}



	IEnumerator CoAchieve(string s)
	{
		// Counted before waiting, so hasAchievementsInFlight is true from the moment the
		// achievement is queued.
		countAchievementsInFlight++;

		while (isShowingNotification() || (reportingAchievement)) {
			yield return null;
		}
		
		reportingAchievement = true;

		achievement = s;
		GameCenterBinding.reportAchievement(s, 100f);
	}

	public void Achieve(string s)
	{
		// A nonzero stored value means already unlocked on this device, so repeat calls do
		// nothing; the mark is written even when Game Center is unavailable.
		int done = PlayerPrefs.GetInt(s);
		if (done == 0)
		{
			PlayerPrefs.SetInt(s, 1);
			
			if (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())
			{
				StartCoroutine( CoAchieve(s) );
			}
		}
	}


	public bool isShowingNotification()
	{
		return notification.isShowing();
	}

	public void TrackComplete()
	{
		int ti = PlayerPrefs.GetInt("ti", -1);
		if (MainMenuController.GetPlayMode())
		{
			if (ti >= 0 && ti <= 9)
			{
				// Track index 0-9 maps to races 1-10, e.g. ti 3 gives DesertRidgeRace4.
				int achieveNum = ti + 1;
				Achieve("DesertRidgeRace"+achieveNum);
			}
			if (ti == 9) 
			{
				// Counts finishes of track 9; each milestone fires only on its exact count, e.g.
				// the 10th finish.
				int num = PlayerPrefs.GetInt("dr.cc", 0);
				num++;
				PlayerPrefs.SetInt("dr.cc", num);
				if (num == 1) 
				{
					Achieve("DesertRidge1x");
				}
				else if (num == 10)
				{
					Achieve("DesertRidge10x");
				}
				else if (num == 20)
				{
					Achieve("DesertRidge20x");
				}
				else if (num == 40)
				{
					Achieve("DesertRidge40x");
				}
			}
		}
	}
}
