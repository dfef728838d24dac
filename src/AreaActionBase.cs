/*
 * Base for area actions that AreaActionDispatcher on the same object selects by dragging type.
 */
using UnityEngine;

[RequireComponent(typeof(AreaActionDispatcher))]
public abstract class AreaActionBase : MonoBehaviour
{
    public bool activedArea = true;
    /// <summary>
    /// Overriding to true lets a disabled component still act.
    /// </summary>
    public virtual bool alwaysEnable { get { return false; } }

	public bool skipInEnumerations;
    public abstract InputHighlighterButton.DraggingType type { get; }
    public virtual void partialAct (bool highlight) {}
    public abstract void act();
}
