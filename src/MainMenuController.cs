/*
 * Drives a Unity racing game's front-end menu: it shows one menu panel at a time, starts tracks,
 * and reports scores and achievements to Game Center. Menu progress is kept in PlayerPrefs, where
 * each of 20 tracks has a "ValueScore" entry; Start, GetNextEvent, ShowFinalScores and the submit
 * coroutines read those entries to decide which panel to show and what total to report.
 * Parameterless methods such as Play, GetReadyTrack and LoadSelectedEvent end either in SetState
 * or in StartTrack loading a scene. Game Center results arrive as events subscribed in OnEnable,
 * and their callbacks change shared state fields that waiting coroutines poll each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
	/// <summary>
	/// State ids double as indexes into the states array filled in Awake. STATE_NONE has no panel,
	/// and STATE_COUNT sizes the array.
	/// </summary>
	const int STATE_NONE = 0;
	const int STATE_MAIN = 1;
	const int STATE_EVENTSELECTLOC1 = 2;
	const int STATE_OPTIONS = 3;
	const int STATE_HOWTOPLAY = 4;
	const int STATE_HIGHSCORES = 5;
	const int STATE_LOC1SCORES = 6;
	
	const int STATE_LOCATIONSELECT = 7;
	const int STATE_EVENTSELECTLOC2 = 8;
	const int STATE_LOC2SCORES = 9;
	
	const int STATE_LOADING = 10;
	const int STATE_FINALSCORE = 11;
	const int STATE_GETREADY = 12;
	const int STATE_CHOOSETRUCK = 13;
	const int STATE_COUNT = 14;
	
	/// <summary>
	/// The twenty tracks split evenly into two locations, so TRACKCOUNT/2 (10) is both the number
	/// of tracks per location and the first track id of the second location.
	/// </summary>
	const int TRACKCOUNT = 20;
	
	const int PLAYMODE_PRACTICE = 0;
	const int PLAYMODE_PLAY = 1;
	
	static bool qualityLevelSet = false;
	
	/// <summary>
	/// Each entry is both a PlayerPrefs key and the achievement id passed to reportAchievement;
	/// TryToSubmitAll walks this array in order.
	/// </summary>
	static string[] achievementNames = new string[] {
		"Main.ResetSwitchAddict",
		"Main.ResetSwitchManiac",
		"Main.Abysmal",
		"Main.UpsideDownCake",
		"Main.LimpingDogTruck",
		"Main.ZombieTruck",
		"Main.PlowTruck",
		"Main.WheellessWonder",
		"Main.Pause",
		
		"DesertRidgeRace1",
		"DesertRidgeRace2",
		"DesertRidgeRace3",
		"DesertRidgeRace4",
		"DesertRidgeRace5",
		"DesertRidgeRace6",
		"DesertRidgeRace7",
		"DesertRidgeRace8",
		"DesertRidgeRace9",
		"DesertRidgeRace10",
		
		"DesertRidge1x",
		"DesertRidge10x",
		"DesertRidge20x",
		"DesertRidge40x",
		
		"SnowyPeak.DancesWithBears",
		"SnowyPeak.TheBighornWhisperer",
		"SnowyPeak.KlondikeMillionaire"
	};
	
	/// <summary>
	/// Static and shared between staticReportScore and the instance callbacks. reportScoreFinished
	/// and reportScoreFailed both set it back to STATE_READY.
	/// </summary>
	static int submitState = STATE_READY;
	
	public Transform tStateMain;
	public Transform tStateEventSelect;
	public Transform tStateEventSelect2;
	public Transform tStateOptions;
	public Transform tStateHowToPlay;
	public Transform tStateHighScores;
	public Transform tStateLoc1Scores;
	public Transform tStateLoc2Scores;
	public Transform tStateLocSelect;
	
	public Transform tStateLoading;
	public Transform tStateFinalScore;
	public Transform tStateGetReady;
	public TextMesh tmLoadingLocationName;
	public TextMesh tmLoadingRaceName;
	public TextMesh tmGetReadyLocationName;
	public TextMesh tmGetReadyRaceName;
	public TextMesh tmGetReadyLocalBestTime;
	public TextMesh tmGetReadyCurrentScore;
	
	public Transform tStateChooseTruck;

	/// <summary>
	/// Indexed by the STATE_ constants. Slot 0 stays null, and an unassigned inspector field also
	/// leaves a null slot; SetState skips null slots.
	/// </summary>
	Transform[] states;
	int nowState;
	/// <summary>
	/// Set only by ChooseTruck, so that ExitChooseTruck can return to the panel that opened truck
	/// selection.
	/// </summary>
	int stateBeforeChooseTruck;
	
	bool bAuthenticating;
	
	/// <summary>
	/// First track id of the active location: 0 for the first location and 10 for the second,
	/// matching eventLoc 0 or 1.
	/// </summary>
	int eventBase;
	int eventLoc;
	
	public TextMesh tmFinalScoreLocation;
	public TextMesh tmFinalScore;
	public TextMesh[] tmFinalScoreRace;
	
	static string[] locationNames = new string[] { "DESERT RIDGE", "SNOWY PEAK" };
	
	/// <summary>
	/// Indexed by global track id 0 to 19. Both locations reuse the same ten labels, and the
	/// location is shown separately through GetLocationName.
	/// </summary>
	static string[] trackNames = new string[] { 
		"RACE 1", "RACE 2", "RACE 3", "RACE 4", "RACE 5", 
		"RACE 6", "RACE 7", "RACE 8", "RACE 9", "RACE 10",
		"RACE 1", "RACE 2", "RACE 3", "RACE 4", "RACE 5", 
		"RACE 6", "RACE 7", "RACE 8", "RACE 9", "RACE 10"
	};
	
	/// <summary>
	/// Set by GetReadyTrack. LoadSelectedEvent reads it to start the race, and DispatchAfterAuth
	/// reads it to pick the per-track leaderboard.
	/// </summary>
	int selectedTrackId;
	
	void Awake() 
	{
        AudioListener.volume = 1f;

        // Sized to STATE_COUNT (14), so every STATE_ value up to 13 is a valid index.
        states = new Transform[STATE_COUNT];
		states[STATE_MAIN] = tStateMain;
		states[STATE_EVENTSELECTLOC1] = tStateEventSelect;
		states[STATE_EVENTSELECTLOC2] = tStateEventSelect2;
		states[STATE_OPTIONS] = tStateOptions;
		states[STATE_HOWTOPLAY] = tStateHowToPlay;
		states[STATE_HIGHSCORES] = tStateHighScores;
		states[STATE_LOC1SCORES] = tStateLoc1Scores;
		states[STATE_LOC2SCORES] = tStateLoc2Scores;
		
		states[STATE_LOCATIONSELECT] = tStateLocSelect;
		states[STATE_LOADING] = tStateLoading;
		states[STATE_FINALSCORE] = tStateFinalScore;
		states[STATE_GETREADY] = tStateGetReady;
		states[STATE_CHOOSETRUCK] = tStateChooseTruck;
	}

	public static bool GetPlayMode()
	{
		// A missing key means practice, so this returns true only after SetPlayMode(PLAYMODE_PLAY)
		// has stored 1.
		return (PlayerPrefs.GetInt("PlayMode", PLAYMODE_PRACTICE) == PLAYMODE_PLAY);
	}
	
	IEnumerator AuthenticatePlayer()
	{
		// The flag keeps overlapping calls from stacking: a second call made while one is waiting
		// ends at once without authenticating.
		if(!bAuthenticating) {
			bAuthenticating = true;
			
			yield return new WaitForSeconds(0.25f);
			// Sign-in is requested only when Game Center exists and the "online" game option is
			// non-zero. The result arrives later through the playerAuthenticated or
			// playerFailedToAuthenticate events.
			if(GameCenterBinding.isGameCenterAvailable()  &&  GameOptions.GetIntProperty("online") != 0) {
				GameCenterBinding.authenticateLocalPlayer();
			}
			
			bAuthenticating = false;
		}
	}
	
	void HandleOptionChanged(string option)
	{
		if(option == "online") {
			// The PlayerPrefs default of 1 treats a never-set option as on.
			if(PlayerPrefs.GetInt("online", 1) != 0) {
				if(!GameCenterBinding.isPlayerAuthenticated()) {
					StartCoroutine(AuthenticatePlayer());
				}
			}
		}
	}
	
	bool isGainingFocus;
	IEnumerator AppGainingFocus()
	{
		// Uses the same guard as AuthenticatePlayer, so only one focus sequence runs at a time.
		// The flag is cleared before authentication starts, so a new focus gain can begin while
		// that is still running.
		if(!isGainingFocus) {
			isGainingFocus = true;
			
			yield return new WaitForSeconds(1f);
			
			EtceteraBinding.askForReview(10, 0, "Like this App?", string.Empty, "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=399990020");
			Screen.sleepTimeout = 0f;
			
			isGainingFocus = false;
			
			// The authentication wait is chained here, so both the first start and every resume
			// also attempt sign-in.
			yield return StartCoroutine(AuthenticatePlayer());
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// The static flag survives scene reloads within one run, so the quality level is forced
		// only the first time the menu starts.
		if(!qualityLevelSet) {
			qualityLevelSet = true;
			
			QualitySettings.currentLevel = QualityLevel.Simple;
		}
		
		// Only the stored value 1 selects the second location; any other value falls back to the
		// first.
		if(PlayerPrefs.GetInt("EventLoc", 0) == 1) {
			eventLoc = 1;
			eventBase = TRACKCOUNT/2;
		} else {
			eventLoc = 0;
			eventBase = 0;
		}
		
		// Counts stored scores for the active location's ten tracks, where -1 marks a missing
		// score. With EventLoc 1, keys ValueScore10 to ValueScore19 are checked.
		int validScores = 0;
		for(int i = eventBase; i < eventBase + TRACKCOUNT/2;i++) {
			int val = PlayerPrefs.GetInt("ValueScore" + i, -1);
			if(val > -1) {
				validScores++;
			}
		}
		
		bool cont = (PlayerPrefs.GetInt("cont", 0) == 1);
		
		// If all ten tracks are scored, that location's score panel is shown. Otherwise "cont"
		// returns to event selection, and if neither applies, nextStart is reset and the main
		// panel is shown.
		if(validScores == TRACKCOUNT/2) {
			if(eventLoc == 1) {
				SetState(STATE_LOC2SCORES);
			} else {
				SetState(STATE_LOC1SCORES);
			}
		} else if(cont) {
			if(eventLoc == 1) {
				SetState(STATE_EVENTSELECTLOC2);
			} else {
				SetState(STATE_EVENTSELECTLOC1);
			}
		} else {
			PlayerPrefs.SetInt("nextStart", 0);
			SetState(STATE_MAIN);
		}
		
		// Both flags are cleared on every start. As a result, "cont" only affects the start right
		// after it was set, and the reset count begins at zero.
		PlayerPrefs.SetInt("cont", 0);
		PlayerPrefs.SetInt("resets", 0);
		
		StartCoroutine(AppGainingFocus());
	}

	void SetPlayMode(int i)
	{
		PlayerPrefs.SetInt("PlayMode", i);
	}
	
	#region state management
	
	/// <summary>
	/// Each panel is shown or hidden by its x position. The panel whose array index equals the new
	/// state moves to x 0 and receives OnStateSet through BroadcastMessage; every other non-null
	/// panel moves to x 1000. The loop counter reuses the parameter after nowState has saved it.
	/// Only x changes; y and z are kept.
	/// </summary>
	void SetState(int i) 
	{
		nowState = i;
		
		i = 0;
		foreach(Transform t in states) {
			if(t != null) {
				if(nowState == i) {
					Vector3 p = t.position;
					p.x = 0;
					t.position = p;
					t.BroadcastMessage("OnStateSet", SendMessageOptions.DontRequireReceiver);
				} else {
					Vector3 p = t.position;
					p.x = 1000;
					t.position = p;
				}
			}
			i++;
		}
	}
	
	void OnApplicationPause(bool b)
	{
		// Runs on resume, not on pause: the in-game help flag is set again and the focus sequence
		// repeats.
		if(!b) {
			PlayerPrefs.SetInt("showInGameHelp", 1);
			StartCoroutine(AppGainingFocus());
		}
	}
	
	void EventLoc1()
	{
		// Clears the stored next-track index and sets EventLoc to 0, which later code reads to
		// choose score keys and leaderboards.
		PlayerPrefs.SetInt("nti", 0);
		PlayerPrefs.SetInt("EventLoc", 0);
		eventBase = 0;
		SetState(STATE_EVENTSELECTLOC1);
	}
	
	void EventLoc2()
	{
		// Does not change the menu state; it only opens an external store page.
		Application.OpenURL("market://details?id=" + "com.melvino.supertruck");
	}
	
	void HowToPlay()
	{
		SetState(STATE_HOWTOPLAY);
	}
	
	static void Auth()
	{
		// Stores "online" as 1 before asking for sign-in. Nothing happens when the player is
		// already authenticated or when Game Center is absent.
		if(GameCenterBinding.isGameCenterAvailable()) {
			if(!GameCenterBinding.isPlayerAuthenticated()) {
				PlayerPrefs.SetInt("online", 1);
				GameCenterBinding.authenticateLocalPlayer();
			}
		}
	}
	
	/// <summary>
	/// Lets other objects poll whether the SubmitScores coroutine has finished.
	/// </summary>
	public bool GetSubmitIsDone()
	{
		return submitIsDone;
	}
	
	// "desertridge.race1", "snowypeak.race1"
	public static string GetLeaderboardCategoryId(int trackId)
	{
		string ret;
		// Ids below 10 belong to the first location. Second-location ids are shifted back by 10,
		// so id 12 gives "snowypeak.race3".
		if(trackId < TRACKCOUNT/2) {
			ret = "desertridge.race" + (1 + trackId);
		} else {
			ret = "snowypeak.race" + (1 + trackId - TRACKCOUNT/2);
		}
		return ret;
	}
	
	public static string GetLeaderboardForLocation()
	{
		// Any EventLoc above 0 selects the second location's combined board.
		int locId = PlayerPrefs.GetInt("EventLoc", 0);
		if(locId > 0) {
			return "snowypeak.allraces";
		} else {
			return "desertridge.allraces";
		}
	}
	
	public static void staticReportScore(int trackId, int score)
	{
		// Int32.MaxValue is the missing-score value used with PlayerPrefs reads in this class, so
		// it is never reported. submitState is set before reportScore so that reportScoreFinished
		// or reportScoreFailed can clear it.
		if(GameCenterBinding.isGameCenterAvailable() &&  GameCenterBinding.isPlayerAuthenticated() &&  score != Int32.MaxValue) {
			string leaderboardId = GetLeaderboardCategoryId(trackId);
			submitState = STATE_SUBMITTINGSCORE;
			GameCenterBinding.reportScore(score, leaderboardId);
		}
	}
	
	public IEnumerator SubmitHighScoresForLocation(int baseTrackIndex, int countTracks, string baseName)
	{
		int totalScore = 0;
		bool fail = false;

		// Every one of the countTracks scores must exist; a single missing score sets fail and
		// nothing is reported. For base 10 and count 10, ValueScore10 to ValueScore19 are summed
		// and sent to baseName plus ".allraces".
		for(int j = 0; j < countTracks; j++) {
			int i = j + baseTrackIndex;
			
			int val = PlayerPrefs.GetInt("ValueScore" + i, Int32.MaxValue);
				
			if(val != Int32.MaxValue) {
				totalScore += val;
			} else {
				fail = true;
			}
		}

		if(!fail) {
			submitState = STATE_SUBMITTINGSCORE;
			GameCenterBinding.reportScore(totalScore, baseName + ".allraces");
			
			// Polls once per frame until reportScoreFinished or reportScoreFailed, both subscribed
			// in OnEnable, reset submitState to STATE_READY.
			while(submitState == STATE_SUBMITTINGSCORE) {
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// False while SubmitScores runs, and true once it finishes, whatever the outcome.
	/// </summary>
	bool submitIsDone;
	
	#region highscore management
	
	public IEnumerator SubmitScores()
	{
		// Without Game Center, the coroutine skips straight to marking submission done.
		if(GameCenterBinding.isGameCenterAvailable()) {
			submitIsDone = false;
			yield return StartCoroutine(AuthenticatePlayer());
			// Checked right after AuthenticatePlayer's request. If the player is not signed in
			// yet, nothing is submitted on this pass.
			if(GameCenterBinding.isPlayerAuthenticated()) {
				// Clears any pending leaderboard or achievement request before the score upload.
				ResetHighscoreMode();
				
				int loc = PlayerPrefs.GetInt("EventLoc", 0);
				// EventLoc values other than 0 or 1 match no case and submit nothing.
				switch(loc) {
				case 0:
					yield return StartCoroutine(SubmitHighScoresForLocation(0, TRACKCOUNT/2, "desertridge"));
					break;
				case 1:
					yield return StartCoroutine(SubmitHighScoresForLocation(TRACKCOUNT/2, TRACKCOUNT/2, "snowypeak"));
					break;
				}
			}
		}
		submitIsDone = true;
	}
	
	#endregion			
	void Options() 
	{
		SetState(STATE_OPTIONS);
	}
	
	/// <summary>
	/// Location ids other than 0 or 1 leave the current panel unchanged.
	/// </summary>
	void LocationComplete(int location)
	{
		if(location == 0) {
			SetState(STATE_LOC1SCORES);
		} else if(location == 1) {
			SetState(STATE_LOC2SCORES);
		}
	}
	
	void ClearTrackScores()
	{
		// Removes only the active location's ten score keys, together with the CongratsShown flag;
		// the other location's scores stay.
		int start = 0;
		if(PlayerPrefs.GetInt("EventLoc", 0) == 1) {
			start = TRACKCOUNT/2;
		}
		
		for(int i = start; i < start + TRACKCOUNT/2; i++) {
			if(PlayerPrefs.HasKey("ValueScore" + i)) {
				PlayerPrefs.DeleteKey("ValueScore" + i);
			}
		}
		
		if(PlayerPrefs.HasKey("CongratsShown")) {
			PlayerPrefs.DeleteKey("CongratsShown");
		}
	}
	
	void Play() 
	{
		// HideSubmit is broadcast to the first event-select panel only.
		tStateEventSelect.BroadcastMessage("HideSubmit", SendMessageOptions.DontRequireReceiver);
		PlayerPrefs.SetInt("showInGameHelp", 1);
		PlayerPrefs.SetInt("nti", 0);
		
		// Play mode is stored before leaving, so UnlockNextTrack will unlock tracks during the
		// races that follow.
		SetPlayMode(PLAYMODE_PLAY);
		SetState(STATE_LOCATIONSELECT);
	}
	
	public static string GetLocationName(int trackId)
	{
		// Uses the literal 9 as the last first-location id, so any id from 10 upward, even beyond
		// 19, reports the second location.
		if(trackId > 9) {
			return locationNames[1];
		}
		return locationNames[0];
	}
	
	public static string GetTrackName(int trackId)
	{
		// Out-of-range ids return an empty string instead of throwing. This covers GetNextEvent
		// returning 10 or 20 when every track is scored.
		if(trackId < 0  ||  trackId >= TRACKCOUNT) {
			return string.Empty;
		}
		return trackNames[trackId];
	}
	
	IEnumerator StartTrackCoroutine(int trackId)
	{
        // wait a little before loading, except on the oldest devices
		if( iPhoneSettings.generation != iPhoneGeneration.iPhone &&  
		   iPhoneSettings.generation != iPhoneGeneration.iPhone3G &&  
			iPhoneSettings.generation != iPhoneGeneration.iPodTouch1Gen && 
		   iPhoneSettings.generation != iPhoneGeneration.iPodTouch2Gen )
		{
			yield return new WaitForSeconds(1.5f);
		}
		
		// On the oldest listed devices there is no wait, so StartTrack runs within the first
		// StartCoroutine step.
		StartTrack(trackId);
	}
	
	void StartTrackWithLoadingScreen(int trackId)
	{
		// The loading panel's texts are filled and the panel is shown before the coroutine starts,
		// so it is visible while the level loads.
		tmLoadingLocationName.text = GetLocationName(trackId);
		tmLoadingRaceName.text = GetTrackName(trackId);
		SetState(STATE_LOADING);
		StartCoroutine(StartTrackCoroutine(trackId));
	}
	
	void ShowFinalScores()
	{
		// The default branch makes any EventLoc other than 1 the first location.
		int loc = PlayerPrefs.GetInt("EventLoc", 0);
		
		int baseTrackId = 0;
		
		switch(loc) {
		default:
			tmFinalScoreLocation.text = locationNames[0];
			break;
		case 1:
			tmFinalScoreLocation.text = locationNames[1];
			baseTrackId = TRACKCOUNT/2;
			break;
		}

		int total = 0;
		bool fail = false;
		
		// tmFinalScoreRace needs at least ten entries, one per track. Row j shows track j+1 with
		// its stored "DispScore" text, or "?" when that key is absent. Rows for missing scores
		// keep their previous text.
		for(int j = 0; j < TRACKCOUNT/2; j++) {
			int i = j + baseTrackId;
			
			int val = PlayerPrefs.GetInt("ValueScore" + i, Int32.MaxValue);
			string disp = PlayerPrefs.GetString("DispScore" + i, "?");
			
			if(val != Int32.MaxValue) {
				total += val;
				tmFinalScoreRace[j].text = string.Empty + (j+1) + " - " + disp;
			} else {
				fail = true;
			}
		}
		
		// Only a full set of ten scores shows the final panel and starts SubmitScores; the total
		// is formatted by GameClock.GetDisplayForTime.
		if(!fail) {
			tmFinalScore.text = "FINAL SCORE - " + GameClock.GetDisplayForTime(total);
			StartCoroutine(SubmitScores());
			SetState(STATE_FINALSCORE);
		} else {
			// bypass
			ExitGame();
		}
	}
	
	/// <summary>
	/// Writes the launched id as "ti" and the following id as "nti", then loads the scene;
	/// UnlockNextTrack and RestartTrack read these after the race. Second-location ids map to
	/// scenes out of numeric order; for example, id 12 loads SnowyPeak3. The last track of each
	/// location stores -10 as its next index, which UnlockNextTrack's nti &gt; -1 check ignores.
	/// Ids outside 0 to 19 only write nextStart.
	/// </summary>
	static void StartTrack(int trackId)
	{
		PlayerPrefs.SetInt("nextStart", trackId);
		switch(trackId) {
		case 0:
			SetTrackIndex(0);
			SetNextTrackIndex(1);
			Application.LoadLevel("DesertRidge1");
			break;
		case 1:
			SetTrackIndex(1);
			SetNextTrackIndex(2);
			Application.LoadLevel("DesertRidge2");
			break;
		case 2:
			SetTrackIndex(2);
			SetNextTrackIndex(3);
			Application.LoadLevel("DesertRidge3");
			break;
		case 3:
			SetTrackIndex(3);
			SetNextTrackIndex(4);
			Application.LoadLevel("DesertRidge4");
			break;
		case 4:
			SetTrackIndex(4);
			SetNextTrackIndex(5);
			Application.LoadLevel("DesertRidge5");
			break;
		case 5:
			SetTrackIndex(5);
			SetNextTrackIndex(6);
			Application.LoadLevel("DesertRidge6");
			break;
		case 6:
			SetTrackIndex(6);
			SetNextTrackIndex(7);
			Application.LoadLevel("DesertRidge7");
			break;
		case 7:
			SetTrackIndex(7);
			SetNextTrackIndex(8);
			Application.LoadLevel("DesertRidge8");
			break;
		case 8:
			SetTrackIndex(8);
			SetNextTrackIndex(9);
			Application.LoadLevel("DesertRidge9");
			break;
		case 9:
			SetTrackIndex(9);
			SetNextTrackIndex(-10);
			Application.LoadLevel("DesertRidge10");
			break;
			
		case 10:
			SetTrackIndex(10);
			SetNextTrackIndex(11);
			Application.LoadLevel("SnowyPeak10");
			break;
		case 11:
			SetTrackIndex(11);
			SetNextTrackIndex(12);
			Application.LoadLevel("SnowyPeak9");
			break;
		case 12:
			SetTrackIndex(12);
			SetNextTrackIndex(13);
			Application.LoadLevel("SnowyPeak3");
			break;
		case 13:
			SetTrackIndex(13);
			SetNextTrackIndex(14);
			Application.LoadLevel("SnowyPeak8");
			break;
		case 14:
			SetTrackIndex(14);
			SetNextTrackIndex(15);
			Application.LoadLevel("SnowyPeak6");
			break;
		case 15:
			SetTrackIndex(15);
			SetNextTrackIndex(16);
			Application.LoadLevel("SnowyPeak4");
			break;
		case 16:
			SetTrackIndex(16);
			SetNextTrackIndex(17);
			Application.LoadLevel("SnowyPeak7");
			break;
		case 17:
			SetTrackIndex(17);
			SetNextTrackIndex(18);
			Application.LoadLevel("SnowyPeak5");
			break;
		case 18:
			SetTrackIndex(18);
			SetNextTrackIndex(19);
			Application.LoadLevel("SnowyPeak1");
			break;
		case 19:
			SetTrackIndex(19);
			SetNextTrackIndex(-10);
			Application.LoadLevel("SnowyPeak2");
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// These ten handlers map first-location race buttons to global ids 0 to 9.
	/// </summary>
	void LoadLoc1Race1()
	{
		GetReadyTrack(0);
	}
	
	void LoadLoc1Race2()
	{
		GetReadyTrack(1);
	}
	
	void LoadLoc1Race3()
	{
		GetReadyTrack(2);
	}
	
	void LoadLoc1Race4()
	{
		GetReadyTrack(3);
	}
	
	void LoadLoc1Race5()
	{
		GetReadyTrack(4);
	}
	
	void LoadLoc1Race6()
	{
		GetReadyTrack(5);
	}
	
	void LoadLoc1Race7()
	{
		GetReadyTrack(6);
	}
	
	void LoadLoc1Race8()
	{
		GetReadyTrack(7);
	}
	
	void LoadLoc1Race9()
	{
		GetReadyTrack(8);
	}
	
	void LoadLoc1Race10()
	{
		GetReadyTrack(9);
	}
	
	/// <summary>
	/// Second-location races add TRACKCOUNT/2, so race 1 is id 10 and race 10 is id 19.
	/// </summary>
	void LoadLoc2Race1()
	{
		GetReadyTrack(0 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race2()
	{
		GetReadyTrack(1 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race3()
	{
		GetReadyTrack(2 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race4()
	{
		GetReadyTrack(3 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race5()
	{
		GetReadyTrack(4 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race6()
	{
		GetReadyTrack(5 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race7()
	{
		GetReadyTrack(6 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race8()
	{
		GetReadyTrack(7 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race9()
	{
		GetReadyTrack(8 + TRACKCOUNT/2);
	}
	
	void LoadLoc2Race10()
	{
		GetReadyTrack(9 + TRACKCOUNT/2);
	}
	
	static void SetTrackIndex(int i)
	{
		PlayerPrefs.SetInt("ti", i);
	}
	
	static void SetNextTrackIndex(int i)
	{
		PlayerPrefs.SetInt("nti", i);
	}
	
	/// <summary>
	/// Returns the first track of the active location that has no stored score. For example, with
	/// EventLoc 1, ValueScore10 and ValueScore11 set and ValueScore12 missing, it returns 12. When
	/// all ten are scored, the loop runs out and the result is the base plus 10 (10 or 20).
	/// </summary>
	public static int GetNextEvent()
	{
		int baseTrackIndex;
		int eventLoc = PlayerPrefs.GetInt("EventLoc", 0);
		if(eventLoc == 1) {
			baseTrackIndex = TRACKCOUNT/2;
		} else {
			baseTrackIndex = 0;
		}

		int i = 0;
		for(i = baseTrackIndex; i < baseTrackIndex + TRACKCOUNT/2; i++) {
			int val = PlayerPrefs.GetInt("ValueScore" + i, -1);
			
			if(val == -1) {
				break;
			}
		}
		
		return i;
	}
	
	void BackToEventSelect()
	{
		int eventLoc = PlayerPrefs.GetInt("EventLoc", 0);
		
		if(eventLoc == 1) {
			SetState(STATE_EVENTSELECTLOC2);
		} else {
			SetState(STATE_EVENTSELECTLOC1);
		}
	}
	
	void GetReadyTrack(int id)
	{
		selectedTrackId = id;
		// Int32.MaxValue stands for "no stored time", both for the local best and for the current
		// event score.
		int localBest = PlayerPrefs.GetInt("LocalBest" + id, Int32.MaxValue);
		
		if(localBest < Int32.MaxValue) {
			tmGetReadyLocalBestTime.text = GameClock.GetDisplayForTime(localBest);
		} else {
			tmGetReadyLocalBestTime.text = "NO SCORE YET!";
		}
		
		tmGetReadyRaceName.text = GetTrackName(id);
		tmGetReadyLocationName.text = GetLocationName(id);
		
		int currentScore = PlayerPrefs.GetInt("ValueScore" + id, Int32.MaxValue);
		if(currentScore < Int32.MaxValue) {
			tmGetReadyCurrentScore.text = "SCORE  " + GameClock.GetDisplayForTime(currentScore);
		} else {
			tmGetReadyCurrentScore.text = "PRESS START!";
		}
		
		// The GetReady panel is shown only after every text is filled, so OnStateSet receivers see
		// the new values.
		SetState(STATE_GETREADY);
	}
	
	void StartNextEvent()
	{
		// Picks the first unscored track of the active location; see GetNextEvent for the value
		// returned when none is left.
		int i = GetNextEvent();
		GetReadyTrack(i);
	}
	
	void LoadSelectedEvent()
	{
		StartTrackWithLoadingScreen(selectedTrackId);
	}
	
	void MainFromOptions() 
	{
		SetState(STATE_MAIN);
	}

	void SelectNextTruck()
	{
		TruckPaintSelector.Next();
	}

	/// <summary>
	/// Unlike ChooseTruck, this does not record the current state, so ExitChooseTruck returns to
	/// whatever state ChooseTruck last saved.
	/// </summary>
	void TruckPackPurchased()
	{
		SetState(STATE_CHOOSETRUCK);
	}
	
	void SelectPrevTruck()
	{
		TruckPaintSelector.Prev();
	}
	
	void ChooseTruck()
	{
		stateBeforeChooseTruck = nowState;
		SetState(STATE_CHOOSETRUCK);
	}
	
	void ExitChooseTruck()
	{
		SetState(stateBeforeChooseTruck);
	}
	
	void ClearScoresExitGame()
	{
		// Scores are cleared before nextStart is reset and the main panel is shown.
		ClearTrackScores();
		PlayerPrefs.SetInt("nextStart", 0);
		SetState(STATE_MAIN);
	}
	
	void ExitGame()
	{
		PlayerPrefs.SetInt("nextStart", 0);
		SetState(STATE_MAIN);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Escape quits the application only from the main panel; other panels ignore it here.
		switch(nowState) {
		case STATE_MAIN:
			if(Input.GetKey(KeyCode.Escape)) {
                Application.Quit();
            }
			break;
		default:
			break;
		}
	}
	
	#endregion
	
	#region track management
	
	/// <summary>
	/// Acts only in play mode. It marks the next track by writing 0 to "tl" plus its id and makes
	/// it the next start. For example, after track 3, nti is 4, so "tl4" becomes 0.
	/// </summary>
	public static void UnlockNextTrack()
	{
		if(PlayerPrefs.GetInt("PlayMode", PLAYMODE_PRACTICE) == PLAYMODE_PLAY) {
			int nti = PlayerPrefs.GetInt("nti", -1);
			if(nti > -1) {
				PlayerPrefs.SetInt("tl" + nti, 0);
				PlayerPrefs.SetInt("nextStart", nti);
			}
		}
	}
	
	public static void RestartTrack()
	{
		// Counts restarts in "resets", which Start clears to 0 when the menu loads again.
		int resets = PlayerPrefs.GetInt("resets", 0);
		resets++;
		PlayerPrefs.SetInt("resets", resets);
		
		int currentTrack = PlayerPrefs.GetInt("ti", -1);
		// When no track index is stored, level 0 is requested. StartTrack is then called with -1,
		// which matches no case, so it only writes nextStart.
		if(currentTrack == -1) {
			Application.LoadLevel(0);
		}
		StartTrack(currentTrack);
	}
	
	#endregion

	#region achievements

	/// <summary>
	/// Subscribed in OnEnable and removed in OnDisable using the same handler list, so a disabled
	/// controller stops receiving the static Game Center events. Only the authentication, score and
	/// achievement-report handlers act; the others are empty.
	/// </summary>
	void ConnectGameCenterEvents()
	{
		GameCenterManager.loadPlayerDataFailed += loadPlayerDataFailed;
		GameCenterManager.playerDataLoaded += playerDataLoaded;
		GameCenterManager.playerAuthenticated += playerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate += playerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut += playerLoggedOut;
		GameCenterManager.loadCategoryTitlesFailed += loadCategoryTitlesFailed;
		GameCenterManager.categoriesLoaded += categoriesLoaded;
		GameCenterManager.reportScoreFailed += reportScoreFailed;
		GameCenterManager.reportScoreFinished += reportScoreFinished;
		GameCenterManager.retrieveScoresFailed += retrieveScoresFailed;
		GameCenterManager.scoresLoaded += scoresLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed += retrieveScoresForPlayerIdFailed;
		GameCenterManager.scoresForPlayerIdLoaded += scoresForPlayerIdLoaded;
		GameCenterManager.reportAchievementFailed += reportAchievementFailed;
		GameCenterManager.reportAchievementFinished += reportAchievementFinished;
		GameCenterManager.loadAchievementsFailed += loadAchievementsFailed;
		GameCenterManager.achievementsLoaded += achievementsLoaded;
		GameCenterManager.resetAchievementsFailed += resetAchievementsFailed;
		GameCenterManager.resetAchievementsFinished += resetAchievementsFinished;
		GameCenterManager.retrieveAchievementMetadataFailed += retrieveAchievementMetadataFailed;
		GameCenterManager.achievementMetadataLoaded += achievementMetadataLoaded;
	}
	
	void DisconnectGameCenterEvents()
	{
		GameCenterManager.loadPlayerDataFailed -= loadPlayerDataFailed;
		GameCenterManager.playerDataLoaded -= playerDataLoaded;
		GameCenterManager.playerAuthenticated -= playerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate -= playerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut -= playerLoggedOut;
		GameCenterManager.loadCategoryTitlesFailed -= loadCategoryTitlesFailed;
		GameCenterManager.categoriesLoaded -= categoriesLoaded;
		GameCenterManager.reportScoreFailed -= reportScoreFailed;
		GameCenterManager.reportScoreFinished -= reportScoreFinished;
		GameCenterManager.retrieveScoresFailed -= retrieveScoresFailed;
		GameCenterManager.scoresLoaded -= scoresLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed -= retrieveScoresForPlayerIdFailed;
		GameCenterManager.scoresForPlayerIdLoaded -= scoresForPlayerIdLoaded;
		GameCenterManager.reportAchievementFailed -= reportAchievementFailed;
		GameCenterManager.reportAchievementFinished -= reportAchievementFinished;
		GameCenterManager.loadAchievementsFailed -= loadAchievementsFailed;
		GameCenterManager.achievementsLoaded -= achievementsLoaded;
		GameCenterManager.resetAchievementsFailed -= resetAchievementsFailed;
		GameCenterManager.resetAchievementsFinished -= resetAchievementsFinished;
		GameCenterManager.retrieveAchievementMetadataFailed -= retrieveAchievementMetadataFailed;
		GameCenterManager.achievementMetadataLoaded -= achievementMetadataLoaded;
	}
	
	void OnEnable()
	{
		ConnectGameCenterEvents();
	}
	
	void OnDisable()
	{
		DisconnectGameCenterEvents();
	}
	
	/// <summary>
	/// Completes whatever request was pending when sign-in started, through DispatchAfterAuth.
	/// </summary>
	void playerAuthenticated()
	{
		Debug.Log("playerAuthenticated");
		DispatchAfterAuth();
	}
	
	void playerFailedToAuthenticate( string error )
	{
		// A failed sign-in drops the pending request, so the next HighScores or ShowAchievements
		// call can start a new one.
		ResetHighscoreMode();
	}
	
	void playerLoggedOut()
	{}
	
	void playerDataLoaded( List<GameCenterPlayer> players )
	{}
	
	void loadPlayerDataFailed( string error )
	{}
	
	void categoriesLoaded( List<GameCenterLeaderboard> leaderboards )
	{}
	
	void loadCategoryTitlesFailed( string error )
	{}
	
	void scoresLoaded( List<GameCenterScore> scores )
	{}
	
	void retrieveScoresFailed( string error )
	{}
	
	void retrieveScoresForPlayerIdFailed( string error )
	{}
	
	void scoresForPlayerIdLoaded( List<GameCenterScore> scores )
	{}
	
	void reportScoreFinished()
	{
		// Ends the wait loop in SubmitHighScoresForLocation. reportScoreFailed ends it the same
		// way, so a failed upload is not retried here.
		submitState = STATE_READY;
	}
	
	void reportScoreFailed( string error )
	{
		submitState = STATE_READY;
	}
	
	void achievementMetadataLoaded( List<GameCenterAchievementMetadata> achievementMetadata )
	{}
	
	void retrieveAchievementMetadataFailed( string error )
	{}
	
	void resetAchievementsFinished()
	{}
	
	void resetAchievementsFailed( string error )
	{}
	
	void achievementsLoaded( List<GameCenterAchievement> achievements )
	{}
	
	void loadAchievementsFailed( string error )
	{}
	
	#region state 

	/// <summary>
	/// Records which Game Center view, if any, is waiting for sign-in to complete;
	/// HIGHSCOREMODE_READY means none.
	/// </summary>
	const int HIGHSCOREMODE_READY = 0;
	const int HIGHSCOREMODE_TRYINGACHIEVEMENTS = 1;
	const int HIGHSCOREMODE_TRYINGHIGHSCORES = 2;
	const int HIGHSCOREMODE_RESETTING = 3;
	const int HIGHSCOREMODE_READYTOSUBMIT = 4;
	const int HIGHSCOREMODE_SUBMITTING = 5;
	const int HIGHSCOREMODE_TRYINGHIGHSCORESFORSELECTED = 6;
	const int HIGHSCOREMODE_TRYINGHIGHSCORESFORLOCATION = 7;

	const int STATE_READY = 0;
	const int STATE_SUBMITTINGSCORE = 1;
	
	/// <summary>
	/// Tracks the progress of the single achievement report in flight; TryToSubmitOne waits while
	/// it is INPROGRESS.
	/// </summary>
	const int REPORTINGACHIEVEMENT_NONE = 0;
	const int REPORTINGACHIEVEMENT_INPROGRESS = 1;
	const int REPORTINGACHIEVEMENT_DONE = 2;
	const int REPORTINGACHIEVEMENT_FAIL = 3;
	
	int reportAchievementState = REPORTINGACHIEVEMENT_NONE;
	int highscoreMode = HIGHSCOREMODE_READY;
	string lastSubmittedAchievement = string.Empty;
	
	#endregion
	
	/// <summary>
	/// Result callback for reportAchievement; CleanupSubmit acts only on DONE.
	/// </summary>
	void reportAchievementFinished()
	{
		reportAchievementState = REPORTINGACHIEVEMENT_DONE;
	}

	void reportAchievementFailed(string error)
	{
		reportAchievementState = REPORTINGACHIEVEMENT_FAIL;
	}

	#endregion
	
	void ResetHighscoreMode()
	{
		highscoreMode = HIGHSCOREMODE_READY;
	}
	
	/// <summary>
	/// A stored value of 1 marks an earned achievement waiting to be reported, which is sent at 100
	/// percent. Any other value sets NONE, so TryToSubmitOne does not wait.
	/// </summary>
	void TryToSubmit(string s)
	{
		lastSubmittedAchievement = s;
		int val = PlayerPrefs.GetInt(s, 0);
		if(val == 1) {
			reportAchievementState = REPORTINGACHIEVEMENT_INPROGRESS;
			GameCenterBinding.reportAchievement(s, 100.0f);
		} else {
			reportAchievementState = REPORTINGACHIEVEMENT_NONE;
		}
	}

	void CleanupSubmit()
	{
		// The key is removed only after a confirmed report, so a failed one stays stored and is
		// tried again on the next pass.
		if(reportAchievementState == REPORTINGACHIEVEMENT_DONE) {
			PlayerPrefs.DeleteKey(lastSubmittedAchievement);
		}
	}
	
	IEnumerator TryToSubmitOne(string s)
	{
		TryToSubmit(s);
		while(reportAchievementState == REPORTINGACHIEVEMENT_INPROGRESS) {
			yield return null;
		}
		CleanupSubmit();
	}
	
	/// <summary>
	/// Waits one frame, then reports achievements strictly one after another, because
	/// reportAchievementState and lastSubmittedAchievement track only one report at a time.
	/// </summary>
	IEnumerator TryToSubmitAll()
	{
		yield return null;
		
		for(int i = 0; i < achievementNames.Length; i++) {
			yield return StartCoroutine(TryToSubmitOne(achievementNames[i]));
		}
	}

	/// <summary>
	/// Reached from playerAuthenticated, or directly when the player is already signed in. Each
	/// view request resets the mode before opening its view. READY means nothing is pending, so the
	/// stored achievements are sent instead. HIGHSCOREMODE_SUBMITTING only advances to
	/// READYTOSUBMIT.
	/// </summary>
	void DispatchAfterAuth()
	{
		switch(highscoreMode) {
		case HIGHSCOREMODE_TRYINGACHIEVEMENTS:
			ResetHighscoreMode();
			GameCenterBinding.showAchievements();
			break;
		case HIGHSCOREMODE_TRYINGHIGHSCORES:
			ResetHighscoreMode();
			GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
			break;
		case HIGHSCOREMODE_TRYINGHIGHSCORESFORSELECTED:
			ResetHighscoreMode();
			// pass in category id - will use showLeaderboardWithTimeScopeAndCategory
			GameCenterBinding.showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime, GetLeaderboardCategoryId(selectedTrackId));
			break;
		case HIGHSCOREMODE_TRYINGHIGHSCORESFORLOCATION:
			ResetHighscoreMode();
			// pass in category id - will use showLeaderboardWithTimeScopeAndCategory
			GameCenterBinding.showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime, GetLeaderboardForLocation());
			break;
		case HIGHSCOREMODE_SUBMITTING:
			highscoreMode = HIGHSCOREMODE_READYTOSUBMIT;
			break;
		case HIGHSCOREMODE_READY:
			StartCoroutine(TryToSubmitAll());
			break;
		}
	}
	
	#region highscores
	
	/// <summary>
	/// Auth may start sign-in. The request is recorded in highscoreMode and completed by
	/// playerAuthenticated, or at once when the player is already signed in. While another request
	/// is pending, this call does nothing. The three methods below follow the same pattern.
	/// </summary>
	void HighScores()
	{
		Auth();
		
		if(highscoreMode == HIGHSCOREMODE_READY) {
			highscoreMode = HIGHSCOREMODE_TRYINGHIGHSCORES;
			
			if(GameCenterBinding.isPlayerAuthenticated()) {
				DispatchAfterAuth();
			}
		}
	}
	
	void HighScoresForSelected()
	{
		Auth();
		
		if(highscoreMode == HIGHSCOREMODE_READY) {
			highscoreMode = HIGHSCOREMODE_TRYINGHIGHSCORESFORSELECTED;
			
			if(GameCenterBinding.isPlayerAuthenticated()) {
				DispatchAfterAuth();
			}
		}
	}
	
	void HighScoresForLocation()
	{
		Auth();
		
		if(highscoreMode == HIGHSCOREMODE_READY) {
			highscoreMode = HIGHSCOREMODE_TRYINGHIGHSCORESFORLOCATION;
			
			if(GameCenterBinding.isPlayerAuthenticated()) {
				DispatchAfterAuth();
			}
		}
	}
	
	void ShowAchievements()
	{
		Auth();
		
		if(highscoreMode == HIGHSCOREMODE_READY) {
			highscoreMode = HIGHSCOREMODE_TRYINGACHIEVEMENTS;
			
			if(GameCenterBinding.isPlayerAuthenticated()) {
				DispatchAfterAuth();
			}
		}
	}
	
	#endregion
}
