using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Drives a buggy along a path sampled from the rails animation. currentPosition is normalized: x
/// runs 0..1 across the joints and y runs 0..length along the animation. Start runs the steering
/// loop, the frontal and lateral collision handling, and the scene change at the end.
/// </summary>
public class BuggyMover : MonoBehaviour {
	/// <summary>
	/// Sampling this animation at a normalized time moves the joints onto that cross-section of the
	/// track, and every position lookup reads them from there.
	/// </summary>
	public Animation rails;
	public Transform[] joints;

	/// <summary>
	/// Divides y to get the animation's normalized time, so y = 50 with length 100 samples the clip
	/// at 0.5.
	/// </summary>
	public float length = 100f;
	public float collisionTime = 1f;
	public int collisionSteps = 10;

	public SphereCollider baseRadius;
	public Transform[] baseColliders, baseNeutralColliders, baseMoveableColliders;
	public Transform buggy, regularWheel, inverseWheel;
	public Transform[] rotoTranslations;
	public Transform rotoTranslationRay;

	public float constantHeight = 0f;
	public bool changeConstantHeight = true;

	/// <summary>
	/// The accelerometer and delta-rotation factors are per-frame lerp weights. The rotation factor
	/// is multiplied by Time.deltaTime before use.
	/// </summary>
	public float lowPassAcceleratorsFactor = 0.1f, lowPassRotationFactor = 10f, lowPassDeltaRotationFactor = 0.5f;

	public float normalVerticalDirection = 1f;
	public float speed = 1, wheelRotationFactor = 3, maximumWheelRotation = 90;
	public float maximumHeightChange = 0.1f;

	public int numberOfSections = 100;

	public float angle = 0, deltaAngle = 0;

	public float lateralCorrection = 0.3f;
	public float maximumStepInCollision = 0.05f;

	public float hitBackWait = 5f;
	public float hitValue = 0.1f;
	public float hitBackTime = 5f;
	public float hitWait = 5f;
	public float hitFrontTime = 5f;
	public float hitFrontLateralTime = 3f;

	/// <summary>
	/// Ascending y boundaries between alternating straight and curve segments; Array.BinarySearch
	/// in getSectionNumber needs this order.
	/// </summary>
	public float[] elementsAdvancing;
	public bool firstElementStraight = true;
	/// <summary>
	/// Indexed by a curve's Section.n; freeTrack returns the stored track index instead of probing.
	/// </summary>
	public int[] tracksForCurves;

	public EaserEase easerTypeForHits, easerTypeForHitsEnded;
	public float stopPauseTime = 2f;
	public float initialWaitTime = 3f;

	public float lateralHitTollerance = 0.01f;

	public float minimumSpeedForLateralHit = 0.1f;

	/// <summary>
	/// Start's main loop continues while y &lt; endAt * length, so with length 100 and 1.05 it
	/// stops past y = 105.
	/// </summary>
	public float endAt = 1.05f;

	public int lateralHitPoints = 100;
	public int frontalHitPoints = 1000;

	public int lateralHitCoins = 2;
	public int frontalHitCoins = 1;

	public TextMonitor coins, points;

	public float speedChangeSpeed = 2f;

	public string sceneName;

	public float backgroundAudioTime = 2f;
	public float cryingTime = 3f;

	public AudioSource backgroundAudio, hitAudio, lateralHitAudio;

	public Transform baby;

	public Animation buggyAnimation;

	public bool night = true;
	public float lightFactor = 0f;

	public Light[] dayLights, nightLights;
	public float[] maxDayIntensities, minDayIntensities;

	public bool collideLaterally = true;

	public string objectsDataString = "objects", gameDataString = "game";

	protected CharacterBase characterBase;

	protected float currentSpeed = 0f;

	public HelpSlides helpSlides;
	public Transform broadcastGroup;
	public Transform collidersParent;

	protected Vector3 deltaCollisionNormal;

	/// <summary>
	/// Turns the stored local offset of the collision sphere by the current rail rotation, giving
	/// its world offset from the rail point.
	/// </summary>
	protected Vector3 deltaCollision { get { return currentNormalizedTransform.rotation * deltaCollisionNormal; } }

	protected bool paused = false;

