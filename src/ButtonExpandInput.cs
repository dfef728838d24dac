/*
 * Turns a MyButton into an expand and collapse toggle. A finished touch or drag flips expanded,
 * updates mainBar's button visibility and animates bar. The icon reads pressed while held over a
 * collapsed button and settles to match expanded afterwards.
 */
using UnityEngine;

[RequireComponent (typeof (MyButton))]
public class ButtonExpandInput : InputControllerArea {
    public bool expanded;

    protected MyButton button;
    public BarDragInfo bar;
    public BarDragInfo mainBar;

    protected void Awake() {
        base.Awake();
        button = GetComponent<MyButton>();
        _filter = InputTypes.Drags | InputTypes.Touches | InputTypes.Utilities | InputTypes.TouchEvent;
        button.pressIcon(expanded);
        // Puts bar at its end position (1 expanded, 0 collapsed) without animating.
        bar.setupPositions(expanded ? 1 : 0);
        mainBar.setAllButtonsHidden(button, expanded);
    }
    protected override bool inArea(Vector2 point) {
        return button.area.Contains(point);
    }
    /// <summary>
    /// The XOR makes the icon show the opposite of expanded while held; highlight(false) shows
    /// expanded itself.
    /// </summary>
    protected void highlight(bool selected = true) {
        button.pressIcon(selected ^ expanded);
    }
    protected void cancel() {
        highlight(false);
    }
    /// <summary>
    /// The highlight uses the old value, so after the flip the icon matches the new expanded state.
    /// </summary>
    protected void selection() {
        highlight();
        expanded = !expanded;
        mainBar.setAllButtonsHidden(button, expanded);
        bar.animate(!expanded);
    }
    protected override int? touch(InputTypes.TouchInfo info, bool end) {
        if (!end) {
            highlight();
        }
        if (end) {
            selection();
        }
        return 0;
    }
    protected override int? unacceptedAction(int type, object info, bool end) {
        cancel();
        return null;
    }
    protected override int? drag(InputTypes.DragInfo info, bool end) {
        // Once toExtern is set, the press is cancelled instead of completed.
        if (toExtern) {
            cancel();
            return 0;
        }
        highlight();
        if (end) {
            selection();
        }
        return 0;
    }
}
