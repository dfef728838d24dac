/*
 * Acts as a drag target that moves this object through a DraggableObjectManager, keeping the
 * offset between finger and object so the object does not jump under the finger.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DraggableObject : MonoBehaviour, DragGesture.IDragGesture {

	public bool getManager;
	public GameObject target;
	public int maximumNumber = 3;

	public new BoxCollider collider { get; protected set; }

	protected DraggableObjectManager manager;
	protected Vector2 correction;

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		if(info.start)
		{
			// Screen-space offset from the object's projected position to the touch, for example
			// touch (110,60) over an object at (100,50) gives (10,10), later subtracted from every
			// drag position.
			correction = manager.correction(this, info.startPos);
		}
		manager.move(this, info.endPos - correction, this);
	}

	protected void Awake()
	{
		setup(getManager ? GetComponentInParent<DraggableObjectManager>() : null);
	}

	public void setup(DraggableObjectManager m)
	{
		collider = GetComponent<BoxCollider>();
		manager = m;
	}
}
