/*
 * Adds two touch gestures to a draggable panel for inspecting an object. A one-finger drag orbits
 * the rotate transform around the world origin by tracking a point on a virtual sphere. A
 * two-finger spread or squeeze scales the camera's field of view. Both gestures are created and
 * registered with the panel's multitouch bank on the first DragAction, and are only enabled or
 * disabled after that. Orbit yaw and pitch, and the field of view, are clamped to the configured
 * ranges.
 */
using UnityEngine;
using System.Collections.Generic;

public class Observe : MonoBehaviour
{
	public Camera inputCamera;
	public Transform center;
	public float radius;
	public Transform rotate;
	public float powerPinch;
	public float minPhi;
	public float maxPhi;
	public float minTheta;
  public float maxTheta;

  public float minFOV;
  public float maxFOV;
  public float powerZoom;

  protected bool initialized;
  protected ZoomMultitouchEvent zoom;
  protected PinchMultitouchEvent pinch;
	
	void Awake()
	{
		initialized = false;
	}

	public void DragAction(Icon.Action action)
	{
    if (!initialized)
    {
      var icon = action.icon;
      // The dragged icon's parent must carry a DraggableInputStateMachine; it is used to find the
      // owning panel.
      var dragCell = icon.transform.parent.GetComponent<DraggableInputStateMachine>();

      var pannel = DraggableInputStateMachine.getPannel(dragCell.transform);
      zoom = new ZoomMultitouchEvent(this);
      pinch = new PinchMultitouchEvent(this);
      pannel.multiTouchBank.register(zoom);
      pannel.multiTouchBank.register(pinch);

      initialized = true;
    }

    zoom.enable();
    pinch.enable();
  }

	/// <summary>
	/// Does nothing until DragAction has registered the gestures.
	/// </summary>
	public void ExitDragAction(DraggableIcon icon)
	{
    if (!initialized)
      return;
    zoom.disable();
    pinch.disable();
  }

	public class PinchMultitouchEvent : MultitouchEvent
	{
    protected Observe observe;

    protected int touchNumber;
    protected bool correctTouchNumber;

		protected Vector3 startingVector;
		protected Vector3 startingPosition;

    public PinchMultitouchEvent(Observe p)
      : base(true)
    {
      observe = p;
      correctTouchNumber = true;
    }

    public Vector3? getSpherePoint(Vector3 v)
    {
      Ray ray = observe.inputCamera.ScreenPointToRay(v);
      Vector3 v2 = ray.origin - observe.center.position;
      // The linear coefficient of |v2 + t d|^2 = r^2 for a normalized ray direction d.
      float b = 2.0f * Vector3.Dot (ray.direction, v2);
      // c is the discriminant of t² + b·t + (|v2|² − r²) = 0. Example: the ray starts 10 units
      // from center heading straight at it with radius 2, so b = −20 and c = 400 − 4·96 = 16. The
      // roots are 8 and 12, and the farther hit, 12, is returned.
      float c = b * b - 4.0f * (v2.sqrMagnitude - observe.radius * observe.radius);
      if (c < 0)
        return null;

      float c2 = Mathf.Sqrt(c);
      float v01 = (- b - c2) / 2.0f;
      float v02 = (- b + c2) / 2.0f;

      // Taking the larger root picks the exit point on the far side of the sphere.
      float d = Mathf.Max(v01, v02);
      return ray.origin + ray.direction * d;
    }

    /// <summary>
    /// correctTouchNumber acts as a latch. It is re-armed only when every finger is up, and cleared
    /// by a second finger, an incomplete release, or the gesture being disabled or already active.
    /// As a result, orbiting can only start from a fresh single touch.
    /// </summary>
    public override void listenEvent(int? i)
    {
      if (parent.touchCount == 0)
      {
        correctTouchNumber = true;
      }
      if (!isEnabled() || isActive)
      {
        correctTouchNumber = false;
      }
      if (parent.touchCount > 1)
        correctTouchNumber = false;
      if (!completeRelease)
        correctTouchNumber = false;

      if (parent.touchCount != 1 || !correctTouchNumber)
        return;

      if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
        return;

      SelsaNiaMultitouch.InfoTouch touchInfo = new SelsaNiaMultitouch.InfoTouch();
      // Exactly one touch is present here, so the loop simply picks it up along with its key.
      foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> k in parent.touches)
      {
        touchInfo = k.Value;
        touchNumber = k.Key;        
      }
      // The drag must reach length 6 (36 squared) before orbiting starts, or 16 while deltaTime is
      // under 0.5. Example: a drag of length 10 with deltaTime 0.3 still waits; with deltaTime 0.7
      // it starts.
      if (touchInfo.totalDrag.sqrMagnitude < 36.0f)
        return;
      if (touchInfo.deltaTime < 0.5 && touchInfo.totalDrag.sqrMagnitude < 256.0f)
        return;

