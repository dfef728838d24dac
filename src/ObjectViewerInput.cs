/*
 * Turns drag, swipe, touch and two-finger callbacks into changes to the ObjectViewer's central
 * object, or into panning of moveWithDrag. A one-finger drag either pans moveWithDrag inside
 * margins set by how much movingBox has grown, or rotates the central object from the rotation
 * captured when the drag started. A pinch scales the central object from the scale captured when
 * it started. The result is clamped between baseZoom and baseZoom * maxZoom, so setZoom must run
 * first, since baseSize starts at zero. blocked stops touch, swipe, rotation and zoom, but not
 * panning.
 */
using UnityEngine;

/// <summary>
/// Sistema di intercettazione degli input utente che permettono di cambiare le proporzioni o la posizione dell'oggetto mostrato dall'ObjectViewer in quel momento.
/// </summary>
public class ObjectViewerInput : MonoBehaviour, DragGesture.IDragGesture, SwipeGesture.ISwipeGesture, TouchGesture.ITouchGesture, TwoFingersGestures.ITwoFingersGestures
{
	#region public info
	public ObjectViewer viewer;
	public bool blocked = true;
	public float horizontalDragPower = 0.01f, verticalDragPower = 0.01f;
	public bool permitOnlyOneSwipe = false, hideObjectsAfterSwipe = false, hideAllAfterSwipe = false, swipeLeftOnly = false;
	public float zoomPower = 1;
	public float maxZoom = 60;
	public float maximumSwipeTime = 0.5f, minimumSwipeDotProduct = 0.8f, minimumSwipeDrag = 0.4f;
	public float swipeTime = 1.0f;
	public bool swipeEnabled = true;
	public bool playAudioInContraction = true;
	public Transform moveWithDrag;
	public Camera moveCamera;
	public BoxCollider movingBox;
	#endregion
	#region private info
	protected Vector3 currentPosition;
	protected Quaternion currentRotation;
	protected float currentZoom;
	protected float baseZoom;
	protected bool inSwipe;

	protected Vector3 baseSize;
	protected float baseSizeX;
	protected float baseSizeY;
	protected float baseSizeMove;
	#endregion
    #region ITouchGesture implementation
	void TouchGesture.ITouchGesture.act()
	{
		if (blocked)
			return;
		
		if (GetComponent<AudioSource>() && playAudioInContraction)
			GetComponent<AudioSource>().Play();
		
		viewer.retract();
		viewer.draggableStatus = true;
	}
	#endregion
	#region ISwipeGesture implementation

	void SwipeGesture.ISwipeGesture.swipe(Vector2 direction)
	{
		if (blocked)
			return;
            if (viewer.onlyOne)
                return;
        if (hideAllAfterSwipe)
			viewer.deactivateAll();

		if (hideObjectsAfterSwipe)
			viewer.showOtherObjects = false;

		var dot = Vector2.Dot(direction, Vector2.right); // asse orizzontale
		// A dot product below the threshold counts as a "right" swipe, which is then sent to the
		// viewer as Swipe.Left.
		var right = dot < minimumSwipeDotProduct;

		// With swipeLeftOnly set, only swipes with a dot product below the threshold get through.
		if (!right && swipeLeftOnly)
			return;

		viewer.swipe(right ? ObjectViewer.Swipe.Left : ObjectViewer.Swipe.Right, swipeTime);
	}
	#endregion
	#region IDragGesture implementation
	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		if (moveWithDrag != null)
		{
			// The box size is recorded on first use, while baseSizeX is still 0. A margin is its
			// later growth divided by the lossyScale magnitude: extents.x going from 1 to 1.5 with
			// magnitude 2 gives a margin of 0.25.
			if (baseSizeX == 0)
			{
				baseSizeX = movingBox.bounds.extents.x;
				baseSizeY = movingBox.bounds.extents.y;
				baseSizeMove = movingBox.transform.lossyScale.magnitude;
			}

			if (info.start)
			{
				// Each later event adds the whole offset since the start to this base, so the
				// offsets never build up.
				currentPosition = moveWithDrag.position;
			}
			Vector3 start = (Vector3)info.startPos;
			Vector3 stop = (Vector3)info.endPos;

			float xMargin = (movingBox.bounds.extents.x - baseSizeX) / baseSizeMove;
			float yMargin = (movingBox.bounds.extents.y - baseSizeY) / baseSizeMove;
			// ScreenToWorldPoint reads z as the distance from the camera, and both points share
			// it, so their difference is a pan in one plane.
			start.z = stop.z = moveWithDrag.position.z;
			var startWorld = moveCamera.ScreenToWorldPoint(start);
			var stopWorld = moveCamera.ScreenToWorldPoint(stop);

			Vector2 delta = stopWorld - startWorld;

			moveWithDrag.position = currentPosition + (Vector3)delta;
            Vector3 pos = moveWithDrag.localPosition;
			// The clamp is done in local space, so the object can move at most one margin away
			// from its parent's origin.
			pos.x = Mathf.Clamp(pos.x, -xMargin, xMargin);
			pos.y = Mathf.Clamp(pos.y, -yMargin, yMargin);
			moveWithDrag.localPosition = pos;

			return;
		}

