/*
 * Enables the listed behaviours only while the drag animation's expanded flag equals
 * requireExpansion, rechecking on enable and on expansion changes, and switching them off on
 * disable or during an expansion drag.
 */
using UnityEngine;

public class ActivateInBook : MonoBehaviour
{
  public DragAnimation dragAnimation;
  public MonoBehaviour[] behaviours;

  public bool requireExpansion = true;

  protected bool actived()
  {
    return dragAnimation.expanded == requireExpansion;
  }

  protected void setup(bool enable)
  {
    foreach (var m in behaviours)
      m.enabled = enable;
  }

  void OnEnable()
  {
    setup(actived());
  }

  void OnDisable()
  {
    setup(false);
  }

  void draggedExpansion()
  {
    setup(false);
  }

  void changeExpansion()
  {
    setup(actived());
  }
}