      Vector3? v = getSpherePoint(touchInfo.pos);
      if (!v.HasValue)
        return;

			// The starting sphere point and starting position are kept as the reference. Each
			// later move is applied from this reference rather than accumulated step by step.
			startingVector = v.Value;
			startingPosition = observe.rotate.transform.position;

      shouldBeActive = true;
    }

    /// <summary>
    /// Wraps f into [0, m) for either sign. Example: −30 % 360 is −30, which becomes 330.
    /// </summary>
    protected static float modulus(float f, float m)
    {
      float v = f % m;

      if (v >= 0)
        return v;

      return m + v;
    }

    /// <summary>
    /// When a &gt; b the interval wraps past zero. Example: inRange(350, 300, 20) becomes
    /// !inRange(350, 20, 300), which is true. In the wrapped case the endpoints themselves return
    /// false.
    /// </summary>
    protected static bool inRange(float v, float a, float b)
    {
      if (a > b)
        return !inRange(v, b, a);

      if (v < a || v > b)
        return false;
      return true;
    }

    /// <summary>
    /// Snaps to whichever bound is nearer, counting one wrap of m. Example: v=350, a=30, b=300,
    /// m=360 gives d1=min(320, 40)=40 and d2=min(50, 410)=50, so 30 is returned.
    /// </summary>
    protected static float nearValue(float v, float a, float b, float m)
    {
      float d1 = Mathf.Min(Mathf.Abs(v-a), Mathf.Abs(a+m-v));
      float d2 = Mathf.Min(Mathf.Abs(b-v), Mathf.Abs(v+m-b));

      if (d1 <= d2)
        return a;

      return b;
    }

    public override void listenEventActive(int? i)
    {
      if (!isConfirmed)
      {
        isConfirmed = true;
      }

      if (!isEnabled())
      {
        cancel();
        return;
      }

      // On an End or Cancel frame the lifting finger is no longer counted. Adding it back lets
      // that final event still be processed as a single-touch frame.
      int touchCount = parent.touchCount;
      if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
        touchCount ++;

      if (touchCount != 1)
      {
        cancel();
        return;
      }

      // Only events for the finger that started the gesture move the object.
      if (i == null || i.Value != touchNumber)
        return ;

      Vector3? v = getSpherePoint(parent.touches[touchNumber].pos);
      if (v != null)
      {
        Vector3 pos = v.Value;
				
        // The rotation that carries the start sphere point to the current one is rescaled by
        // powerPinch. For example, a 20° drag with powerPinch 2 turns startingPosition by 40°
        // about the same axis, around the origin.
        Quaternion q = Quaternion.FromToRotation(startingVector, pos);
        float angle;
        Vector3 axis;
        q.ToAngleAxis(out angle, out axis);

				q = Quaternion.AngleAxis (angle * observe.powerPinch, axis);
				Matrix4x4 t = Matrix4x4.TRS(Vector3.zero,q,Vector3.one);

				Vector3 v3 = t.MultiplyPoint(startingPosition);
				// The negated position is taken into camera space. From it come yaw k = atan2(x,
				// z) and pitch ang = asin(y/|v|), both in radians.
				Vector3 cameraDirection = observe.inputCamera.transform.InverseTransformDirection(-v3);
				float k = Mathf.Atan2(cameraDirection.x, cameraDirection.z);
				float ang = Mathf.Asin(cameraDirection.y / cameraDirection.magnitude);

				
        float fminPhi = modulus(observe.minPhi, 360.0f) * Mathf.Deg2Rad;
        float fmaxPhi = modulus(observe.maxPhi, 360.0f) * Mathf.Deg2Rad;
				float fminTheta = modulus(observe.minTheta, 360.0f) * Mathf.Deg2Rad;
        float fmaxTheta = modulus(observe.maxTheta, 360.0f) * Mathf.Deg2Rad;

        // The angles and limits share the [0, 2π) range so the wrap-aware range test can compare
        // them. For example, a pitch of −0.2 becomes 2π − 0.2.
        k = modulus(k, 2.0f*Mathf.PI);
        ang = modulus(ang, 2.0f*Mathf.PI);

        if (!inRange(k, fminPhi, fmaxPhi))
          k = nearValue(k, fminPhi, fmaxPhi, 2.0f*Mathf.PI);
        if (!inRange(ang, fminTheta, fmaxTheta))
          ang = nearValue(ang, fminTheta, fmaxTheta, 2.0f*Mathf.PI);
				
				float sinPhi = Mathf.Sin(k);
				float cosPhi = Mathf.Cos(k);
				float sinTheta = Mathf.Sin(ang);
				float cosTheta = Mathf.Cos(ang);
				// The direction is rebuilt from the clamped angles at the original distance and
				// the sign is restored. It is then turned back into world space, so the orbit
				// radius never changes.
				v3 = new Vector3(sinPhi*cosTheta,sinTheta,cosPhi*cosTheta)*(-v3.magnitude);
				v3 = observe.inputCamera.transform.TransformDirection(v3);
				observe.rotate.transform.position = v3;
      }

      // The position from this last event is already applied. End then completes the gesture,
      // while Cancel aborts it.
      if (parent.lastEvent == SelsaNiaMultitouch.eventType.End)
      {
        isEnded = true;
      }
      else if (parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
      {
        cancel();
      }
    }
  }

