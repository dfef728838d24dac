/*
 * Shows one leaderboard row in three formatters after a leaderboard waiter finishes. updating
 * hides all four object groups and, with eraseOld, clears the texts while loading. waiterCompleted
 * shows the error and connection objects, then fills position, name and points, coloured to
 * highlight the player's row.
 */
using UnityEngine;
using UnityEngine.UI;


using static PlayGames;

public class SyncronizeTextWithLeaderboard : MonoBehaviour
{
	public FontFormatterBase[] formatters;
	public UpdaterWaiterLeaderboard waiter;
	public int position;

	public GameObject[] enableInError;
	public GameObject[] disableInError;
	public GameObject[] enableWhenDisconnected;
	public GameObject[] disableWhenDisconnected;

	public Color baseColor;
	public Color highlightedColor;

	public bool eraseOld = true;

	protected PlayGamesData playGamesData;
	public string playGamesDataString = "playGames";

	public void updating()
	{
		foreach(var g in enableInError)
			g.SetActive(false);

		foreach(var g in disableInError)
			g.SetActive(false);

		foreach(var g in enableWhenDisconnected)
			g.SetActive(false);

		foreach(var g in disableWhenDisconnected)
			g.SetActive(false);

		if(eraseOld)
		{
			foreach(var f in formatters)
				f.rawText = string.Empty;
		}
	}

	public void waiterCompleted()
	{
		// A missing leaderboard counts as an error as well as a reported one.
		bool error = waiter.error || waiter.playGames.leaderboard == null;

		foreach(var g in enableInError)
			g.SetActive(error);
		
		foreach(var g in disableInError)
			g.SetActive(!error);

		// PlayGamesData is taken from the scene once and cached.
		if(playGamesData == null)
			playGamesData = SwapScene.GetScene(null).data[playGamesDataString].data as PlayGamesData;

		foreach(var g in enableWhenDisconnected)
			g.SetActive(!playGamesData.connected);
		
		foreach(var g in disableWhenDisconnected)
			g.SetActive(playGamesData.connected);

		if(error)
		{
			foreach(var f in formatters)
				f.rawText = string.Empty;

			return;
		}

		// A row whose position equals leaderboardSize is the extra row after the board; it is
		// still read from leaderboard, so that entry must exist.
		bool outOfBounds = position == waiter.playGames.leaderboardSize;
		
		var data = waiter.playGames.leaderboard[position];

		if(!data.loaded)
		{
			foreach(var f in formatters)
				f.rawText = string.Empty;

			return;
		}

		bool isReal = waiter.playGames.playerPosition == position;
		// The extra row is highlighted when the player ranks below it, for example leaderboardSize
		// 10, position 10, playerPosition 25.
		bool isOutBounds = waiter.playGames.playerPosition > position && outOfBounds;

		bool highlighted = isReal || isOutBounds;

		foreach(var f in formatters)
			f.textColor = highlighted ? highlightedColor : baseColor;

		// formatters needs at least three entries, in the order position, name, points.
		formatters[0].rawText = data.position;
		formatters[1].rawText = data.name;
		formatters[2].rawText = data.points;
	}
}
