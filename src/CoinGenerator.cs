/*
 * Places coins at random when the object wakes. It gathers every CoinGroup under the reference
 * transforms and buckets them by their group number. It then takes up to numberOfCoins buckets in
 * random order and puts one new coin under a random member of each, so no group gets more than one
 * coin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CoinGenerator : MonoBehaviour 
{
	public Transform[] coinReferences;
	public int numberOfCoins;
	public GameObject coin;

	public void Awake()
	{
		// Group coins again, to add it in diferent segments of only one object
		System.Random random= new System.Random();
		IEnumerable<IGrouping<int, CoinGroup>> groupedCoins= 
			coinReferences.SelectMany(i => i.GetComponentsInChildren<CoinGroup>()).GroupBy(c => {return c.group;});

		// Ordering by a random key shuffles the buckets; Take yields fewer coins when there are
		// fewer groups than numberOfCoins.
		foreach(IGrouping<int, CoinGroup> objsRandomGrouped in groupedCoins.OrderBy(x => random.NextDouble()).Take(numberOfCoins))
		{
			CoinGroup coinOrigin= objsRandomGrouped.OrderBy(x => random.NextDouble()).First();
			Transform coinInstance= Instantiate(coin).transform;

			Vector3 pos= coinInstance.localPosition;
			Quaternion rot= coinInstance.localRotation;
			Vector3 scale= coinInstance.localScale;

			// Local position, rotation and scale are saved before reparenting and written back
			// after, so the prefab's own local values become offsets from the chosen CoinGroup.
			coinInstance.parent= coinOrigin.transform;
			coinInstance.localPosition= pos;
			coinInstance.localRotation= rot;
			coinInstance.localScale= scale;
			coinInstance.gameObject.SetActive(true);
		}
	}
}
