/*
 * Turns screen touches into messages sent to the collider under the touch point. The nested
 * Clickable raycasts through the camera to decide whether a point is clickable and sends nextHit
 * when it is; when a touch lands it sends touch3D to the hit collider. Later end, cancel, finish,
 * release and drag messages go to the last touched collider. The outer class creates the Clickable
 * and forwards enabling to it.
 */
using UnityEngine;

public class SelsaNiaTouch3D
{
	protected Clickable clickable;
	protected Camera camera;
	
	public SelsaNiaTouch3D(SelsaNiaBasicTouches basicTouches, Camera cam, float deltaTime = 0.3f, bool enable = true)
	{
		clickable = new Clickable(basicTouches, this, deltaTime, enable);
		camera = cam;
	}
	
	public bool isEnabled()
	{
		return clickable.isEnabled();
	}
	
	public void enable(bool b = true)
	{
		clickable.enable(b);
	}
	
	public void disable()
	{
		enable(false);
	}
	
	public struct Touch3DType
	{
		public Vector2 position;
		public int times;
	}
	
	protected bool getRaycastHit(float x, float y, out RaycastHit hit)
	{
		// A screen point with depth 0 gives a ray from the camera, and Physics.Raycast fills hit
		// with the nearest collider.
		Ray ray = camera.ScreenPointToRay(new Vector3(x, y, 0f));
		return Physics.Raycast(ray, out hit);
	}
	
	protected class Clickable : SelsaNiaClickable
	{
		protected SelsaNiaTouch3D p;
		/// <summary>
		/// hit is overwritten by each clickablePoint test, while lastHit keeps the last touched
		/// collider so that follow-up messages go there.
		/// </summary>
		protected RaycastHit hit;
		protected RaycastHit lastHit;
		protected bool hasHit;
		
		public Clickable(SelsaNiaBasicTouches basicTouches, SelsaNiaTouch3D parent, float deltaTime, bool enable) : base(basicTouches, deltaTime, enable)
		{
			p = parent;
			
			// Drag events come straight from the input's move delegate rather than through the
			// base class overrides.
			input.MoveTouchDelegate += drag;
			hasHit = false;
		}
		
		protected override bool clickablePoint(Vector2 position)
		{
			bool res = p.getRaycastHit(position.x, position.y, out hit);
			if (res)
			{
				hit.collider.SendMessage("nextHit", hit, SendMessageOptions.DontRequireReceiver);
			}
			return res;
		}
		
		protected override void touched(Vector2 position, int times)
		{
			hit.collider.SendMessage("touch3D", new Touch3DType(){position = position, times = times}, SendMessageOptions.DontRequireReceiver);
			lastHit = hit;
			hasHit = true;
		}
		
		/// <summary>
		/// hasHit stays false until the first touched() call, so follow-up messages are skipped until
		/// a collider has been touched.
		/// </summary>
		protected override void endTouch(Vector2 position)
		{
			if (!hasHit)
				return;
			
			Collider lastCol = lastHit.collider;
			lastCol.SendMessage("endTouch3D", position, SendMessageOptions.DontRequireReceiver);
		}
		
		protected override void cancelTouch()
		{
			if (!hasHit)
				return;
			
			Collider lastCol = lastHit.collider;
			lastCol.SendMessage("cancelTouch3D", (object)null, SendMessageOptions.DontRequireReceiver);
		}
		
		protected override void finishTouch(int times)
		{
			if (!hasHit)
				return;
			
			Collider lastCol = lastHit.collider;
			lastCol.SendMessage("finishTouch3D", times, SendMessageOptions.DontRequireReceiver);
		}
		
		protected override void releaseTouch()
		{
			if (!hasHit)
				return;
			
			Collider lastCol = lastHit.collider;
			lastCol.SendMessage("releaseTouch3D", (object)null, SendMessageOptions.DontRequireReceiver);
		}
		
		private void drag(Touch touch)
		{
			if (!hasHit)
				return;
			
			Collider lastCol = lastHit.collider;
			// Only the touch's delta position is sent, and BuggyTouch forwards it to the automaton
			// as a drag.
			lastCol.SendMessage("dragTouch3D", touch.deltaPosition, SendMessageOptions.DontRequireReceiver);
		}
	}
}
