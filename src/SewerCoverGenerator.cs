/*
 * On wake, hides numberOfWorkers randomly chosen covers and shows the worker with the same index
 * wherever one exists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SewerCoverGenerator : MonoBehaviour 
{
	public Transform[] covers;
	public Transform[] workers;

	public int numberOfWorkers;
	
	protected int[] shuffle(int length)
	{
		System.Random random= new System.Random();
		int[] numbers= Enumerable.Range(0, length).ToArray();
		
		// Fisher–Yates: each pass swaps a random slot at or below the last unshuffled index into
		// it; for length 3 it fills index 2 from 0..2, then index 1 from 0..1.
		while (length > 1)
		{
			int k= random.Next(length--);
			int temp= numbers[k];
			numbers[k]= numbers[length];
			numbers[length]= temp;
		}
		
		return numbers;
	}
	
	public void Awake()
	{
		int[] randomPositions= shuffle(covers.Length);
		foreach(var i in randomPositions.Take(numberOfWorkers))
		{
			covers[i].gameObject.SetActive(false);
			// Workers pair with covers by index, so a cover beyond the workers array is hidden
			// with no worker shown.
			if (workers.Length > i)
			{
				workers[i].gameObject.SetActive(true);
			}
		}
	}
}
