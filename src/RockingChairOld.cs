/*
 * Simulates a rocking chair as a damped, bouncing oscillator on a parameter t in [0, 1], and poses
 * it by sampling its "move" animation clip at t. Awake fits a circle through three bone positions
 * in the z–y plane and derives the rest parameter ti. Each Update adds accelerometer tilt to the
 * horizontal swipe force that the one-finger Drag gesture has gathered since the last frame. It
 * then integrates eight substeps and samples the clip. The gesture is registered disabled;
 * DragAction enables it and ExitDragAction disables it.
 */
using UnityEngine;
using System.Collections.Generic;

public class RockingChairOld : MonoBehaviour
{
  public ShowObjects objects;

  public GameObject rockingChair;
  public BonePositionInformations positions;
  public BonePositionInformations initialPosition;

  public DropArea dragCollider;
  public Transform centerDrag;
  public Camera dragCamera;

  public float accelerometersStrenght;
  public float gravityStrenght;
  public float dragStrenght;

  public float bounchPart;
  public float viscoseFrictionStrenght;

  protected bool inputEnabled;
  
  protected Vector2 center;
  protected float radius;

  protected float t;
  protected float t0;
  protected float t1;
  protected float ti;

  protected Vector2 vmin;
  protected Vector2 vmax;

  protected float force;

  protected float dragForce;
  protected float dragPosition;
  protected bool reposition;

  protected float speed;
  protected float acceleration;

  protected Drag evt;

  void Update()
  {
    if (!rockingChair.activeInHierarchy)
      return ;

    // Force is rebuilt every frame. Accelerometer tilt is scaled by the frame time, and the swipe
    // force is consumed once and then cleared.
    force = 0.0f;
    if (SystemInfo.supportsAccelerometer)
      force = Input.acceleration.normalized.y * Time.deltaTime * accelerometersStrenght;

    force += dragForce;
    dragForce = 0.0f;

    simulate(Time.deltaTime);
    setState(t, speed, acceleration);
  }

  void Awake()
  {
    Vector3[] points = positions.positions;
    Vector2 ci = new Vector2(initialPosition.positions[0].z, initialPosition.positions[0].y);

    Vector2 v1 = new Vector2(points[0].z, points[0].y);
    Vector2 v2 = new Vector2(points[1].z, points[1].y);

    Vector2 ci_v1 = v1 - ci;
    Vector2 ci_v2 = v2 - ci;

    // n is the 2D cross product of the two edge vectors. The three points must not be collinear,
    // because n = 0 makes fdiv infinite.
    float n = ci_v1.x * ci_v2.y - ci_v2.x * ci_v1.y;

    float fdiv = 1.0f / (2.0f * n);
    float sqmag_ci_v1 = ci_v1.sqrMagnitude;
    float sqmag_ci_v2 = ci_v2.sqrMagnitude;
    // Circumcenter offset from ci: the point equidistant from ci, v1 and v2.
    float cx = fdiv * (ci_v2.y * sqmag_ci_v1 - ci_v1.y * sqmag_ci_v2);
    float cy = fdiv * (ci_v1.x * sqmag_ci_v2 - ci_v2.x * sqmag_ci_v1);
    center = ci + new Vector2(cx, cy);

    radius = (center - ci).magnitude;

    float x0 = ci.x - center.x;
    float x1 = v1.x - center.x;
    float x2 = v2.x - center.x;

    // For x = r·cos θ, atan(sqrt((r−x)/(r+x))) equals θ/2. This gives half-angles of the two
    // extreme points, ordered ascending below.
    t0 = Mathf.Atan(Mathf.Sqrt((radius - x2) / (radius + x2)));
    t1 = Mathf.Atan(Mathf.Sqrt((radius - x1) / (radius + x1)));

    if (t0 > t1)
    {
      float tt = t0;
      t0 = t1;
      t1 = tt;
    }

    // The rest point's half-angle is mapped into [t0, t1] → [0, 1]. Example: extremes at θ=0 and
    // 90° give t0=0 and t1=π/4. A rest point at 45° gives π/8, so ti=0.5.
    ti = (Mathf.Atan(Mathf.Sqrt((radius - x0) / (radius + x0))) - t0) / (t1 - t0);
    
    if (v1.x < v2.x)
    {
      vmin = v1;
      vmax = v2;
    }
    else
    {
      vmin = v2;
      vmax = v1;
    }

    var pannel = DraggableInputStateMachine.getPannel(transform);
    var multiTouchBank = pannel.multiTouchBank;

		evt = new Drag(this);
    inputEnabled = false;
    
    // The gesture is registered now but stays disabled until init enables it.
    multiTouchBank.register(evt);
    evt.disable();

    dragForce = 0.0f;
    reposition = false;
	}

  protected void init()
  {
    // The chair is reset to the rest pose only while it is hidden. DragAction calls this before
    // showOnly, so a chair that is already visible keeps its motion.
    if (!rockingChair.activeInHierarchy)
      setState(ti);
    
    inputEnabled = true;

    dragForce = 0.0f;
    reposition = false;

    evt.enable();
  }

