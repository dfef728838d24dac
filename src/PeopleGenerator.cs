/*
 * On start, picks up to numberOfPeople reference transforms at random and places a random prefab
 * from people under each. Every WalkingPerson inside the new object gets baseAnim as its second
 * animation and is then initialized.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PeopleGenerator : MonoBehaviour 
{
	public Transform[] peopleReferences;
	public GameObject[] people;
	public int numberOfPeople;

	public Animation baseAnim;

	protected void Start()
	{
		System.Random random= new System.Random();

		foreach(Transform peopleReference in peopleReferences.OrderBy(x => random.NextDouble()).Take(numberOfPeople))
		{
			GameObject prefab= people.OrderBy(x => random.NextDouble()).First();
			Transform newObj= Instantiate(prefab).transform;
			// Save parameteres
			Vector3 pos= newObj.localPosition;
			Vector3 scale= newObj.localScale;
			Quaternion rot= newObj.localRotation;
			// Change parent
			newObj.parent= peopleReference.transform;
			// Reput parameters
			newObj.localPosition= pos;
			newObj.localRotation= rot;
			newObj.localScale= scale;
			newObj.gameObject.SetActive(true);
			// Set parameters
			foreach (WalkingPerson walkingPerson in newObj.GetComponentsInChildren<WalkingPerson>())
			{
				// secondAnim has to be assigned before initialize, which plays and samples it.
				walkingPerson.secondAnim= baseAnim;
				walkingPerson.initialize();
			}
		}
	}
}