	/// <summary>
	/// Setting true pauses at once. Setting false resumes only after stopPauseTime. Any pending
	/// resume is cancelled first, so a later true is not undone by an earlier false.
	/// </summary>
	public bool pause {
		get { return paused; }
		set {
			CancelInvoke("stopPause");
			if (value)
				paused = value;
			else
				Invoke("stopPause", stopPauseTime);
		}
	}
	protected BoxCollider[] colliders, neutralColliders, moveableColliders;
	/// <summary>
	/// For each rail section, indices into colliders and neutralColliders whose bounds overlap that
	/// section's box; filled in Start.
	/// </summary>
	protected int[][] collidersInSection, neutralCollidersInSection;
	/// <summary>
	/// Upper normalized-time bound of every section but the last, so it has numberOfSections - 1
	/// entries.
	/// </summary>
	protected float[] stopsOfSections;
	protected float oldAcceleration = 0f;
	protected Vector3[] rotoTranslationPositions;
	/// <summary>
	/// Wheel radius used by moveBuggy to turn distance travelled into wheel roll.
	/// </summary>
	protected float ray = 1;
	protected AnimationState state;
	protected int currentSection = 0;
	protected List<int> lateralColliders;

	protected void stopPause() { paused = false; }

	public struct TransformState { public Vector3 position; public Quaternion rotation; }

	protected TransformState currentNormalizedTransform;

	public struct Rails { public Ray ray;  public float distance; }

	public Rails currentRails { get; protected set; }

	public Vector2 currentDirection { get; protected set; }

	public Vector2 currentPosition { get; protected set; }

	public float currentTime { get; protected set; }

	protected float radius;

	protected Quaternion regularWheelRotation, inverseWheelRotation;

	protected BoxCollider[][] collidersForTracks;

	public struct Section { public int n; public bool curve; }

	/// <summary>
	/// Worked case with elementsAdvancing = {10, 20, 30} and firstElementStraight true. y = 5 gives
	/// location 0, straight 0. y = 15 gives ~(-2) = 1, curve 0. y = 25 gives 2, straight 1. An
	/// exact boundary such as y = 10 stays in the segment before it.
	/// </summary>
	protected Section getSectionNumber(float y) {
		int location = System.Array.BinarySearch(elementsAdvancing, y);
		if (location < 0)
			location = ~location;
		Section section;
		section.n = location / 2;
		section.curve = firstElementStraight ^ (location % 2 == 0);
		return section;
	}

	protected BoxCollider[] getRectSection(int i) {
		// Maps straight section i to the index of its start boundary in elementsAdvancing; a first
		// straight section starts at y = 0.
		int j = i * 2 - (firstElementStraight ? 1 : 0);
		float y = (j < 0 ? 0f : elementsAdvancing[j]);

		// Samples the rails at that start boundary and flattens the joints to constantHeight, so
		// the probe ray from the middle joint is horizontal.
		state.normalizedTime = Mathf.Clamp((y / length) % 1f, 0f, 1f);
		rails.Sample();
		// Moveable colliders go into every zone unchanged, and GetAsIs colliders are added as they
		// are.
		List<BoxCollider> ret = new List<BoxCollider>(moveableColliders);
		foreach (int k in Enumerable.Range(0, joints.Length)) {
			Vector3 v = joints[k].position;
			v.y = constantHeight;
			joints[k].position = v;
		}
		// Track width between the outer joints; the probe clone grows by twice this along every
		// local axis.
		float d = (joints[2].position - joints[0].position).magnitude;
		Ray ray = new Ray(joints[1].position, -joints[1].right);
		foreach (BoxCollider b in colliders) {
			if (b.GetComponent<GetAsIs>() != null) {
				ret.Add(b);
				continue;
			}
			RaycastHit info;

			BoxCollider clone = new GameObject(b.name + " (ray clone)").AddComponent<BoxCollider>();

			clone.center = b.center;
			clone.size = b.size;

			clone.transform.parent = b.transform;

			clone.transform.parent = b.transform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localScale = Vector3.one;
			clone.transform.localRotation = Quaternion.identity;

			// InverseTransformVector converts world lengths into the collider's local units, so
			// the size offsets stay world-sized under scaled parents.
			Vector3 vd = clone.transform.InverseTransformVector(Vector3.one * d * 2);
			Vector3 vr = clone.transform.InverseTransformVector(Vector3.one * radius);

			// Moves the probe along the ray direction (-right) by the sphere radius. A hit means
			// the enlarged box lies across this section's track line.
			clone.center -= clone.transform.InverseTransformVector(joints[1].right).normalized * vr.magnitude;
			clone.size += vd;
			if (clone.Raycast(ray, out info, Mathf.Infinity)) {
				Vector3 vr2 = vr * 2;
				// A hit adds a lasting child collider, grown by the sphere diameter and offset by
				// the radius, to the zone's list. Only the probe clone is destroyed below.
				BoxCollider widenedClone = new GameObject(b.name + "(ray clone)").AddComponent<BoxCollider>();

				widenedClone.center = b.center;
				widenedClone.size = b.size;

				widenedClone.transform.parent = b.transform;

				widenedClone.transform.parent = b.transform;
				widenedClone.transform.localPosition = Vector3.zero;
				widenedClone.transform.localScale = Vector3.one;
				widenedClone.transform.localRotation = Quaternion.identity;

				widenedClone.center -= joints[1].right.normalized * vr.magnitude;
				widenedClone.size += vr2;
				ret.Add(widenedClone);
			}
			Destroy(clone.gameObject);
		}

		return ret.ToArray();
	}

