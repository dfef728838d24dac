/*
 * Wraps PlayGameServices sign-in, score submission and leaderboard loading in coroutines that spin
 * until GPGManager event callbacks set completion flags. sendPoints and refreshLeaderboard wait
 * for operation to clear before setting it, and connect holds it while authenticating.
 * changingState counts connects and disconnects in progress so that other coroutines can wait for
 * them. A failed submission is retried by pendingScoreCoroutine, and sendTimedPoints limits
 * submissions to one per updateTime seconds.
 */
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;

public class PlayGames : MonoBehaviour
{
	public string clientId;
	public int leaderboardSize = 10;
	public string parentPointsLeaderboard = "parent points";
	public string happinessPointsLeaderboard = "happiness points";
	public string generalLeaderboard = "general";
	/// <summary>
	/// Rank of the signed-in player found in the last load, or -1; it is reset at the start of each
	/// refresh.
	/// </summary>
	public long playerPosition = -1;
	public string parentPointsGameCenterLeaderboard = "parent_points";
	public string happinessPointsGameCenterLeaderboard = "happiness_points";
	public string generalGameCenterLeaderboard = "general";
	public float pendingScoreTime = 30f; //So it doesn't spam the server all the time
	public float updateTime = 30f;
	public string playGamesDataString = "playGames";
	public string babyStatusDataString = "babyStatus";
	
	protected PlayGamesData playGamesData;
	protected LeaderboardEntry[] currentLeaderboard;
	
	/// <summary>
	/// Number of connect and disconnect coroutines in progress; isChangingState is true while it is
	/// nonzero.
	/// </summary>
	protected int changingState;
	protected bool operation, initialized;
	protected string userId;
	protected string error;
	protected bool completed;
	protected bool completedHappiness, completedParent;
	protected int numericCompleted;
	protected bool pendingScore, setupPendingScore;
	protected long parentScore, happinessScore;
	protected static bool iosAuthenticated, iosAuthenticating;
	protected bool started;

	static protected string iosAuthenticatedError = string.Empty;
	
	public LeaderboardEntry[] leaderboard
	{
		get;
		private set;
	}
	
	protected void Awake()
	{
		// Awake is also called from connect, disconnect, sendPoints and refreshLeaderboard, and
		// initialized keeps the event handlers from being added twice.
		if (initialized)
			return;
		
		GPGManager.authenticationSucceededEvent += authenticationCallback;
		GPGManager.authenticationFailedEvent += failedCallback;
		GPGManager.submitScoreSucceededEvent += submitScoreCallback;
		GPGManager.submitScoreFailedEvent += submitScoreFailedCallback;
		GPGManager.loadScoresSucceededEvent += loadScoresCallback;
		GPGManager.loadScoresFailedEvent += loadScoresFailedCallback;
		
		leaderboard = null;
		initialized = true;
	}
	
	protected IEnumerator Start()
	{
		SwapScene scene = MySceneManager.getCurrent();
		playGamesData = (PlayGamesData)scene.data[playGamesDataString].data;
		// A new install, with no save yet, connects by default; a saved choice is kept.
		if (scene.data.isEmpty)
			playGamesData.connected = true;
		playGamesData.change();
		if (clientId != string.Empty && playGamesData.connected)
		{
			BabyStatusData babyStatusData = (BabyStatusData)scene.data[babyStatusDataString].data;
			yield return StartCoroutine(connect((err) => { }, true));
			// started must be set before sendPoints, which fails at once with an empty error while
			// started is false.
			started = true;
			sendPoints(babyStatusData.parentPoints, babyStatusData.happyPoints);
		}
		started = true;
		playGamesData.change();
		
		yield break;
	}
	
	public static bool firstSetupDone;
	public static void firstSetup(string cid)
	{
		// Static, so the initialisation runs once for all PlayGames instances.
		if (firstSetupDone)
			return;
		
		PlayGameServices.enableDebugLog(true);
		PlayGameServices.init(cid, true, true, true);

		firstSetupDone = true;
	}
	
	public IEnumerator connect(System.Action<string> err, bool force = false)
	{
		Awake();
		firstSetup(clientId);
		
		// Waits while another state change holds an operation or an iOS authentication is running.
		while (isChangingState() && operation || iosAuthenticating)
			yield return null;
		
		changingState++;
		operation = true;
		completed = false;

		PlayGameServices.attemptSilentAuthentication();
		
		// authenticationCallback or failedCallback sets completed, and until then the coroutine
		// yields every frame.
		while (!completed)
			yield return null;

		// With force, a failed silent attempt is followed by the interactive authenticate call,
		// with another wait for a callback.
		if (force)
		{
			if (error != null || !isConnected())
			{
				completed = false;
				PlayGameServices.authenticate();
				while (!completed)
					yield return null;
			}
		}
		
		// operation is cleared first so that the refresh started below does not wait on it.
		operation = false;
		
		if (error != null || !isConnected())
		{
			// A failure passes error, or an empty string when none was set, so the callback gets a
			// non-null value on failure; on success the leaderboard refresh reports through the
			// same callback.
			err(error == null ? string.Empty : error);
		}
		else
		{
			SendMessageUpwards("startDataSync", false, SendMessageOptions.DontRequireReceiver);
			yield return StartCoroutine("refreshLeaderboard", err);
		}
		changingState--;
	}
	