		var list = viewer.objectsToExpand.list;

		if (info.start)
		{
			// Each rotation is applied on top of this start rotation, so it always follows the
			// total drag delta.
			currentRotation = list[viewer.centralObject].transform.localRotation;
			inSwipe = swipeEnabled;
		}

		if (blocked)
			return;
		
		float y = info.delta.y * verticalDragPower;
		// A horizontal delta of 100 with power 0.01 rotates by -1 degree around Y, and a vertical
		// delta rotates around X.
		float x = info.delta.x * horizontalDragPower;

		list[viewer.centralObject].transform.localRotation = // turnover YaxisToZaxis * turnover ZaxisToYaxis
			Quaternion.Euler(y, 0, 0) * Quaternion.Euler(0, -x, 0) * currentRotation;
	}
	protected void OnEnable()
	{
		if (moveWithDrag != null)
		{
			moveWithDrag.localPosition = Vector3.zero;
		}
	}
	#endregion

	#region ITwoFingersGestures implementation
	void TwoFingersGestures.ITwoFingersGestures.rotoScale(TwoFingersGestures.RotoScaleInfo info)
	{
        if (movingBox != null)
		if (baseSizeX == 0)
		{
			baseSizeX = movingBox.bounds.extents.x;
			baseSizeY = movingBox.bounds.extents.y;
			baseSizeMove = movingBox.transform.lossyScale.magnitude;
		}

		var list = viewer.objectsToExpand.list;

		if (info.start)
		{
			currentZoom = list[viewer.centralObject].transform.localScale.magnitude;
		}

		if (blocked)
			return;

		/* ZOOM */

		float delta = (info.deltaSize - 1) / zoomPower + 1;
		// Pinching in is softened and pinching out is boosted: with zoomPower 2, a deltaSize of
		// 0.8 gives 0.9 and 1.2 gives 1.4.
		if (info.deltaSize > 1)
		{
			delta = (info.deltaSize - 1) * zoomPower + 1;
		}

		float zoom = currentZoom * delta;
		// baseSize is a unit vector, so the object keeps its proportions and its scale magnitude
		// equals the clamped zoom.
		list[viewer.centralObject].transform.localScale = baseSize * Mathf.Clamp(zoom, baseZoom, baseZoom * maxZoom);

		if (moveWithDrag != null)
		{
			// Zooming changes movingBox, so the pan is clamped again to the new margins.
			float xMargin = (movingBox.bounds.extents.x - baseSizeX) / baseSizeMove;
			float yMargin = (movingBox.bounds.extents.y - baseSizeY) / baseSizeMove;
			Vector3 pos = moveWithDrag.localPosition;
			pos.x = Mathf.Clamp(pos.x, -xMargin, xMargin);
			pos.y = Mathf.Clamp(pos.y, -yMargin, yMargin);
			moveWithDrag.localPosition = pos;

			return;
		}
	}
    #endregion
    /// <summary>
    /// Stores the current scale magnitude as the lowest zoom, and its direction as the shape that
    /// later zooms keep.
    /// </summary>
    public void setZoom() {
        var list = viewer.objectsToExpand.list;
        baseZoom = list[viewer.centralObject].transform.localScale.magnitude;
        baseSize = list[viewer.centralObject].transform.localScale.normalized;
    }
}
