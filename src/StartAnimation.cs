/*
 * On the first dynamic collision, rewinds and plays every listed animation and plays the attached
 * AudioSource if there is one; later collisions do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartAnimation : MonoBehaviour 
{
	public Animation[] animations;

	protected bool played= false;

	protected void dynamicCollision(DynamicCollider dynCollider)
	{
		if (played)
		{
			return;
		}

		foreach (Animation animation in animations)
		{
			animation.Rewind();
			animation.Play();
			if (GetComponent<AudioSource>() != null)
			{
				GetComponent<AudioSource>().Play();
			}
			played= true;
		}
	}
}