	/// <summary>
	/// Sets currentSection as a side effect, and collisions() relies on it. With 100 sections the
	/// stops are (i+1)/101, so t = 0.5 lands in 50 (stop 51/101). A t beyond every stop maps to the
	/// last index.
	/// </summary>
	protected int getSection(float t) {
		int location = System.Array.BinarySearch(stopsOfSections, t);
		if (location < 0)
			location = ~location;
		location = System.Math.Min(location, stopsOfSections.Length);
		currentSection = location;
		return location;
	}

	/// <summary>
	/// Curves return the preset track. On straights, rays are cast from joints 0, 2, 1 along their
	/// local left, and the joint whose nearest hit is farthest wins. A ray with no hit keeps
	/// Infinity and wins. On equal distances the later joint in that order replaces the earlier
	/// one.
	/// </summary>
	protected int freeTrack(bool send = false) {
		Section section = getSectionNumber(currentPosition.y);
		if (section.curve) {
			return tracksForCurves[section.n];
		}
		getTransformation(currentPosition, send);
		float maxD = 0;
		int ret = 0;
		foreach (int i in new int[] { 0, 2, 1 }) {
			Vector3 p = joints[i].position;
			Vector3 d = joints[i].TransformVector(Vector3.left);
			Ray ray = new Ray(p, d);
			float minDistance = Mathf.Infinity;
			RaycastHit hit;

			bool noCollision = true;

			foreach (BoxCollider col in collidersForTracks[section.n]) {
				if (col.Raycast(ray, out hit, minDistance)) {
					minDistance = hit.distance;
					if (minDistance < maxD) {
						noCollision = false;
						break;
					}
				}
			}

			if (noCollision) {
				maxD = minDistance;
				ret = i;
			}
		}

		return ret;
	}

	/// <summary>
	/// Sphere-versus-box test against the axis-aligned bounds. The collider is enabled for the
	/// query and its state restored, so colliders switched off by collisions() can still be tested.
	/// A hit is recorded for the gizmos.
	/// </summary>
	protected bool specificCollision(BoxCollider b, Vector3 center) {
		bool e = b.enabled;
		b.enabled = true;
		Vector3 point = b.ClosestPointOnBounds(center);
		b.enabled = e;

		bool ret = (point - center).sqrMagnitude <= radius * radius;

		if (ret) {
			oldPoint = point;
			oldBox = b.bounds;
			oldData = true;
		}

		return ret;
	}

	/// <summary>
	/// Checks whether the rail line from the first to the last joint, shifted by lateralCorrection,
	/// crosses the collider. collisions() then treats the obstacle as lateral rather than frontal.
	/// </summary>
	protected bool segmentCollision(Collider b, Ray ray, float max) {
		ray.origin += joints[0].TransformVector(Vector3.left).normalized * lateralCorrection;
		RaycastHit hit;
		return b.Raycast(ray, out hit, max);
	}

	/// <summary>
	/// Returns the first point where start→stop enters the collider, or stop if it does not.
	/// </summary>
	protected Vector3 segmentCollisionTermination(Collider b, Vector3 start, Vector3 stop) {
		Vector3 vd = stop - start;
		Ray ray = new Ray(start, vd.normalized);

		RaycastHit hit;

		if (!b.Raycast(ray, out hit, vd.magnitude))
			return stop;

		return hit.point;
	}

