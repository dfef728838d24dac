/*
 * Polls once per frame from Start until the seconds have passed or, with skipInLoadingData set,
 * DataSync reports a load, then activates each object in activateObjects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rende visibili gli oggetti nell'oggetto activateObjects dopo tot secondi.
/// </summary>
public class SkipArrow : MonoBehaviour
{
	public GameObject[] activateObjects;
	public float seconds = 15;
	public bool skipInLoadingData = true;

	protected IEnumerator Start()
	{
		float time = Time.time;
		while (true)
		{
			// A negative value turns off the timer.
			if (seconds >= 0 && Time.time - time >= seconds)
				break;
			
			if (skipInLoadingData && DataSync.atLeastOneLoad)
				break;
			yield return null;
		}
		foreach (var go in activateObjects)
		{
			go.SetActive(true);
		}
	}
}
