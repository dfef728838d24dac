/*
 * Starts a game in a slot instead of placing an object. On drop, the game at the viewer's central
 * item is initialised and optionally forwarded to a placement slot, then started. removeObject
 * stops the game and drops the forwarding link. The drag type depends on forRoom.
 */
using UnityEngine;

[RequireComponent(typeof(AreaSelector))]
[RequireComponent(typeof(DropAreaCollider))]
public class SlotPositioningGames : AreaActionBase
{
	public ObjectViewer viewer;
	[HideInInspector]
	public Game game;
	public bool forRoom;
	public string roomDataString = "room";
	public SlotPositioning slotPositioningRoute;
	protected SwapScene scene;

	protected void Awake()
	{
		scene = SwapScene.GetScene(transform);
	}
	public override InputHighlighterButton.DraggingType type
	{
		get
		{
			if (forRoom) return InputHighlighterButton.DraggingType.SlotRoom;
			return InputHighlighterButton.DraggingType.SlotAccessories;
		}
	}
	/// <summary>
	/// Order matters: init runs before the routed placement and the insert attempt, and start runs
	/// last.
	/// </summary>
	public override void act()
	{
		var list = viewer.GetComponent<ReorderableListBoxCollider>().list;
		game = list[viewer.centralObject].GetComponent<Game>();
		game.init(this);
		// The routed slot gets the drop once. The link is cleared below, so later drops and
		// highlights are not forwarded.
		if (slotPositioningRoute != null) slotPositioningRoute.act();
		var info = game.GetComponent<ObjectViewerInfo>();
		// Calls tryInsert with false on the game's info, when that info exists.
		if (info != null) info.tryInsert(false);
		slotPositioningRoute = null;
		game.start(this);
	}
	public override void partialAct(bool highlight)
	{
		if (slotPositioningRoute != null) slotPositioningRoute.partialAct(highlight);
	}
	/// <summary>
	/// Expects act to have run first, since game is assigned there.
	/// </summary>
	public void removeObject()
	{
		slotPositioningRoute = null;
		game.stop(this);
	}
}