	public IEnumerator disconnect()
	{
		Awake();
		changingState++;
		
		// changingState already counts this call, so the wait ends when no other state change,
		// operation or iOS authentication remains.
		while (changingState > 1 || operation || iosAuthenticating)
			yield return null;
		
		PlayGameServices.signOut();
		changingState--;
	}
	
	protected bool inSendTimedPoints;
	protected bool pendingTimedPoints;
	protected long pendingTimedParentPoints;
	protected long pendingTimedHappyPoints;
	/// <summary>
	/// Only the latest points are kept, and a running sender coroutine picks them up after its
	/// current wait.
	/// </summary>
	public void sendTimedPoints(long parentPoints, long happyPoints)
	{
		pendingTimedPoints = true;
		pendingTimedParentPoints = parentPoints;
		pendingTimedHappyPoints = happyPoints;
		if (!inSendTimedPoints)
		{
			inSendTimedPoints = true;
			StartCoroutine(sendTimedPointsCoroutine());
		}
	}
	
	protected IEnumerator sendTimedPointsCoroutine()
	{
		// Sends at once, then sends again after each updateTime wait only if newer points arrived
		// meanwhile. Example: three calls within 30 s, with the default updateTime, give one send
		// now and one send of the last values 30 s later.
		while (pendingTimedPoints)
		{
			pendingTimedPoints = false;
			sendPoints(pendingTimedParentPoints, pendingTimedHappyPoints);
			yield return new WaitForSeconds(updateTime);
		}
		
		inSendTimedPoints = false;
	}
	
	public bool isConnected()
	{
		return PlayGameServices.isSignedIn();
	}
	
	public bool isChangingState()
	{
		return changingState != 0;
	}
	
	public void sendPoints(long parentPoints, long happinessPoints)
	{
		StartCoroutine(sendPoints(parentPoints, happinessPoints, (err) => {}));
	}
	
	public IEnumerator sendPoints(long parentPoints, long happinessPoints, System.Action<string> err)
	{
		if (!started)
		{
			err(string.Empty);
			yield break;
		}
		Awake();
		
		while (operation)
			yield return null;
		
		if (!isConnected())
		{
			err(string.Empty);
			yield break;
		}
		
		operation = true;
		error = null;
		// The three submissions run in order, each waiting for its flag: terminateScore sets
		// completedParent or completedHappiness by leaderboard id, and sets completed for any
		// other id.
		completed = completedHappiness = completedParent = false;
		
		PlayGameServices.submitScore(parentPointsLeaderboard, parentPoints, string.Empty);
		while (!completedParent)
			yield return null;
		
		PlayGameServices.submitScore(happinessPointsLeaderboard, happinessPoints, string.Empty);
		while (!completedHappiness)
			yield return null;
		
		// Example: 120 parent points and 30 happiness points submit 150 to the general
		// leaderboard.
		PlayGameServices.submitScore(generalLeaderboard, parentPoints+happinessPoints, string.Empty);
		while (!completed)
			yield return null;
		
		// error holds the first failure of the three, because submitScoreFailedCallback overwrites
		// only a null error.
		if (error != null)
		{
			parentScore = parentPoints;
			happinessScore = happinessPoints;
			// After an error, the last scores are resent periodically by pendingScoreCoroutine; a
			// success stops that.
			if (!pendingScore && pendingScoreTime >= 0f)
			{
				pendingScore = true;
				StartCoroutine("pendingScoreCoroutine");
			}
		}
		else
		{
			StopCoroutine("pendingScoreCoroutine");
			pendingScore = false;
		}
		
		setupPendingScore = false;
		operation = false;
		err(error);
	}
	
	protected void normalizeLeaderboard()
	{
		if (currentLeaderboard != null)
			return;
		
		// Allocated only when no table is being built, and refreshLeaderboard clears it afterwards
		// so the next refresh starts from empty slots.
		currentLeaderboard = new LeaderboardEntry[leaderboardSize+1];
		for (int i = 0; i < leaderboardSize+1; ++i)
		{
			currentLeaderboard[i].loaded = false;
		}
	}
	
	public IEnumerator refreshLeaderboard(System.Action<string> err)
	{
		Awake();
		
		playerPosition = -1;

		while (operation)
			yield return null;
		
		if (!isConnected())
		{
			err(string.Empty);
			yield break;
		}
		
		operation = true;
		error = null;
		numericCompleted = 0;
		normalizeLeaderboard();
		
		// Two loads of the general leaderboard that differ only in the last flag; each callback
		// raises numericCompleted by one, so the waits for 1 and 2 pair with them.
		PlayGameServices.loadScoresForLeaderboard(generalLeaderboard, GPGLeaderboardTimeScope.AllTime, false, false);
		while (numericCompleted < 1)
			yield return null;
		
		PlayGameServices.loadScoresForLeaderboard(generalLeaderboard, GPGLeaderboardTimeScope.AllTime, false, true);
		while (numericCompleted < 2)
			yield return null;
		
		operation = false;
		
		// The new table replaces leaderboard only on success, and the previous one stays on
		// failure.
		if (error == null)
			leaderboard = currentLeaderboard;
		
		currentLeaderboard = null;
		err(error);
	}

