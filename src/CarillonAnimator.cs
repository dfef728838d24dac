/*
 * Spins a target and plays a tune when touched, settling a crying character. The touch starts a
 * coroutine that ramps the rotation up, marks the named objective done if the baby was crying
 * while awake, and asks the character to stop crying. It then waits for the background audio,
 * plays the clip, ramps down and allows crying again. The speed value is shared between the ramp
 * coroutine and Update, which applies it each frame.
 */
using UnityEngine;
using System.Collections;

public class CarillonAnimator : MonoBehaviour, TouchGesture.ITouchGesture {
	public Transform target;
	protected float speed;
	public float activatedSpeed = 3;
	public float acceleration = 1;
	public float duration = 10;
	public float preTime = 1;
	public float postTime = 1;
	public Vector3 axis = Vector3.up;
	public BackgroundAudio background;
	public CharacterBase characterBase;
	public float minimumStopCrying = 3;
	public float maximumStopCrying = 30;
	public string objectiveName = "cryHouse";
	
	void TouchGesture.ITouchGesture.act()
	{
		// A touch is ignored while the tune plays; otherwise any running sequence restarts from
		// its ramp.
		if(GetComponent<AudioSource>().isPlaying) return;
		StopAllCoroutines();
		StartCoroutine(move());
	}
	
	protected void instantiated()
	{
		GetComponent<InputObject>().enabled = true;

		if(background==null)
		{
			background = Camera.main.GetComponent<BackgroundAudio>();
		}

		if(characterBase==null)
		{
			characterBase = SwapScene.GetScene(null).GetComponentInChildren<CharacterBase>();
		}
	}

	private void changeState(bool begin)
	{
		CharacterBase.State s = characterBase.state;
		// Leaves the musicBox flag alone while sleepNowActived is set, and writes the state back
		// only when the flag actually changes.
		if(s.musicBox!=begin && !characterBase.sleepNowActived)
		{
			s.musicBox = begin;
			characterBase.state = s;
		}
	}
	
	protected IEnumerator move()
	{
		// Sampled before the ramp, so the objective depends on the crying state at the moment of
		// the touch.
		bool crying = characterBase.state.crying && !characterBase.state.sleeping;
		yield return StartCoroutine(startStop(true));
		if(crying && objectiveName!=string.Empty)
		{
			Objective objective = SwapScene.GetScene(null).objectiveManager.objectives[objectiveName];
			if(objective.current)
			{
				objective.done = true;
			}
		}
		characterBase.stopCry(minimumStopCrying,maximumStopCrying,delegate() { changeState(true); });

		yield return new WaitForSeconds(background.waitForTime(preTime+duration+postTime));
		yield return new WaitForSeconds(preTime);
		GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(duration);
		yield return StartCoroutine(startStop(false));
		changeState(false);
		characterBase.canStartCry();
	}

	protected void deleted()
	{
		GetComponent<InputObject>().enabled = false;
		background.setTime(postTime);
		characterBase.cancelStopCry();
		changeState(false);
		SendMessageUpwards("rescanInputStackFast",SendMessageOptions.DontRequireReceiver);
		characterBase.canStartCry();
	}
	
	protected IEnumerator startStop(bool starting)
	{
		while(true)
		{
			yield return null;
			float delta = acceleration*Time.deltaTime;
			if(!starting) delta = -delta;
			speed += delta;
			// Speed moves by acceleration per second and stays within 0 to activatedSpeed. With
			// acceleration 1 and activatedSpeed 3, a full ramp takes about three seconds.
			speed = Mathf.Clamp(speed, 0 , activatedSpeed);
			if(starting&&speed==activatedSpeed || !starting&&speed==0) break;
		}
	}
	
	protected void Update()
	{
		if(speed!=0)
		{
			// AngleAxis takes degrees, so speed is in degrees per second around axis.
			target.localRotation *= Quaternion.AngleAxis(speed*Time.deltaTime,axis);
		}
	}
}
