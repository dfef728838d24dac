/*
 * Turns Unity's raw touch state into a stream of higher-level events and sends each one through
 * the InputDispatcher on the same object, with step called once per frame. Acceleration and every
 * raw touch are dispatched first. After that, the finger count picks a state machine: no fingers
 * flushes pending taps and ends two-finger gestures, one finger builds taps, repeat taps, drags
 * and cancels, and two fingers build a RotoTranslateScale gesture with rotation, translation and
 * scale strengths. More fingers send Revert. The fields carry gesture state from one frame to the
 * next, and the mask returned by each dispatch is passed into the next one in the same frame.
 */
using System;
using UnityEngine;

/* Uses an InputDispatcher to
 * convert Unity touch input into a stream of events
 * supported by such InputControllers
 */

[RequireComponent(typeof(InputDispatcher))]
public class InputGenerator: MonoBehaviour
{
	// Parameters for touch
	public float touchInterTime = 0.5f;
	/// <summary>
	/// Maximum distance, in touch-position pixels, between presses for them to count as repeat
	/// taps; it is compared squared.
	/// </summary>
	public float touchRadius = 20.0f;

	// Parameters for drag
	public float dragRadius = 5;
	/// <summary>
	/// Seconds a finger must be held before it becomes a drag even without moving.
	/// </summary>
	public float pressTime = 0.5f;

	// Parameters for drags
	public float instantSpeedStrength = 0.9f;

	// Parameters for rotogenerator
	public float rotationStrength = 1f;
	public float translationStrength = 1f;
	public float scaleStrength = 1f;
	/// <summary>
	/// Threshold the strongest two-finger feature must pass before initialBehaviours is fixed for
	/// the gesture.
	/// </summary>
	public float minimumStrength = 1f;

	private InputDispatcher dispatcher;
	
	// Parameters for last touches,
	// used in tap generator
	private float touchTime;
	/// <summary>
	/// True after a tap has been released and not yet flushed or superseded; Awake starts it true.
	/// </summary>
	private bool endTouch;
	/// <summary>
	/// Count of taps in the current group, sent as oldTouch.n.
	/// </summary>
	private int numTouches;

	// Used for touch spatial computing
	private Vector2 position;

	// Used for dragging & swiping
	private Vector2 dragStart;
	/// <summary>
	/// True while a one-finger drag is in progress; it makes later Moved or Stationary frames keep
	/// dragging regardless of the thresholds.
	/// </summary>
	private bool inDrag;
	private Vector2 speed;
	private bool moved;
	private float startTime;

	// Used for rotogenerator
	private bool multiTouch;
	/// <summary>
	/// Once set, further two-finger or one-finger handling is skipped until every finger lifts and
	/// case 0 clears it.
	/// </summary>
	private bool endMultiTouch;

	/// <summary>
	/// Finger ids of the current pair, ordered by id, used to detect that the pair changed.
	/// </summary>
	private int? fingerId1;
	private int? fingerId2;

	private Vector2 pos1;
	private Vector2 pos2;

	private Vector2 startingPosition1;
	private Vector2 startingPosition2;


	/// <summary>
	/// Becomes true once initialBehaviours has been fixed for the current two-finger gesture.
	/// </summary>
	private bool withBehaviours;
	
	/// <summary>
	/// Last completed tap: its first position, release position, delta, tap count and times.
	/// </summary>
	private InputTypes.TouchInfo oldTouch;
	private InputTypes.Event lastTouchEvent;
	
	private InputTypes.RotoTranslateScaleInfo.Behaviour[] initialBehaviours;
	private InputTypes.RotoTranslateScaleInfo lastRotoTranslateScaleInfo;

	void Awake()
	{
		dispatcher = GetComponent<InputDispatcher>();
		numTouches = 0;
		endTouch = true;
		multiTouch = false;
		endMultiTouch = false;
		touchTime = Time.time;
	}


	/// <summary>
	/// Turns a missing mask into InputTypes.All so a null never narrows the mask.
	/// </summary>
	private int genMask(int? mask)
	{
		return mask.HasValue? mask.Value: InputTypes.All;
	}

