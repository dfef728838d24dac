/*
 * Drags an object over a baby area and reports a drop there. When a drag starts it saves the home
 * position, scale and layer, shrinks the object, switches its layer and hides disableObjects.
 * While dragging it follows the finger and tells the dispatcher to select or deselect the baby
 * area as the pointer enters or leaves. On release it restores everything and, if an earlier
 * update left baby set, broadcasts draggedObject to the receiver.
 */
using UnityEngine;

public class ChildAnimationOnDragGeneric : MonoBehaviour, DragGesture.IDragGesture {
	public DropArea babyArea;
	public Transform child;
	public Camera dragCamera;
	public float targetSize = 0.2f;
	public float targetDepth;
	public AreaSelector dispatcher;

	public GameObject receiver;

	public GameObject[] disableObjects;

	CharacterBase characterBase;
	string anim;
	Vector3 position;
	Vector3 screenPosition;
	Vector3 size;

	[HideInInspector]
	public bool started = false;
	[HideInInspector]
	public bool inDrop = false;
	public int layer = 5;

	int currentLevel;
	
	public Transform babyTransform;
	bool baby;

	Vector2 currentPosition;

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if (info.start) {
			this.started = true;
			this.inDrop = false;
			this.baby = false;

			this.position = this.transform.position;
			this.size = this.transform.localScale;

			// Saved on every start, so this replaces the value captured in Awake.
			this.originalLayer = this.gameObject.layer;

			this.gameObject.layer = this.layer;
			
			this.screenPosition = this.dragCamera.WorldToScreenPoint(this.position);
			
			this.transform.localScale *= this.targetSize;

			this.gameObject.layer = this.layer;

			foreach (var go in this.disableObjects) {
				go.SetActive(false);
			}
		}

		if (!this.started) {
			return;
		}

		// Recomputed on every update; currentPosition keeps the last point that was inside the
		// area.
		this.inDrop = babyArea.drop(info.endPos);
		if (this.inDrop) {
			currentPosition = info.endPos;
		}

		if (info.stop) {
			this.stop();

			this.gameObject.layer = this.originalLayer;
			
			foreach (var go in this.disableObjects) {
				go.SetActive(true);
			}
			return;
		}
		
		var newPosition = this.screenPosition + (Vector3)info.delta;
		newPosition.z = this.targetDepth;
		var worldPosition = this.dragCamera.ScreenToWorldPoint(newPosition);
		this.transform.position = worldPosition;

		// The dispatcher is notified only when the inside or outside state flips.
		if (!this.baby && this.inDrop) {
			this.baby = true;
			this.dispatcher.selectArea(true, this.babyTransform);
		} else if (this.baby && !this.inDrop) {
			this.baby = false;
			this.dispatcher.selectArea(false, this.babyTransform);
		}

	}

	int originalLayer = 0;

	void Awake() {
		this.originalLayer = this.gameObject.layer;
	}

	/// <summary>
	/// A missing receiver falls back to this object, and that choice is stored.
	/// </summary>
	void doAction() {
		this.gameObject.layer = this.originalLayer;
		
		if (receiver == null) {
			receiver = this.gameObject;
		}

		if (this.baby) {
			receiver.BroadcastMessage("draggedObject", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The started guard makes repeated calls do nothing; otherwise the area is deselected whether
	/// or not the drop hit.
	/// </summary>
	void stop(bool goBack = false) {
		if (!this.started) {
			return;
		}
		this.started = false;

		this.transform.position = this.position;
		this.transform.localScale = this.size;

		this.dispatcher.selectArea(false, this.babyTransform);

		this.doAction();
	}
}
