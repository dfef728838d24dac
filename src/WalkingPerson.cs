/*
 * Sets up and drives a walking character with two animations. initialize samples both clips at
 * zero and at time, and measures how far the start marker moves between the two samples. It
 * offsets the marker by that movement, reversed and scaled, and then leaves both clips stopped on
 * their first frame. A collision plays the hit clip and freezes the second animation, and later
 * hits replay it only under the repeat flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class WalkingPerson : MonoBehaviour 
{
	public bool firstTime {get; set;}
	public float time;
	public float distanceMultiplier= 1f;
	public string hitAnimation;
	public WalkingPersonStart walkingPersonStart;

	public Animation anim;
	public Animation secondAnim;

	public bool repeatEachTime;
	public bool repeatOtherHits;

	[HideInInspector]
	public bool started;

	public void initialize()
	{
		// Get parameters
		WalkingPersonParameters extraParameters= GetComponentInParent<WalkingPersonParameters>();
		// A WalkingPersonParameters on this object or a parent overrides the inspector values of
		// time and distanceMultiplier.
		if (extraParameters != null)
		{
			time= extraParameters.time;
			distanceMultiplier= extraParameters.distanceMultiplier;
		}
		
		// Set parameters
		walkingPersonStart.walkingPerson= this;
		firstTime= true;
		
		anim.Play();
		secondAnim.Play();
		
		// This is to get the real diference of point.
		AnimationState state= anim[anim.clip.name];
		// Both clips are posed at their start before the marker is read, so startPos reflects the
		// first frame of both.
		state.time= 0;
		anim.Sample();
		
		state= secondAnim[secondAnim.clip.name];
		state.time= 0;
		secondAnim.Sample();
		Vector3 startPos= walkingPersonStart.transform.position;
		
		state= anim[anim.clip.name];
		state.time= time;
		anim.Sample();
		
		state= secondAnim[secondAnim.clip.name];
		state.time= time;
		secondAnim.Sample();
		
		// A marker moving from (0,0,0) to (5,0,0) with distanceMultiplier 2 gives an offset of
		// (-10,0,0).
		Vector3 deltaPos= (startPos - walkingPersonStart.transform.position) * distanceMultiplier;
		walkingPersonStart.transform.position+= deltaPos;
		
		anim[anim.clip.name].time= 0;
		anim.Sample();
		anim.Stop();
		secondAnim[secondAnim.clip.name].time= 0;
		secondAnim.Sample();
		secondAnim.Stop();
	}

	protected void collided()
	{
		// The hit clip runs only on the first collision unless repeatEachTime is set; a speed of 0
		// freezes the second clip where it is.
		if (firstTime || repeatEachTime)
		{
			anim.Rewind();
			anim.Play(hitAnimation);
			AnimationState state= secondAnim[secondAnim.clip.name];
			state.speed= 0;
			firstTime= false;
		}
	}

	protected void globalHit()
	{
		// Passes through only after a first hit has happened, or always when repeatOtherHits is
		// set.
		if (!firstTime || repeatOtherHits)
		{
			collided();
		}
	}
}