	/// <summary>
	/// Always returns null, so the chain's next generator starts from an unrestricted mask; dTime
	/// is the frame time used for per-frame velocities.
	/// </summary>
	public int? step(int? initialMask, float dTime)
	{
		int mask = initialMask.HasValue? initialMask.Value: InputTypes.All;

		InputTypes.Event ievt;
		Touch[] touches = new Touch[Input.touchCount];

		string str = string.Empty;
		for (int i=0; i<Input.touchCount; ++i)
		{
			touches[i] = Input.GetTouch(i);
			str += touches[i].fingerId + " " + touches[i].phase + " " + touches[i].position + " " + touches[i].tapCount + " " + touches[i].deltaTime + "\n";
		}
		if (Input.touchCount > 0) Debug.Log(str);

		ievt.type = InputTypes.Acceleration;

		// Dispatched without the running mask and with its result discarded, so acceleration never
		// narrows touch dispatch.
		if (SystemInfo.supportsAccelerometer && Input.acceleration!= Vector3.zero)
		{
			ievt.data = -Input.acceleration;
			dispatcher.dispatchEvent(ievt);
		}
		
		ievt.type = InputTypes.TouchEvent;
		foreach (Touch touch in touches)
		{
			ievt.data = touch;
			mask = genMask(dispatcher.dispatchEvent(ievt, mask));
		}

		switch (Input.touchCount)
		{
		case 0:
			// Once fingers are up and more than touchInterTime has passed since the last release,
			// the tap group goes out as one Touch; for example, two taps within 0.5 s send a Touch
			// with n = 2.
			if (numTouches != 0 && endTouch)
			{
				if (Time.time - touchTime > touchInterTime)
				{
					ievt.type = InputTypes.Touch;
					ievt.data = oldTouch;
					mask = genMask(dispatcher.dispatchEvent(ievt, mask));
					numTouches = 0;
				}
			}
			if (multiTouch && !endMultiTouch)
			{
				ievt.type = InputTypes.EndRotoTranslateScale;
				ievt.data = lastRotoTranslateScaleInfo;
				mask = genMask(dispatcher.dispatchEvent(ievt, mask));
			}
			multiTouch = false;
			endMultiTouch = false;
			inDrag = false;
			break;
		case 1:
			// Going from two fingers to one ends the gesture and sets endMultiTouch, so the
			// remaining finger is ignored until all fingers lift.
			if (multiTouch && !endMultiTouch)
			{
				ievt.type = InputTypes.EndRotoTranslateScale;
				ievt.data = lastRotoTranslateScaleInfo;
				mask = genMask(dispatcher.dispatchEvent(ievt, mask));
				endMultiTouch = true;
			}
			else if (!endMultiTouch)
			{
				Touch touch = touches[0];
				
				if (touch.phase == TouchPhase.Began)
				{
					touchTime = Time.time;
				}
				// Squared distances are compared with squared radii, so no square root is needed;
				// dp is the distance from the group's first tap and dd the distance from the drag
				// start.
				float dp = (touch.position - position).sqrMagnitude;
				float d2 = touchRadius * touchRadius;
				float dd = (touch.position - dragStart).sqrMagnitude;
				float dd2 = dragRadius * dragRadius;
				float dt = Time.time - touchTime;
				ievt.type = InputTypes.PartialTouch;
				ievt.data = oldTouch;
				
				// Filled from the state before this frame's phase is handled; Began overwrites
				// start, delta and time.
				InputTypes.DragInfo dragInfo = default(InputTypes.DragInfo);
				dragInfo.start = dragStart;
				dragInfo.stop = touch.position;
				dragInfo.delta = dragInfo.stop - dragStart;
				dragInfo.time = Time.time - touchTime;
				dragInfo.speed = speed;
				dragInfo.moved = moved;
				dragInfo.moving = moved && touch.deltaPosition.sqrMagnitude >= 1;
				
				// Copy of the PartialTouch event retyped as Touch, used to flush the pending tap
				// group.
				InputTypes.Event multiTouchEvt = ievt;
				multiTouchEvt.type = InputTypes.Touch;
				
				switch (touch.phase)
				{
				case TouchPhase.Began:
					touchTime = Time.deltaTime;
					endTouch = false;
					
					touchTime = Time.time;
					dragStart = touch.position;
					dt = 0;
					dd = 0;
					
					dragInfo.start = dragStart;
					dragInfo.delta = Vector2.zero;
					dragInfo.time = 0;
					if (numTouches == 0)
					{
						position = touch.position;
						numTouches++;
						startTime = Time.time;
						dragInfo.time = 0;
					}
					
					else if (dp <= d2)
					{
						// With touchRadius 20, d2 is 400; a press 15 px from the first tap gives
						// dp 225, so it sends PartialTouch with the previous tap and counts a
						// second tap.
						mask = genMask(dispatcher.dispatchEvent(ievt, mask));
						numTouches++;
					}
					
					else
					{
						// A press too far away flushes the old group as Touch, starts a new group
						// of one, then sends Change carrying the PartialTouch event.
						mask = genMask(dispatcher.dispatchEvent(multiTouchEvt, mask));
						position = touch.position;
						numTouches = 1;
						startTime = Time.time;
						
						InputTypes.Event cancelEvent;
						cancelEvent.type = InputTypes.Change;
						cancelEvent.data = ievt;
						mask = genMask(dispatcher.dispatchEvent(cancelEvent, mask));
					}
					break;
					
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					
					// With dragRadius 5, dd2 is 25; moving 6 px gives dd 36, which starts a drag,
					// as does holding past pressTime.
					if (dt > pressTime || dd > dd2 || inDrag)
					{
						Vector2 instantSpeed = (touch.position - dragStart) / (Time.time - touchTime);
						
						if (inDrag)
						{
							// Velocity for this frame from the previous frame's position; it is
							// blended so the current frame gets instantSpeedStrength as its
							// weight, e.g. 0.9·200 + 0.1·100 = 190.
							Vector2 curSpeed = (touch.position - pos1) / dTime;
							if (float.IsNaN(speed[0]) || float.IsNaN(speed[1]))
							{
								speed = instantSpeed;
							}
							else
							{
								speed = instantSpeedStrength * curSpeed + (1-instantSpeedStrength) * speed;
							}
						}
						else
						{
							// The first drag frame seeds speed with the average velocity since the
							// press and resets moved.
							speed = instantSpeed;
							moved = false;
						}
						if (!moved)
						{
							// moved latches once the finger is at least one unit away from where
							// the drag started.
							if ((touch.position - dragStart).sqrMagnitude >= 1)
							{
								moved = true;
							}
						}

						// While more than one tap is counted, the tap group is sent as Touch
						// before each Drag.
						if (numTouches > 1)
						{
							mask = genMask(dispatcher.dispatchEvent(multiTouchEvt, mask));
						}
						inDrag = true;
						ievt.type = InputTypes.Drag;
						ievt.data = dragInfo;
						mask = genMask(dispatcher.dispatchEvent(ievt, mask));
					}
					break;
					
				// A release after a drag sends EndDrag; a release without one records the tap and
				// sets endTouch, so case 0 can flush it after touchInterTime.
				case TouchPhase.Ended:
					if (inDrag)
					{
						numTouches = 0;
						ievt.type = InputTypes.EndDrag;
						ievt.data = dragInfo;
						mask = genMask(dispatcher.dispatchEvent(ievt));
					}
					else
					{
						endTouch = true;
						touchTime = Time.time;
						
						oldTouch.positions = new Vector2[2];
						oldTouch.positions[0] = position;
						oldTouch.positions[1] = touch.position;
						oldTouch.delta = touch.position - position;
						oldTouch.n = numTouches;
						oldTouch.startTime = startTime;
						oldTouch.endTime = Time.time;
					}
					inDrag = false;
					break;
					
				case TouchPhase.Canceled:
					numTouches = 0;
					ievt.type = InputTypes.Cancel;
					ievt.data = null;
					mask = genMask(dispatcher.dispatchEvent(ievt));
					break;
				}
				// Kept so that a second finger arriving can report it inside a Change event.
				lastTouchEvent = ievt;
				
				pos1 = touch.position;
			}
			break;

		case 2:
			// A second finger arriving with taps pending, a release not yet flushed or a drag in
			// progress sends Change with the last one-finger event.
			if (numTouches > 1 || endTouch || inDrag)
			{
				ievt.type = InputTypes.Change;
				ievt.data = lastTouchEvent;
				mask = genMask(dispatcher.dispatchEvent(ievt, mask));
			}
			if (endMultiTouch)
			{
				break;
			}
			numTouches = 0;
			endTouch = false;
			inDrag = false;

			// Ordering by fingerId keeps t1 and t2 the same fingers across frames, whatever order
			// Unity lists them in.
			int firstFinger = 0;
			if (touches[0].fingerId > touches[1].fingerId)
			{
				firstFinger = 1;
			}
			int secondFinger = 1 - firstFinger;
			
			Touch t1 = touches[firstFinger];
			Touch t2 = touches[secondFinger];
			
			int firstId = t1.fingerId;
			int secondId = t2.fingerId;
			
			Vector2[] deltas = {t1.deltaPosition, t2.deltaPosition};
			// Mean velocity of both fingers since the gesture started.
			Vector2 pairInstantSpeed = (t1.position - startingPosition1 + t2.position - startingPosition2) / (Time.time - touchTime) * 0.5f;
			
			if (multiTouch && firstId == fingerId1 && secondId == fingerId2)
			{
				Vector2 currentSpeed = (t1.position - pos1 + (t2.position - pos2)) / dTime * 0.5f;
				
				if (float.IsNaN(speed[0]) || float.IsNaN(speed[1]))
				{
					speed = pairInstantSpeed;
				}
				else
				{
					speed = instantSpeedStrength * currentSpeed + (1-instantSpeedStrength) * speed;
				}
			}
			else
			{
				// A different pair of fingers ends the running gesture; since multiTouch is
				// cleared, the next frame starts a new one.
				if (multiTouch)
				{
					ievt.type = InputTypes.EndRotoTranslateScale;
					ievt.data = lastRotoTranslateScaleInfo;
					mask = genMask(dispatcher.dispatchEvent(ievt, mask));
					multiTouch = false;
					break;
				}
				
				fingerId1 = firstId;
				fingerId2 = secondId;
				startingPosition1 = t1.position;
				startingPosition2 = t2.position;
				touchTime = Time.time;
				
				speed = pairInstantSpeed;
				
				// All three initial behaviours are None until one feature passes minimumStrength.
				initialBehaviours = new InputTypes.RotoTranslateScaleInfo.Behaviour[3];
				for (int i=0; i<3; ++i)
				{
					initialBehaviours[i] = InputTypes.RotoTranslateScaleInfo.Behaviour.None;
				}
				withBehaviours = false;
			}
			
			Vector2 diff = startingPosition2 - startingPosition1;
			Vector2 currentDiff = t2.position - t1.position;
			
			
			lastRotoTranslateScaleInfo.starts = new Vector2[2];
			lastRotoTranslateScaleInfo.stops = new Vector2[2];
			
			lastRotoTranslateScaleInfo.starts[0] = startingPosition1;
			lastRotoTranslateScaleInfo.starts[1] = startingPosition2;
			
			lastRotoTranslateScaleInfo.stops[0] = t1.position;
			lastRotoTranslateScaleInfo.stops[1] = t2.position;
			
			lastRotoTranslateScaleInfo.deltas = deltas;
			
			lastRotoTranslateScaleInfo.time = Time.time - touchTime;
			lastRotoTranslateScaleInfo.speed = speed.magnitude;
			
			// Vector2.Angle gives an unsigned angle in degrees, which is converted here to
			// radians.
			lastRotoTranslateScaleInfo.rotation = Vector2.Angle(diff, currentDiff) * Mathf.Deg2Rad;

			// Ratio of the current finger distance to the starting one; 1 means no pinch.
			lastRotoTranslateScaleInfo.scale = Mathf.Sqrt(currentDiff.sqrMagnitude / diff.sqrMagnitude);

			lastRotoTranslateScaleInfo.delta = t1.position - startingPosition1 + (t2.position - startingPosition2);
			
			
			float myRot;
			if (lastRotoTranslateScaleInfo.rotation <= Mathf.PI)
			{
				myRot = lastRotoTranslateScaleInfo.rotation;
			}
			else
			{
				myRot = 2f*Mathf.PI - lastRotoTranslateScaleInfo.rotation;
			}
			// The factor is 8/π per radian, so a quarter turn gives 4·rotationStrength.
			myRot *= 360f/Mathf.PI/(180f/4f) * rotationStrength;
			
			// Summed finger displacement relative to the shorter screen side; on a 1080-wide
			// screen, a 270 px sum gives 1.
			float myTrans = lastRotoTranslateScaleInfo.delta.magnitude * translationStrength / System.Math.Min(Screen.width, Screen.height) * 4f;
			
			// The log makes pinch in and out symmetric: a scale of 2 gives about +2.77, a scale of
			// 0.5 gives -2.77; both rank by their size.
			float myScale = Mathf.Log(lastRotoTranslateScaleInfo.scale) * scaleStrength * 4;
			
			lastRotoTranslateScaleInfo.rotationStrength = myRot;
			lastRotoTranslateScaleInfo.translationStrength = myTrans;
			lastRotoTranslateScaleInfo.scaleStrength = myScale;
			
			// Ranks the three feature indices; if all are equal, both start at 0 and min is bumped
			// to 1, and mid is 3 − min − max because the indices add up to 3. For example, rot 1,
			// trans 3, scale 2 gives max 1, mid 2 and min 0.
			int maxFeature = 0;
			int minFeature = 0;
			
			float[] features = new float[3];
			features[0]= myRot;
			features[1]= myTrans;
			features[2]= Mathf.Abs(myScale);
			
			for (int i=1; i<3; ++i)
			{
				if (features[i] > features[maxFeature])
				{
					maxFeature = i;
				}

				if (features[i] < features[minFeature])
				{
					minFeature = i;
				}
			}
			if (maxFeature == minFeature)
			{
				minFeature++;
			}
			int midFeature = 3 - minFeature - maxFeature;

			lastRotoTranslateScaleInfo.currentBehaviours = new InputTypes.RotoTranslateScaleInfo.Behaviour[3];
			lastRotoTranslateScaleInfo.currentBehaviours[0] = (InputTypes.RotoTranslateScaleInfo.Behaviour) maxFeature;
			lastRotoTranslateScaleInfo.currentBehaviours[1] = (InputTypes.RotoTranslateScaleInfo.Behaviour) midFeature;
			lastRotoTranslateScaleInfo.currentBehaviours[2] = (InputTypes.RotoTranslateScaleInfo.Behaviour) minFeature; 
			
			// The ranking is fixed the first time the strongest feature passes minimumStrength and
			// is kept for the rest of the gesture.
			if (!withBehaviours && features[maxFeature] > minimumStrength)
			{
				withBehaviours = true;
				initialBehaviours = lastRotoTranslateScaleInfo.currentBehaviours;
			}
			
			lastRotoTranslateScaleInfo.initialBehaviours = initialBehaviours;
			
			ievt.type = InputTypes.RotoTranslateScale;
			ievt.data = lastRotoTranslateScaleInfo;
			mask = genMask(dispatcher.dispatchEvent(ievt, mask));
			
			// Positions are stored for the next frame's per-frame velocity.
			multiTouch = true;
			pos1 = t1.position;
			pos2 = t2.position;
			break;
		default:
			// Three or more fingers revert any pending tap group or gesture and block further
			// gestures until all fingers lift.
			if (numTouches != 0 || multiTouch)
			{
				ievt.type = InputTypes.Revert;
				ievt.data = null;
				mask = genMask(dispatcher.dispatchEvent(ievt, mask));
			}
			endMultiTouch = true;
			break;
		}

		return null; // we don't want to interrupt other generators
	}

}