	public class ZoomMultitouchEvent : MultitouchEvent
	{
    protected Observe observe;
    protected bool correctTouch;

		protected SelsaNiaMultitouch.InfoTouch[] infos;

		protected float startingFOV;

		protected Vector3 pi1;
		protected Vector3 pi2;
		
		protected Vector3 vi;
		protected float di;


    public ZoomMultitouchEvent(Observe p)
      : base(true)
    {
      correctTouch = true;
      observe = p;
			infos = new SelsaNiaMultitouch.InfoTouch[2];
    }

    /// <summary>
    /// This uses the same latch as the orbit gesture, but requires exactly two fingers on a fresh
    /// press.
    /// </summary>
    public override void listenEvent(int? i)
    {
      if (parent.touchCount == 0)
      {
        correctTouch = true;
      }

      if (!isEnabled() || isActive)
      {
        correctTouch = false;
      }
      if (parent.touchCount > 2)
        correctTouch = false;
      if (!completeRelease)
        correctTouch = false;

      if (parent.touchCount != 2 || !correctTouch)
        return;

      if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
        return;

			int count = 0;
			foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> k in parent.touches)
			{
				infos[count] = k.Value;
				count ++;
			}

			Vector3 t1 = infos[0].totalDrag;
			Vector3 t2 = infos[1].totalDrag;

			float sqt1 = t1.sqrMagnitude;
			float sqt2 = t2.sqrMagnitude;
			// The two touches' squared drags must sum to at least 4 before zooming starts.
			if (sqt1 + sqt2 < 4.0f)
				return;

			pi1 = infos[0].pos;
			pi2 = infos[1].pos;

			// Coincident or nearly coincident fingers are rejected because di later divides the
			// current separation.
			if (pi1 == pi2)
				return ;

			vi = pi2 - pi1;
			di = vi.magnitude;

			if (Mathf.Approximately(di, 0.0f)) 
				return ;

			// The current field of view becomes the baseline that every later ratio scales.
			startingFOV = observe.inputCamera.fieldOfView;

      shouldBeActive = true;
    }

    public override void listenEventActive(int? i)
    {
      if (!isConfirmed)
      {
        isConfirmed = true;
      }
         
      int touchCount = parent.touchCount;
      if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
        touchCount ++;

      if (touchCount != 2)
      {
        cancel();
        return;
      }
			if (i == null || (i.Value != infos[0].touch.fingerId && i.Value != infos[1].touch.fingerId))
        return ;
			
      // Both tracked touches are refreshed by fingerId, so their order in the dictionary does not
      // matter.
      foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> k in parent.touches)
      {
				if (infos[0].touch.fingerId == k.Value.touch.fingerId)
				 	infos[0] = k.Value;
				else if (infos[1].touch.fingerId == k.Value.touch.fingerId)
					infos[1] = k.Value;
      }
			
			Vector3 p1 = infos[0].pos;
			Vector3 p2 = infos[1].pos;

			Vector3 v = p2 - p1;
			// Only the separation along the initial finger axis counts, so twisting the fingers
			// without spreading them changes little.
			float d = Mathf.Abs(Vector3.Dot(v, vi.normalized));

			if (!Mathf.Approximately(d, 0.0f))
			{
				float r = d / di;
				// Each doubling of the separation multiplies the field of view by powerZoom.
				// Example: startingFOV 60 and powerZoom 0.5 give 30 at r=2. At r=0.5 the result is
				// 120, which is then clamped to maxFOV.
				float fieldOfView = startingFOV * Mathf.Pow(observe.powerZoom, Mathf.Log(r, 2.0f));

				fieldOfView = Mathf.Clamp(fieldOfView, observe.minFOV, observe.maxFOV);
        observe.inputCamera.fieldOfView = fieldOfView;
				
			}

			if (parent.lastEvent == SelsaNiaMultitouch.eventType.End)
      {
        isEnded = true;
      }
      else if (parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
      {
        cancel();
      }
    }
  }

}
