/*
 * Hands out non-negative random ints from one System.Random per component.
 */
using UnityEngine;

public class SeedGenerator : MonoBehaviour {
	protected System.Random rand = new System.Random();

	public int getSeed() {
		return rand.Next();
	}
}
