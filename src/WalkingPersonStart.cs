/*
 * Starts the linked person's animations when something collides with this marker before the person
 * has been hit, and hides the target object destroyTime seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class WalkingPersonStart : MonoBehaviour 
{
	[HideInInspector]
	public WalkingPerson walkingPerson;
	public GameObject walkingPersonTarget;
	public float destroyTime= 100;

	protected void dynamicCollision(DynamicCollider dynCollider)
	{
		if (walkingPerson.firstTime)
		{
			walkingPerson.anim.Play();
			walkingPerson.secondAnim.Play();
			walkingPerson.started= true;
			// Each collision before the first hit replays the clips and schedules another hide.
			Invoke("destroyPerson", destroyTime);
		}
	}

	protected void destroyPerson()
	{
		walkingPersonTarget.SetActive(false);
	}
}