  public void ExitDragAction(DraggableIcon icon)
	{
		inputEnabled = false;

    evt.disable();
  }

  protected Vector2 getPoint(Vector2 point)
  {
    if (point.x < vmin.x)
      return vmin;
    if (point.x > vmax.x)
      return vmax;

    return (point - center).normalized * radius;
  }

  protected float getParam(Vector2 point)
  {
    return Mathf.Sqrt((radius + center.x - 1.0f) / (point.x - center.x + radius)) - t0 / (t1 - t0);
  }

  protected Vector2 getTangent(Vector2 point, Vector2 direction)
  {
    Vector2 v = new Vector2(point.y, - point.x);
    if (Vector2.Dot(v, direction) < 0)
      v *= -1.0f;
    return v;
  }

  /// <summary>
  /// The restoring term −g·sin(t − ti) pulls toward the rest parameter, and the viscous term
  /// opposes speed. Position advances with constant-acceleration kinematics over the substep.
  /// </summary>
  protected void simulateStep(float time)
  {
    acceleration = force - gravityStrenght * Mathf.Sin(t - ti);
    acceleration -= speed * viscoseFrictionStrenght;

    t += speed * time + acceleration * time * time / 2.0f;
    speed += acceleration * time;

    // Hitting either end clamps t and reverses the speed, scaled by bounchPart. Example: speed 2
    // past t=1 with bounchPart 0.5 leaves t=1 and speed −1.
    if (t < 0)
    {
      speed *= -bounchPart;
      t = 0;
    }
    if (t > 1.0f)
    {
      speed *= -bounchPart;
      t = 1.0f;
    }
  }

  /// <summary>
  /// Eight equal substeps per frame; at 60 fps each step is about 1/480 s.
  /// </summary>
  protected void simulate(float time)
  {
    for (int i=0 ; i<8 ; i++)
      simulateStep(time/8.0f);
  }


  public void DragAction(Icon.Action action)
  {
    init();
    objects.showOnly(rockingChair);
  }

  /// <summary>
  /// The clip is frozen (speed 0, ClampForever, full weight) and sampled at normalizedTime t, so
  /// the pose follows the simulation rather than playback. The chair needs an Animation with a
  /// "move" state.
  /// </summary>
  public void setState(float param, float w = 0, float a = 0)
  {
    t = param;
    speed = w;
    acceleration = a;

		var anim = rockingChair.GetComponent<Animation>();
		AnimationState animation = anim["move"];
    animation.speed = 0.0f;
    animation.wrapMode = WrapMode.ClampForever;
    animation.weight = 1.0f;
    animation.enabled = true;
    animation.normalizedTime = t;
		anim.Sample();
  }

	public float getBasicState()
	{
		return ti;
	}

	public class Drag : MultitouchEvent
	{
    protected RockingChairOld rc;

    protected int touchNumber;
    protected bool correctTouchNumber;

    protected bool inCollider;
		protected Vector3 centerDrag;

    public Drag(RockingChairOld p)
      : base(true)
    {
      rc = p;
    }

    /// <summary>
    /// Uses the same fresh single-touch latch as the other gestures. It also records whether the
    /// touch began inside dragCollider and, if so, where centerDrag was.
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

      foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> k
        in parent.touches)
      {
        touchNumber = k.Key;
      }

			if (rc.dragCollider.drop(parent.touches[touchNumber].start) == null)
			{
				inCollider = false;
			}
			else
			{
				inCollider = true;
				centerDrag = rc.centerDrag.position;
			}

      shouldBeActive = true;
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

      int touchCount = parent.touchCount;
      if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
        touchCount++;

      if (touchCount != 1)
      {
        cancel();
        return;
      }

      if (i == null || i.Value != touchNumber)
        return;

      var info = parent.touches[touchNumber];

      if (inCollider)
      {
					Vector2 v = rc.dragCamera.WorldToScreenPoint(centerDrag);
					v += info.totalDrag;
					return;
      }
      else
      {
        // Touches lasting longer than 1 second in total are cancelled instead of pushing the
        // chair.
        if (info.totalDeltaTime > 1.0f)
        {
          cancel();
          return ;
        }

        float deltaTime = info.deltaTime;
        // deltaTime is floored at 1 ms to keep the division below bounded.
        if (deltaTime < 0.001f)
          deltaTime = 0.001f;
        // The horizontal drag speed is measured in screen widths per second. Example: 19.2 pixels
        // in 0.016 s on a 1920-wide screen gives 0.625 × dragStrenght. It accumulates until the
        // next Update consumes it.
        rc.dragForce += rc.dragStrenght * Vector2.Dot(info.drag, Vector2.right) / deltaTime / Screen.width;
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
    
		/// <summary>
		/// Besides the base cancellation, clears the chair's reposition flag.
		/// </summary>
		public override bool cancel(bool force = false)
		{
			var v = base.cancel(force);
			rc.reposition = false;
			return v;
		}
	}
}
