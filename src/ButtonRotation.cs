/*
 * Turns a button into an on/off switch for a camera rotation mode that is tied to the back stack.
 * A click (action) enables rotation input or eases the camera back, and flips two behaviour groups
 * in opposite directions. A drag (doDragAction) presses the icon and zooms the camera while
 * rotation input stays forced off. Entering either path pushes this object onto the back stack
 * once, and the back callback resets the camera, clears the input flags and restores both
 * behaviour groups.
 */
using UnityEngine;

[RequireComponent(typeof(MyButton))]
public class ButtonRotation : AreaActionBase, IBackStack
{
	public CameraRotation cameraRotation;
	public MonoBehaviour[] behaviours;
	public MonoBehaviour[] negativeBehaviours;
	public ButtonInput input;

	protected MyButton button;
	protected BackStack backStack;

	public float resetTime = 1.0f;
	public float zoomTime = 1.0f;

	/// <summary>
	/// Undoes everything either entry path set: the camera eases back over resetTime, the clicked,
	/// pressed and skip flags are cleared, and the groups return to their released state
	/// (behaviours off, negativeBehaviours on).
	/// </summary>
	bool IBackStack.back() 
	{
		cameraRotation.resetRotation(resetTime);
		cameraRotation.forceDisable();
		input.clicked = false;
		button.pressIcon(false);
		button.pressed = false;
		cameraRotation.actived = false;
		input.skipNextDeselect = false;

		foreach (var m in behaviours)
      m.enabled = false;
    foreach (var m in negativeBehaviours)
      m.enabled = true;

		return true;
	}
  protected bool _inDragAction;
  protected bool _inClickAction;
	public bool inAction { get { return button.pressed; } }
	/// <summary>
	/// Both flags count only while the button is pressed, so a stale _inDragAction or
	/// _inClickAction reads false once the button is released.
	/// </summary>
	public bool inDragAction { get { return _inDragAction && inAction; } }
	public bool inClickAction { get { return _inClickAction && inAction; } }

	public override InputHighlighterButton.DraggingType type 
	{
		get { return InputHighlighterButton.DraggingType.Observe; }
	}

	protected void Start()
	{
		button = GetComponent<MyButton>();
	}

	public override void act()
	{
		action();
	}

	/// <summary>
	/// The back stack is looked up on first use. This object is pushed only on the change from
	/// inactive to active, so repeated presses never add duplicate entries.
	/// </summary>
	protected void normalizeAction()
	{
		if (backStack == null)
    backStack = BackStack.getBackStack();
  
		if (!cameraRotation.actived)
			backStack.addToStack(this);
		cameraRotation.actived = true;
	}

  public void action()
  {
  	// The stored value is the negation of the pressed state read at the moment of the call.
  	_inClickAction = !button.pressed;
  	normalizeAction();
  	// On release the camera eases back over resetTime and the entry is handed to goBack. On press,
  	// forceEnable switches rotation input on.
  	if (!button.pressed)
  		cameraRotation.resetRotation(resetTime);    
  	cameraRotation.skipEnabling = false;
    cameraRotation.enabled = button.pressed;
    if (button.pressed)
    	cameraRotation.forceEnable();
    else
    	backStack.goBack(this);

    foreach (var m in behaviours)
      m.enabled = button.pressed;
    foreach (var m in negativeBehaviours)
      m.enabled = ! button.pressed;
  }

	public void doDragAction()
	{
		_inClickAction = true;
		input.clicked = true;
    	button.pressIcon(true);
		input.skipNextDeselect = true;
		normalizeAction();
		// With skipEnabling set and forceDisable called, rotation input stays off while zoomBaby
		// animates over zoomTime.
		cameraRotation.skipEnabling = true;
    	cameraRotation.enabled = true;
    	cameraRotation.forceDisable();
    	cameraRotation.zoomBaby(zoomTime);
    	foreach (var m in behaviours)
      m.enabled = button.pressed;
    foreach (var m in negativeBehaviours)
      m.enabled = ! button.pressed;
	}

  protected void clickAction()
  {
    action();
  }

	/// <summary>
	/// backStack is assigned in normalizeAction, which is the only place here that sets actived to
	/// true. Guarding on actived therefore keeps goBack from running before the lookup.
	/// </summary>
	public void back()
	{
		if (cameraRotation.actived)
			backStack.goBack(this);
  }
}