	/// <summary>
	/// With send, the whole iterator is drained so every message and every collider disabling
	/// happens. Without send, the first result is enough.
	/// </summary>
	protected bool collided(Vector2 position, bool send = true, Vector3? dir = null) {
		bool ret = false;
		foreach (object o in collisions(position, send, dir)) {
			ret = true;
			if (!send)
				return true;
		}
		return ret;
	}

	protected Bounds oldBox = new Bounds(Vector3.zero, Vector3.zero);

	protected void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(currentNormalizedTransform.position + joints[0].TransformVector(Vector3.left).normalized * lateralCorrection, 0.01f);

		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(currentNormalizedTransform.position + deltaCollision, radius);
		if (oldData) {
			Gizmos.color = Color.green;
			Gizmos.DrawCube(oldBox.center, oldBox.size);
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(oldPoint, 0.01f);
		}
	}

	protected Vector3 oldPoint;

	protected bool oldData = false;

	protected bool currentRightHit = false, currentLeftHit = false;

	/// <summary>
	/// A lazy iterator: nothing, including getTransformation and the section update, runs until it
	/// is enumerated. Neutral colliders only receive messages. A blocking collider is yielded as
	/// frontal when it is enabled and the rail line misses it. Otherwise it is disabled and queued
	/// for lateralCollisions.
	/// </summary>
	protected IEnumerable collisions(Vector2 position, bool send = true, Vector3? dir = null) {
		getTransformation(position, true);
		Vector3 p = currentNormalizedTransform.position + deltaCollision;

		if (send)
			foreach (int i in neutralCollidersInSection[currentSection])
				if (specificCollision(neutralColliders[i], p)) {
					neutralColliders[i].BroadcastMessage("collided", position, SendMessageOptions.DontRequireReceiver);
				}
		lateralColliders = new List<int>();
		foreach (int i in collidersInSection[currentSection])
			if (specificCollision(colliders[i], p)) {
				if (send) {
					colliders[i].BroadcastMessage("collided", position, SendMessageOptions.DontRequireReceiver);
					broadcastGroup.BroadcastMessage("globalHit", position, SendMessageOptions.DontRequireReceiver);
				}
				if (send && colliders[i].enabled && !segmentCollision(colliders[i], currentRails.ray, currentRails.distance))
					yield return i;
				else {
					if (send) {
						lateralColliders.Add(i);
						colliders[i].enabled = false;
					}
				}
			}
	}

	/// <summary>
	/// Uses the list from the last collisions() pass and leaves every listed collider disabled. It
	/// returns the first one still overlapping the sphere at the current, possibly corrected,
	/// position, or null.
	/// </summary>
	protected BoxCollider lateralCollisions() {
		Vector3 p = currentNormalizedTransform.position + deltaCollision;
		foreach (int i in lateralColliders) {
			colliders[i].enabled = true;
			if (specificCollision(colliders[i], p)) {
				colliders[i].enabled = false;
				return colliders[i];
			} else
				colliders[i].enabled = false;
		}
		return null;
	}

	/// <summary>
	/// The state is a struct copy, so it must be written back for the change to apply.
	/// </summary>
	protected void changeCrying(bool crying) {
		CharacterBase.State s = characterBase.state;
		s.outdoorCrying = crying;
		s.crying = crying;
		characterBase.state = s;
	}

	protected void changeCryingFalse() {
		changeCrying(false);
	}

	protected void Awake() {
		// currentNormalizedTransform still has a zero position here, so the offset equals the
		// sphere centre's world position.
		deltaCollisionNormal = baseRadius.transform.TransformPoint(baseRadius.center) - currentNormalizedTransform.position;

		end = null;

		// Radius in world units, measured through the collider transform's scale along local up.
		radius = baseRadius.transform.TransformVector(baseRadius.radius * Vector3.up).magnitude;

		regularWheelRotation = regularWheel.localRotation;
		inverseWheelRotation = inverseWheel.localRotation;

		rails.Play();
		state = rails[rails.clip.name];
		// Zero playback speed keeps the clip still; it moves only through explicit Sample calls.
		state.speed = 0;
		stopsOfSections = new float[numberOfSections - 1];

		currentTime = Time.time;
		currentPosition = new Vector2(.5f, 0f);
		currentDirection = Vector2.up;
		// Starts centred across the track (x 0.5) at y 0, facing forward.
		getTransformation(currentPosition, true);
		TransformState ts = currentNormalizedTransform;
		transform.position = ts.position;
		transform.rotation = ts.rotation;
		rotoTranslationPositions = rotoTranslations.Select(x => x.position).ToArray();
		ray = (rotoTranslationPositions[0] - rotoTranslationRay.position).magnitude;

		SwapScene s = SwapScene.GetScene(transform);
		s.backStack.backWithBack = true;
		// With no scene manager, the inspector's night and lightFactor are written into the shared
		// GenerateChildren state.
		if (s.manager == null) {
			GenerateChildren.isNight = night;
			GenerateChildren.staticState.factor = lightFactor;
		}

		foreach (Light l in dayLights)
			l.gameObject.SetActive(!GenerateChildren.isNight);
		foreach (Light l in nightLights)
			l.gameObject.SetActive(GenerateChildren.isNight);

		if (!GenerateChildren.isNight) {
			foreach (int i in Enumerable.Range(0, dayLights.Length))
				dayLights[i].intensity = Mathf.Lerp(maxDayIntensities[i], minDayIntensities[i], GenerateChildren.staticState.factor);
		}
	}

	/// <summary>
	/// Moves the joints as a side effect, so it changes what later reads of the joints return.
	/// </summary>
	protected Vector3[] getRails(float t) {
		state.normalizedTime = Mathf.Clamp(t % 1f, 0f, 1f);
		rails.Sample();

		return joints.Select(x => x.position).ToArray();
	}

	/// <summary>
	/// x picks a point across the joints. With 3 joints, x = 0.5 gives t = 1, exactly joint 1, and
	/// x = 0.25 gives t = 0.5, halfway between joints 0 and 1. recalculate also refreshes
	/// currentRails and the flattened currentNormalizedTransform.
	/// </summary>
	public TransformState getTransformation(Vector2 normalPosition, bool recalculate = false) {
		float t = 0f;
		if (normalPosition.x > 0f)
			t = Mathf.Clamp((joints.Length - 1) * normalPosition.x, 0f, joints.Length - 1);
		int lower = (int)Mathf.Floor(t), upper = (int)Mathf.Ceil(t);
		// The modulo wraps y past length, so y = 150 with length 100 samples 0.5.
		state.normalizedTime = Mathf.Clamp((normalPosition.y / length) % 1f, 0f, 1f);
		rails.Sample();

		getSection(state.normalizedTime);

		float lt = Mathf.Clamp((t - lower) % 1f, 0f, 1f);
		TransformState ret;
		ret.position = Vector3.Lerp(joints[lower].position, joints[upper].position, lt);
		ret.rotation = Quaternion.Slerp(joints[lower].rotation, joints[upper].rotation, lt);

		if (recalculate) {
			// This local array shadows the field; resampling at the same time yields the end
			// joints for the rail line.
			Vector3[] joints = getRails(state.normalizedTime);
			Vector3 vd = joints[joints.Length - 1] - joints[0];
			Rails r = currentRails;
			r.ray = new Ray(joints[0], vd.normalized);
			r.distance = vd.magnitude;
			currentRails = r;
		}

		if (recalculate)
			currentNormalizedTransform = normalizedTransform(ret);

		return ret;
	}


	protected void lateralHit() {
		if (!collideLaterally)
			return;
		removePoints(lateralHitPoints);
		removeCoins(lateralHitCoins);
		if (lateralHitAudio != null)
			lateralHitAudio.Play();
	}

	/// <summary>
	/// Moves along currentDirection at currentSpeed. An edge hit fires once when x enters the
	/// tolerance band fast enough, and again only after x leaves it. With tolerance 0.01, going
	/// from 0.5 to 0.995 fires once, and nothing more fires until x &lt; 0.99.
	/// </summary>
	public Vector2 advancePosition(float time, bool straight = false) {
		float deltaTime = time - currentTime;
		Vector2 ret = currentPosition + (straight ? Vector2.zero : currentDirection * currentSpeed * deltaTime);
		if (ret.x > 0 && ret.x < 1 - lateralHitTollerance)
			currentRightHit = false;
		if (ret.x < 1 && ret.x > lateralHitTollerance)
			currentLeftHit = false;

		float lateralSpeed = Mathf.Abs(ret.x - currentPosition.x) / deltaTime;

		if (ret.x >= 1 - lateralHitTollerance) {
			if (!currentRightHit && lateralSpeed >= minimumSpeedForLateralHit) {
				lateralHit();
			}
			currentRightHit = true;
		}
		if (ret.x <= lateralHitTollerance) {
			if (!currentLeftHit && lateralSpeed >= minimumSpeedForLateralHit) {
				lateralHit();
			}
			currentLeftHit = true;
		}

		// Clamping comes after the edge checks, so overshooting past 1 still registers the hit.
		ret.x = Mathf.Clamp(ret.x, 0f, 1f);
		return ret;
	}

	public TransformState normalizedTransform(TransformState transformState) {
		transformState.position.y = constantHeight;
		return transformState;
	}

	/// <summary>
	/// Exponential smoothing: with factor 0.1 and steady tilt 1, the output goes 0.1, 0.19, 0.271…
	/// </summary>
	protected float getAcceleration() {
		oldAcceleration = Mathf.Lerp(oldAcceleration, Input.acceleration.normalized.x, lowPassAcceleratorsFactor);
		return oldAcceleration;
	}

	/// <summary>
	/// Interpolates the short way round. For a = 350, b = 10, the values swap and b becomes -10, so
	/// t = 0.5 gives 0 (360) rather than 180.
	/// </summary>
	protected float angleInterpolation(float a, float b, float t) {
		if (a > b)
			return angleInterpolation(b, a, 1f - t);
		while (b - a > 180)
			b -= 360;
		return Mathf.Lerp(a, b, t);
	}

	/// <summary>
	/// Score never drops below zero.
	/// </summary>
	protected void removePoints(int pts) {
		points.extraPoints -= pts;
		if (points.extraPoints < 0)
			points.extraPoints = 0;
	}

	protected void removeCoins(int lost) {
		coins.extraPoints -= lost;
		if (coins.extraPoints < 0)
			coins.extraPoints = 0;
	}

	protected void playBackground() {
		GameData g = (SwapScene.GetScene(transform).data[gameDataString].data as GameData);
		if (g.withMusic)
			backgroundAudio.Play();
	}

	/// <summary>
	/// Setup is deferred by frames before the colliders and sections are built. The loop then waits
	/// initialWaitTime, ramps up the speed, and runs a per-frame steer, move and collision pass
	/// until the end.
	/// </summary>
	protected IEnumerator Start() {
		yield return null;
		characterBase = baby.GetComponentInChildren<CharacterBase>();
		characterBase.canChangeCryAutomatically = false;
		characterBase.enabled = true;
		CharacterBase.State cState = characterBase.state;
		cState.outdoor = true;
		characterBase.state = cState;
		yield return null;
		ObjectsData data = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
		if (!data.helpSlidesDone) {
			data.helpSlidesDone = true;
			data.change();
			helpSlides.ButtonClicked();
		}
		// SkipCollider marks are honoured for blocking and moveable colliders, but not for neutral
		// ones.
		colliders = baseColliders.Select(x => x.GetComponentsInChildren<BoxCollider>()).SelectMany(x => x).Where(
				x => x.GetComponent<SkipCollider>() == null).ToArray();
		neutralColliders = baseNeutralColliders.Select(x => x.GetComponentsInChildren<BoxCollider>()).SelectMany(x => x).ToArray();
		moveableColliders = baseMoveableColliders.Select(x => x.GetComponentsInChildren<BoxCollider>()).SelectMany(x => x).Where(
			x => x.GetComponent<SkipCollider>() == null).ToArray();
		collidersInSection = new int[numberOfSections][];
		neutralCollidersInSection = new int[numberOfSections][];
		foreach (int i in Enumerable.Range(0, numberOfSections)) {
			// Boundaries are i/(n+1), with the first forced to 0 and the last to 1. With n = 100,
			// section 0 spans 0..1/101 and section 99 spans 99/101..1.
			float t1 = (i == 0 ? 0f : ((float)i / ((float)numberOfSections + 1f)));
			float t2 = (i == numberOfSections - 1 ? 1f : ((float)(i + 1) / ((float)numberOfSections + 1f)));
			Vector3[] r1 = getRails(t1), r2 = getRails(t2);
			Bounds b = new Bounds(r1[0], Vector3.zero);
			b.Encapsulate(r1[r1.Length - 1]);
			b.Encapsulate(r2[0]);
			b.Encapsulate(r2[r2.Length - 1]);
			// Grows the box by the radius so a sphere near the box edge still finds its colliders.
			b.size += Vector3.one * radius;
			collidersInSection[i] = Enumerable.Range(0, colliders.Length).Where(j => colliders[j].bounds.Intersects(b) ||
			moveableColliders.Any(c => colliders[j] == c)).ToArray();
			neutralCollidersInSection[i] = Enumerable.Range(0, neutralColliders.Length).Where(j => neutralColliders[j].bounds.Intersects(b)).ToArray();
			if (i != numberOfSections - 1) {
				stopsOfSections[i] = t2;
			}
		}
		int deltaIndex = elementsAdvancing.Length;
		// Count of straight zones. With 3 boundaries and a straight first, (3+1+1)/2 = 2. The
		// extra empty entry covers an index one past them.
		int trackZones = (deltaIndex + 1 + (firstElementStraight ? 1 : 0)) / 2;
		collidersForTracks = new BoxCollider[trackZones + 1][];
		foreach (int i in Enumerable.Range(0, trackZones))
			collidersForTracks[i] = getRectSection(i);
		collidersForTracks[trackZones] = new BoxCollider[0];

		currentTime = Time.time;
		if (backgroundAudio != null)
			Invoke("playBackground", backgroundAudioTime);
		yield return new WaitForSeconds(initialWaitTime);
		StartCoroutine(changeSpeed(true));
		while (currentPosition.y < endAt * length) {
			Vector2 dir = new Vector2(getAcceleration(), normalVerticalDirection);
			currentDirection = dir.normalized;
			float newTime = currentTime + Time.deltaTime;
			float oldX = currentPosition.x;
			currentPosition = advancePosition(newTime);
			// True when this frame moved toward smaller x; the lateral correction below steps back
			// the other way.
			bool greater = oldX > currentPosition.x;
			currentTime = newTime;
			moveBuggy();
			while (true) {
				// Frontal hit: penalise, start crying and animate. Then wait, ease backwards by
				// hitValue, re-enable the queued lateral colliders, and ramp up again from zero.
				if (collided(currentPosition)) {
					currentTime = newTime;
					removePoints(frontalHitPoints);
					removeCoins(frontalHitCoins);
					changeCrying(true);
					Invoke("changeCryingFalse", cryingTime);
					buggyAnimation.Play();
					if (hitAudio != null)
						hitAudio.Play();
					yield return new WaitForSeconds(hitBackWait);
					float startTime = Time.time;
					Vector2 startPosition = currentPosition, endPosition = currentPosition - Vector2.up * hitValue;
					do {
						while (pause) {
							// Pushes the start time forward while paused, so the easing resumes
							// where it stopped.
							startTime += Time.deltaTime;
							yield return null;
						}
						yield return null;
						float t = (Time.time - startTime) / hitBackTime;
						currentDirection = Vector2.up;
						currentPosition = Easer.EaseVector2(easerTypeForHits, startPosition, endPosition, t);
						// Inverting keeps the buggy facing forward and rolls the wheels backwards
						// while it reverses.
						moveBuggy(true);
					} while (startPosition.y - currentPosition.y < hitValue);
					yield return new WaitForSeconds(hitWait);
					foreach (int c in lateralColliders)
						colliders[c].enabled = true;
					lateralColliders.Clear();
					yield return null;
					currentSpeed = 0f;
					StartCoroutine(changeSpeed(true));
					currentLeftHit = currentRightHit = false;
					break;
				}
				BoxCollider col = lateralCollisions();
				if (col != null) {
					Vector2 cPos = currentPosition;
					// Backs x toward oldX by at most maximumStepInCollision per pass and re-tests,
					// then snaps to oldX. From 0.4 toward 0.5 with step 0.05, it tests 0.45 and
					// then lands on 0.5.
					if (Mathf.Abs(currentPosition.x - oldX) > maximumStepInCollision) {
						if (greater)
							cPos.x += maximumStepInCollision;
						else
							cPos.x -= maximumStepInCollision;
						// A step that overshoots past oldX is replaced by oldX itself.
						if ((oldX > currentPosition.x) != greater)
							cPos.x = oldX;
						currentPosition = cPos;
						continue;
					}
					cPos.x = oldX;
					currentPosition = cPos;
				}
				break;
			}
			// Always yields at least one frame, then keeps yielding while paused.
			do
				yield return null;
			while (pause);
		}

		// Decelerates to zero while still moving straight ahead, then stores the score.
		yield return StartCoroutine(changeSpeed(false, true));

		// Static, so the score is still readable after loadScene replaces this object.
		end = new End();
		end.points = points.extraPoints;
		end.coins = coins.extraPoints;
		swapScene();
	}

	public class End {
		public int points, coins;
	}

	public static End end = null;

	/// <summary>
	/// Pauses and stops every coroutine, including Start's loop, before the load.
	/// </summary>
	public void swapScene() {
		pause = true;
		StopAllCoroutines();
		SwapScene.GetScene(transform).manager.loadScene(sceneName);
	}

	/// <summary>
	/// Changes speed by speedChangeSpeed per second: speed 1 at rate 2 ramps in 0.5 s. The exact
	/// equality test works because Clamp returns the bound itself.
	/// </summary>
	protected IEnumerator changeSpeed(bool increase, bool move = false) {
		while (true) {
			currentSpeed += (increase ? 1 : -1) * Time.deltaTime * speedChangeSpeed;
			currentSpeed = Mathf.Clamp(currentSpeed, 0, speed);
			if ((increase && currentSpeed == speed) || (!increase && currentSpeed == 0))
				break;
			if (move) {
				currentDirection = Vector2.up;
				float newTime = currentTime + Time.deltaTime;
				currentPosition = advancePosition(newTime); 
				currentTime = newTime;
				moveBuggy();
			}
			yield return null;
		}
	}

	protected void moveBuggy(bool inverse = false) {
		getTransformation(currentPosition, true);
		TransformState ts = currentNormalizedTransform;
		// Must be read before transform.position is overwritten below; the heading comes from this
		// frame's displacement.
		Vector3 deltaDirection = (inverse ? -1 : 1) * (ts.position - transform.position);
		float oldAngle = angle;
		// atan2(z, -x) in degrees is the yaw target, approached by the shortest path at a
		// deltaTime-scaled rate.
		angle = angleInterpolation(angle, Mathf.Atan2(deltaDirection.z, -deltaDirection.x) * Mathf.Rad2Deg,
			lowPassRotationFactor * Time.deltaTime);
		// This local shadows the field. It is wrapped to [-180, 180] before being smoothed into
		// the field.
		float deltaAngle = angle - oldAngle;
		while (deltaAngle > 180f)
			deltaAngle -= 360f;
		while (deltaAngle < -180f)
			deltaAngle += 360f;
		this.deltaAngle = angleInterpolation(this.deltaAngle, deltaAngle, lowPassDeltaRotationFactor);
		buggy.rotation = Quaternion.identity;
		buggy.Rotate(angle * Vector3.up);
		// Steering: a smoothed turn of 10° with factor 3 gives 30°, clamped to
		// ±maximumWheelRotation.
		float frontWheelAngle = Mathf.Clamp(this.deltaAngle * wheelRotationFactor,
			-maximumWheelRotation, maximumWheelRotation);
		regularWheel.localRotation = regularWheelRotation;
		regularWheel.Rotate(frontWheelAngle * Vector3.up);
		inverseWheel.localRotation = inverseWheelRotation;
		inverseWheel.Rotate(frontWheelAngle * Vector3.up);
		transform.position = ts.position;
		for (int i = 0; i < rotoTranslations.Length; i++) {
			Vector3 d = (inverse ? -1 : 1) * (rotoTranslations[i].position - rotoTranslationPositions[i]);
			Quaternion old = rotoTranslations[i].localRotation;
			rotoTranslations[i].localRotation = Quaternion.identity;
			// The axis is measured with the rotation reset, so roll is not projected onto an
			// already turned axis. The first two pieces use local right, the rest local forward.
			Vector3 d2 = i < 2 ? Vector3.right : Vector3.forward;
			Vector3 d1 = rotoTranslations[i].TransformVector(d2).normalized;
			rotoTranslations[i].localRotation = old;
			// Roll in degrees is the displacement along that axis times 2/ray, converted from
			// radians. Moving 0.1 with ray 0.2 gives 1 rad, about 57.3°.
			rotoTranslations[i].Rotate(Vector3.Dot(d1, d) * Vector3.right * Mathf.Rad2Deg * 2 / ray);
			rotoTranslationPositions[i] = rotoTranslations[i].position;
		}
	}
}
