/*
 * Polls forever from Start, showing target only while the objective is not inactive and rechecking
 * every checkingTime seconds.
 */
using UnityEngine;
using System.Collections;

public class HideWithObjectiveInactive : MonoBehaviour
{
	public GameObject target;
	public Objective objective;
	public float checkingTime;

	protected System.Collections.IEnumerator Start(){
		while(true){
			target.SetActive(!objective.inactive());
			yield return new WaitForSeconds(checkingTime);
		}
	}
}
