/*
 * Runs a panel of icons: it scales icon sizes to the screen, builds the multitouch bank,
 * auto-hides the draggable view after idle time and tracks which icon is selected. Awake resizes
 * and wires the touch components together before applying any preset selection. Update counts idle
 * time only while the state machine is Draggable, no icon action is running and no icon is
 * partially active. doAction turns successful drops into selection changes. DraggableSize and
 * SeparatorSpace give the layout lengths that ExpandibleIcon.refreshSize reads.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SelsaNiaBasicTouches), typeof(SelsaNiaBasicEvents), typeof(DraggableInputStateMachine))]
public class IconPannel : MonoBehaviour{

    /// <summary>
    /// The icon size x.
    /// </summary>
    public float IconSizeX;
    /// <summary>
    /// The icon size y.
    /// </summary>
    public float IconSizeY;

    [HideInInspector]
    public DraggableInputStateMachine sm;

    [HideInInspector]
    public SelsaNiaBasicTouches inputBank;
    [HideInInspector]
    public SelsaNiaBasicEvents basicBank;
    [HideInInspector]
    public SelsaNiaMultitouch multiTouchBank;
    [HideInInspector]
    public ArrayList banks;

    public float hiddenTime;
    public float hiddenTimeAfterAction;
    public Icon selectedIcon;

    [HideInInspector]
    public bool afterAction;

    protected float timeStart;

    public bool resizeDimensions;
    public Vector2 baseResolution;
    public Vector2 minSize;
    public Vector2 maxSize;

    
	// Use this for initialization
    protected void Awake () 
    {
        sm = GetComponent<DraggableInputStateMachine>();
        if (resizeDimensions)
        {
            // The smaller ratio keeps icons fitting both dimensions. Example: base 1024x768 on
            // 2048x1536 gives 2, so an IconSizeX of 64 becomes 128 before clamping and rounding to
            // whole pixels.
            float rapport = Mathf.Min(Screen.width / baseResolution.x, Screen.height / baseResolution.y);
            IconSizeX = Mathf.Round(Mathf.Clamp(rapport * IconSizeX, minSize.x, maxSize.x));
            IconSizeY = Mathf.Round(Mathf.Clamp(rapport * IconSizeY, minSize.y, maxSize.y));
            sm.leftSpace *= rapport;
        }
    

        Input.multiTouchEnabled = true;
        inputBank = GetComponent<SelsaNiaBasicTouches>();
        basicBank = GetComponent<SelsaNiaBasicEvents>();
        // The multitouch bank reads from both the basic touch bank and the event bank of this
        // object.
        multiTouchBank = new SelsaNiaMultitouch(inputBank, basicBank, true);
        ArrayList bankList = new ArrayList();
        bankList.Add(inputBank);
        bankList.Add(basicBank);
        bankList.Add(multiTouchBank);        
        timeStart = Time.time;
        afterAction = false;
        // A preset selection is applied as though it were chosen, and that icon gets a
        // FirstSelectionAction.
        if (selectedIcon != null)
        {
            changeSelection(selectedIcon);
            selectedIcon.doAction(new Icon.FirstSelectionAction(selectedIcon));
        }
	}

    protected void Update()
    {
        DraggableInputStateMachine.DraggableInputAutomata.Draggable draggable;
        draggable = sm.automata.currentState as DraggableInputStateMachine.DraggableInputAutomata.Draggable;  
        // The idle timer restarts whenever the view is not Draggable or an icon action is running,
        // so only idle time spent in Draggable counts.
        if (draggable == null || sm.iconAction)
        {            
            timeStart = Time.time;
            return;            
        }
        foreach(Icon icon in sm.icons)
        {
            if(icon.partiallyActive)
            {
                timeStart = Time.time;
                return;
            }

        }
        float hideTime = hiddenTime;
        if(afterAction)
        {
            hideTime = hiddenTimeAfterAction;
        }
        // A negative delay turns auto-hide off; the shorter delay after an action applies once and
        // is then cleared.
        if (hideTime >= 0 && Time.time - timeStart >= hideTime)
        {
            draggable.hideAct();
            afterAction = false;
        }
    }

    public void doAction(Icon.Action action)
    {
        // Only drag actions are handled; a drag with a drop area selects the dragged icon, and one
        // without an area marks the current selection as selected and dimmed again.
        DraggableIcon.DragAction dragAction = action as DraggableIcon.DragAction;
        if (dragAction != null)
        {
            if (dragAction.area != null)
            {
                afterAction = true;
                changeSelection(dragAction.icon);
            }else if(selectedIcon != null)
            {
                selectedIcon.selectIcon();
                selectedIcon.setTransparency(.2f, 0, true);
            }
        }
        
    }

    public bool isEnabled()
    {
        return multiTouchBank.isEnabled();
    }

    public virtual void enable(bool e)
    {
        multiTouchBank.enable(e);
    }

    public void disable()
    {
        multiTouchBank.disable();
    }

    public void changeSelection(Icon icon)
    {        
        if (selectedIcon != null)
        {
            selectedIcon.exitAction();
            selectedIcon.deselectIcon();
            // The old selection goes back to full opacity unless some other sibling, neither the
            // old nor the new icon, is still active.
            bool standard = true;
            foreach (Transform child in selectedIcon.transform.parent)
            {
                Icon sibling = child.GetComponent<Icon>();
                if (sibling != null && sibling.isActive() && sibling != selectedIcon && sibling != icon)
                {
                    standard = false;
                    break;
                }
            }
            if (standard)
            {
                selectedIcon.setTransparency(1, 0, true);
            }
        }
        
        if (icon != null)
        {
            // The new selection is dimmed and disabled, and the previous one re-enabled, so the
            // selected icon cannot be tapped again; passing null just clears the selection.
            icon.setTransparency(.2f, 0, true);    
            if (icon.isEnabled())
            {
                icon.disable();
                if (selectedIcon != null)
                {
                    selectedIcon.enable();
                }
            }
            icon.selectIcon();
        }
        selectedIcon = icon;
    }

    /// <summary>
    /// Gets the size of the icons.
    /// </summary>
    /// <returns>The size.</returns>
    /// <param name="n">The number of icons.</param>
    public float DraggableSize(int n)
    {
        sm = GetComponent<DraggableInputStateMachine>();
        float scale = sm.horizontal ? transform.lossyScale.x : transform.lossyScale.y;
        // The share n/iconsPerColumn of the column length, scaled along the orientation. Example:
        // n 2, 4 icons, length 0.8, scale 1 gives 0.4.
        return ((float)n / (float)sm.iconsPerColumn) * sm.lenghtColumn * scale;
    }

    /// <summary>
    /// Gets the space between two consecutive children.
    /// </summary>
    /// <returns>The space.</returns>
    public float SeparatorSpace()
    {
        sm = GetComponent<DraggableInputStateMachine>();
        float size = sm.horizontal ? IconSizeX : IconSizeY;
        float screensize = sm.horizontal ? Screen.width : Screen.height;
        float scale = sm.horizontal ? transform.lossyScale.x : transform.lossyScale.y;
        // One slot length minus one icon's normalized size. Example: length 0.8, 4 icons,
        // IconSizeY 100, height 1000 gives (0.2 - 0.1) * scale.
        return ((sm.lenghtColumn / (float)sm.iconsPerColumn) - size / screensize) * scale;
    }
}
