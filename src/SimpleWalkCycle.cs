using UnityEngine;
using System.Collections;

/// <summary>
/// Crawls the baby on the floor: moves baseJoint toward a target and turns it toward a point,
/// with the walking state set so the animation tree plays the crawl.
/// </summary>
public class SimpleWalkCycle : MonoBehaviour
{
	public Transform baseJoint;
	/// <summary>
	/// Local axis of baseJoint that the baby faces along.
	/// </summary>
	public Vector3 forwardAxis = Vector3.forward;
	/// <summary>
	/// Metres per second.
	/// </summary>
	public float speed = 0.2f;
	/// <summary>
	/// Degrees per second, and with rotateFast set.
	/// </summary>
	public float rotationSpeed = 90.0f;
	public float fastRotationSpeed = 360.0f;
	public bool rotateFast = false;

	protected CharacterBase characterBase;
	protected Vector3 initialPosition;
	protected Quaternion initialRotation;
	protected bool going;

	protected void Awake ()
	{
		characterBase = GetComponentInParent<CharacterBase> ();
		initializePosition ();
	}

	/// <summary>
	/// Takes the current pose of baseJoint as the one resetBabyPosition goes back to.
	/// </summary>
	public void initializePosition ()
	{
		initialPosition = baseJoint.localPosition;
		initialRotation = baseJoint.localRotation;
	}

	public void resetBabyPosition ()
	{
		baseJoint.localPosition = initialPosition;
		baseJoint.localRotation = initialRotation;
	}

	public void instantRotation (Transform lookAt)
	{
		turn (lookAt, 360.0f);
	}

	/// <summary>
	/// Turns baseJoint around the vertical by at most maxAngle degrees toward lookAt.
	/// </summary>
	protected void turn (Transform lookAt, float maxAngle)
	{
		Vector3 forward = baseJoint.rotation * forwardAxis;
		Vector3 to = lookAt.position - baseJoint.position;
		// Signed angle from forward to to on the floor plane, positive clockwise seen from above.
		float angle = Mathf.Atan2 (forward.z * to.x - forward.x * to.z, forward.x * to.x + forward.z * to.z) * Mathf.Rad2Deg;
		baseJoint.RotateAround (baseJoint.position, Vector3.up, Mathf.Clamp (angle, -maxAngle, maxAngle));
	}

	protected void setWalking (bool walking)
	{
		var state = characterBase.state;
		state.walking = walking;
		characterBase.state = state;
		characterBase.setupAnimationNow (false);
	}

	/// <summary>
	/// Crawls toward target on the floor plane, stopping short by distanceRatio of the way (0 goes
	/// all the way), turning toward lookAt while moving if rotate is set. The crawl animation keeps
	/// playing at the end unless stopAtEnd is set; stopGoTo ends it.
	/// </summary>
	public IEnumerator goTo (Transform target, Transform lookAt, float distanceRatio, bool rotate, bool stopAtEnd)
	{
		going = true;
		setWalking (true);

		Vector3 start = baseJoint.position;
		Vector3 end = target.position;
		end.y = start.y;
		end = Vector3.Lerp (end, start, distanceRatio);
		float length = Vector3.Distance (start, end);
		float covered = 0;

		while (going && covered < length) {
			yield return null;
			covered = Mathf.Min (covered + speed * Time.deltaTime, length);
			baseJoint.position = Vector3.Lerp (start, end, covered / length);
			if (rotate) {
				turn (lookAt, (rotateFast ? fastRotationSpeed : rotationSpeed) * Time.deltaTime);
			}
		}

		if (going && stopAtEnd) {
			stopGoTo ();
		}
	}

	/// <summary>
	/// Ends a running goTo where it is and stops the crawl animation.
	/// </summary>
	public void stopGoTo ()
	{
		going = false;
		setWalking (false);
	}
}
