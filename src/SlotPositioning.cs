/*
 * Places a selected catalog item into a slot. A preview is shown while dragging, and it is
 * committed on drop. currentObject holds the instance shown now, whether preview or placed.
 * currentRealObject is set only after addObject commits it. Committing records the item with an
 * owner in room data, notifies listeners and hides companion objects. removeObject undoes all of
 * that. Linked slots toggle their colliders together through selected.
 */
using UnityEngine;

[RequireComponent(typeof(AreaSelector))]
[RequireComponent(typeof(DropAreaCollider))]
public class SlotPositioning : AreaActionBase
{
	protected DropArea mainCollider, secondaryCollider;
	public ObjectViewer viewer;
	public ButtonDragInput button;
	public BarDragInfo bar;
	public SlotPositioning[] otherSlots;
	protected Transform currentObject, currentRealObject;
	protected SwapScene scene;
	public bool playAnimation, automatic = true;
	public DropArea parentArea;
	protected string currentObjectName = string.Empty;
	public int newLayer = -1;
	public AudioSource positioning, removing;
	[HideInInspector]
	public AreaSelector area;
	public string roomDataString = "room";
	public ObjectOwnerCollection[] owners;
	protected ObjectOwner owner;
	protected int counter;
	protected RoomData roomData;
	[HideInInspector]
	public bool withObject;
	public InputHighlighterButton.DraggingType slot = InputHighlighterButton.DraggingType.SlotRoom;
	public bool withCollider = true;
	[HideInInspector]
	public Paperelle paperelle;
	public GameObject[] objectsToHide, extraReceivers;

	/// <summary>
	/// The secondary collider is the first child carrying a DropArea. If the hierarchy has no
	/// scene, the default scene from GetScene(null) is used.
	/// </summary>
	protected void Awake()
	{
		if (withCollider) mainCollider = GetComponent<DropAreaCollider>();
		foreach (Transform child in transform)
		{
			secondaryCollider = child.GetComponent<DropArea>();
			if (secondaryCollider != null) break;
		}
		area = GetComponent<AreaSelector>();
		owner = GetComponent<ObjectOwner>();
		scene = SwapScene.GetScene(transform) ?? SwapScene.GetScene(null);
		roomData = scene.data[roomDataString].data as RoomData;
	}