	protected static void gameCenterPlayerAuthenticated()
	{
		iosAuthenticatedError = null;
		iosAuthenticated = true;
		iosAuthenticating = false;
	}
	
	protected static void gameCenterPlayerFailedToAuthenticate(string error)
	{
		iosAuthenticatedError = error;
		iosAuthenticated = false;
		iosAuthenticating = false;
	}
	
	protected void authenticationCallback(string uId)
	{
		// A sign-in while a score is pending makes pendingScoreCoroutine end its wait early and
		// retry.
		setupPendingScore = pendingScore;
		userId = uId;
		completed = true;
		error = null;
	}
	
	protected void failedCallback(string e)
	{
		completed = true;
		// A null failure message becomes empty so that connect still sees an error.
		error = e == null ? string.Empty : e;
	}
	
	protected void terminateScore(string leaderboardId)
	{
		if (leaderboardId == parentPointsLeaderboard)
		{
			completedParent = true;
		}
		else if (leaderboardId == happinessPointsLeaderboard)
		{
			completedHappiness = true;
		}
		else
		{
			completed = true;
		}
	}
	
	protected void gameCenterReportScoreFailed(string e)
	{
		error = e;
		numericCompleted++;
	}
	
	protected void gameCenterReportScoreFinished(string c)
	{
		numericCompleted++;
	}
	
	protected void submitScoreCallback(string leaderboardId, Dictionary<string, object> metadata)
	{
		terminateScore(leaderboardId);
	}
	
	protected void submitScoreFailedCallback(string leaderboardId, string e)
	{
		terminateScore(leaderboardId);
		error = error == null ? (e == null ? string.Empty : e) : error;
	}
	
	protected void loadScoresCallback(List<GPGScore> points)
	{
		numericCompleted++;
		normalizeLeaderboard();
		foreach (GPGScore score in points)
		{
			// Ranks from 1 to leaderboardSize go to their own index, and an occupied slot is kept
			// unless the score is the player's. A player outside that range goes to index
			// leaderboardSize. Example: with size 10, rank 3 fills slot 3 and the player at rank
			// 57 fills slot 10.
			int index = leaderboardSize;
			bool loaded = false;
			if (score.rank.CompareTo(leaderboardSize) <= 0 && score.rank.CompareTo(1d) >= 0)
			{
				index = (int)score.rank;
				if (!currentLeaderboard[(int)score.rank].loaded)
					loaded = true;
			}
			
			if (score.playerId == userId)
			{
				playerPosition = (long)score.rank;
				loaded = true;
			}
			
			if (loaded)
				currentLeaderboard[index] = new LeaderboardEntry((long)score.rank,
					                                             score.formattedRank,
					                                             score.displayName,
					                                             score.formattedScore);
		}
	}
	
	protected void gameCenterRetrieveScoresFailed(string e)
	{
		numericCompleted++;
		error = error != null ? error : (e == null ? string.Empty : e);
	}
	
	protected void loadScoresFailedCallback(string leaderboardId, string e)
	{
		numericCompleted++;
		error = error != null ? error : (e == null ? string.Empty : e);
	}

	protected IEnumerator pendingScoreCoroutine()
	{
		yield return null;
		while (pendingScore)
		{
			float initTime = Time.time;
			// Waits pendingScoreTime seconds, or less when a sign-in sets setupPendingScore.
			while (Time.time - initTime < pendingScoreTime && !setupPendingScore)
			{
				yield return null;
			}
			
			while (isChangingState())
				yield return null;
			
			bool success = isConnected();
			if (!isConnected() && playGamesData.connected)
			{
				yield return StartCoroutine(connect((err) =>
				{
					success = err == null;
				}, true));
			}

			if (success)
			{
				yield return StartCoroutine(refreshLeaderboard((err) =>
				{
					success = err == null;
				}));
			}
			if (success)
			{
				yield return StartCoroutine(sendPoints(parentScore, happinessScore, (err) =>
				{
					// pendingScore stays true only if the resend fails, which keeps the loop
					// going.
					pendingScore = err != null;
				}));
			}
			
			if (!pendingScore)
				break;

			if (setupPendingScore)
			{
				setupPendingScore = false;
				if (!playGamesData.connected)
				{
					playGamesData.connected = true;
					playGamesData.change();
				}
			}
		}
	}
	
	public class PlayGamesData : BaseData
	{
		public bool connected;
		
		override protected void dataStream()
		{
			dataBool(ref connected, "connectAtStart", true);
		}
	}
	
	public struct LeaderboardEntry
	{
		public string position;
		public string name;
		public string points;
		public long numericPosition;
		public bool loaded;
		
		public LeaderboardEntry(long numPos, string pos, string playerName, string playerPoints)
		{
			numericPosition = numPos;
			position = pos;
			name = playerName;
			points = playerPoints;
			loaded = true;
		}
	}
}
