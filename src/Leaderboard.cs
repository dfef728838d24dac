/*
 * Runs a coroutine that waits for PlayGames to finish any state change, reconnects with force when
 * the saved setting asks for a connection, refreshes the leaderboard and calls updateLeaderboard
 * on success. It then waits refreshTime seconds and repeats. entering and exiting start and stop
 * it by name, and inUpdate stops a second copy from starting.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class Leaderboard : MonoBehaviour
{
	public float refreshTime = 60f;
	
	public SwapScene scene;
	public string playGamesDataString = "playGames";
	
	protected bool inUpdate;
	protected PlayGames.PlayGamesData playGamesData;
	protected bool setupConnection;
	protected PlayGames playGames;

	protected void Start()
	{
		playGamesData = (PlayGames.PlayGamesData)scene.data[playGamesDataString].data;
		playGames = scene.playGames;
		entering();
	}
	
	public void entering()
	{
		if (inUpdate)
			return;
		
		inUpdate = true;
		StartCoroutine("update");
	}
	
	public void exiting()
	{
		StopCoroutine("update");
		inUpdate = false;
	}
	
	protected IEnumerator update()
	{
		while (true)
		{
			while (playGames.isChangingState())
				yield return null;
			
			bool success = playGames.isConnected();
			if (!playGames.isConnected() && playGamesData.connected)
			{
				yield return StartCoroutine(playGames.connect((err) =>
				{
					success = err == null;
				}, true));
			}
			
			if (success)
			{
				yield return StartCoroutine(playGames.refreshLeaderboard((err) =>
				{
					success = err == null;
				}));
			}
			
			if (success)
			{
				updateLeaderboard();
			}
			
			float initTime = Time.time;
			while (Time.time - initTime < refreshTime && !setupConnection)
			{
				yield return null;
			}
			
			// A setupConnection request cuts the wait short and turns the saved connection setting
			// on, calling change only when it was off.
			if (setupConnection)
			{
				setupConnection = false;
				if (!playGamesData.connected)
				{
					playGamesData.connected = true;
					playGamesData.change();
				}
			}
		}
	}
	
	protected void updateLeaderboard()
	{
	}
}