	/// <summary>
	/// Propagation passes fast=true, so linked slots do not echo the call back and recurse.
	/// </summary>
	public void selected(bool s, bool fast = false)
	{
		if (!fast) foreach (SlotPositioning slot in otherSlots) slot.selected(s, true);
		// The main drop collider is off while selected and on again when deselected.
		if (withCollider) mainCollider.enabled = !s;
		// The secondary collider is enabled only while an object is shown.
		if (secondaryCollider != null) secondaryCollider.enabled = currentObject != null;
	}
	public override InputHighlighterButton.DraggingType type
	{
		get
		{
			return slot;
		}
	}
	protected void changeObjects(bool remove = true)
	{
		foreach (GameObject go in objectsToHide) go.SetActive(!remove);
	}
	/// <summary>
	/// Shows the viewer's central item, or the given prefab, at this slot.
	/// </summary>
	protected void updateObject(bool highlight, ConnectedPrefab connected = null)
	{
		var list = viewer.GetComponent<ReorderableListBoxCollider>().list;
		var connectedObject = connected != null ? connected : list[viewer.centralObject].GetComponent<ConnectedPrefab>();
		var name = connectedObject.prefabName;
		// An empty prefabName falls back to the GameObject's name as identity.
		if (name == string.Empty) name = connectedObject.name;
		// A new instance is created only when the identity changes. Repeated previews of the same
		// item reuse the current instance.
		if (name != currentObjectName)
		{
			currentObjectName = name;
			var prefabObject = connectedObject.getPrefab();
			currentObject = prefabObject.transform;
			prefabObject.SetActive(true);
			area.target = currentObject;
			scene.destroyer.cleanMemory();
		}
		// Reparenting and resetting the transform snap the instance to the slot origin at unit
		// scale.
		currentObject.parent = transform;
		currentObject.localPosition = Vector3.zero;
		currentObject.localRotation = Quaternion.identity;
		currentObject.localScale = Vector3.one;
		changeObjects();
		if (paperelle != null)
		{
			Paperella p = currentObject.GetComponent<Paperella>();
			p.paperelle = paperelle;
		}
		// A negative newLayer leaves the layers unchanged.
		if (newLayer >= 0) foreach (Transform child in currentObject.GetComponentsInChildren<Transform>()) child.gameObject.layer = newLayer;
		area.selectArea(highlight, null);
	}
	/// <summary>
	/// Commits an item. Any earlier committed object is removed first.
	/// </summary>
	public void addObject(ConnectedPrefab connected = null)
	{
		// This returns early when only a preview exists. The preview then has the same identity
		// and is reused by updateObject instead of being created again.
		removeObject();
		// The placement sound is muted while room data is loading owners, so a restore stays
		// silent.
		if (positioning && !roomData.loadingOwners) positioning.Play();
		var list = viewer.GetComponent<ReorderableListBoxCollider>().list;
		var connectedObject = connected != null ? connected : list[viewer.centralObject].GetComponent<ConnectedPrefab>();
		updateObject(false, connected);
		var connectedObjectInstance = currentObject.gameObject.AddComponent<ConnectedObject>();
		connectedObjectInstance.connectedObject = connectedObject.gameObject;
		connectedObjectInstance.selected(true);
		// Receivers are told only after ConnectedObject has been added, so they can find the link.
		currentObject.gameObject.BroadcastMessage("instantiated", SendMessageOptions.DontRequireReceiver);
		foreach (GameObject obj in extraReceivers) obj.BroadcastMessage("objectAdded", currentObject, SendMessageOptions.DontRequireReceiver);
		var info = connectedObject.GetComponent<ObjectViewerInfo>();
		if (info != null)
		{
			// A layer from the item's info, when non-negative, overrides newLayer.
			if (info.layer >= 0) foreach (Transform child in currentObject.GetComponentsInChildren<Transform>()) child.gameObject.layer = info.layer;
			info.addObject();
			// Placing the item completes its objective only when that objective is the current
			// one.
			if (info.objective != null && info.objective.current) info.objective.done = true;
		}
		if (button != null) button.unselect();
		if (bar != null) bar.setActiveButton(null);
		if (parentArea) parentArea.rescan();
		if (playAnimation)
		{
			Animation arrowAnimation = currentObject.GetComponent<Animation>();
			if (arrowAnimation != null) arrowAnimation.Play();
		}
		SendMessageUpwards("rescanInputStack");
		selected(true);
		// The owner records the placed item, and room data is told which owner collections
		// changed.
		if (owner != null)
		{
			owner.owned = connectedObject.GetComponent<ObjectViewerInfo>();
			if (owners.Length > 0) roomData.changedOwners(owners);
		}
		changeObjects();
		// Only here does the instance count as committed.
		currentRealObject = currentObject;
	}
	/// <summary>
	/// When automatic is false, drops are ignored, and placement must be triggered through doAct.
	/// </summary>
	public override void act()
	{
		if (automatic) doAct();
	}
	public virtual void doAct() { addObject(); }
	public override void partialAct(bool highlight)
	{
		if (automatic) doPartialAct(highlight);
	}
	/// <summary>
	/// Losing the highlight drops the preview. Gaining it shows or refreshes the preview.
	/// </summary>
	public virtual void doPartialAct(bool highlight)
	{
		if (!highlight) removeObjectFast();
		else updateObject(highlight);
	}
	/// <summary>
	/// Undoes addObject. Without a committed object it does nothing.
	/// </summary>
	public void removeObject()
	{
		if (currentRealObject == null) return;
		withObject = false;
		if (removing) removing.Play();
		// Notifications go out before the instance is destroyed, so receivers can still inspect
		// it.
		currentRealObject.gameObject.BroadcastMessage("deleted", SendMessageOptions.DontRequireReceiver);
		this.BroadcastMessage("deleted", SendMessageOptions.DontRequireReceiver);
		ConnectedObject connectedObject = currentObject.GetComponent<ConnectedObject>();
		if (connectedObject != null) connectedObject.unselected();
		var info = connectedObject != null ? connectedObject.GetComponent<ObjectViewerInfo>() : null;
		if (info != null) info.removeObject();
		removeObjectFast();
		selected(false);
		if (owner != null)
		{
			owner.owned = null;
			DataField field = scene.data[roomDataString];
			// Creates empty room data when the field is unset, so the owner update has a target.
			if (field.data == null) field.data = new RoomData();
			if (owners.Length > 0)(field.data as RoomData).changedOwners(owners);
		}
		scene.destroyer.cleanMemory();
		// Clearing both references marks the slot empty for the next addObject.
		currentRealObject = currentObject = null;
		changeObjects(false);
	}
	/// <summary>
	/// Destroys the shown instance and clears the preview state, without owner or sound handling.
	/// </summary>
	protected void removeObjectFast()
	{
		// Re-enables this component and clears the area target before the instance goes away.
		enabled = true;
		area.target = null;
		ConnectedObject connectedObject = currentObject != null ? currentObject.GetComponent<ConnectedObject>() : null;
		if (connectedObject != null)
		{
			ObjectViewerInfo info = connectedObject.connectedObject.GetComponent<ObjectViewerInfo>();
			if (info != null) info.selected = false;
		}
		currentObjectName = string.Empty;
		if (currentObject != null) Destroy(currentObject.gameObject);
		currentObject = null;
		changeObjects(false);
	}
}
