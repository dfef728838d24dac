using UnityEngine;

/// <summary>
/// Added by SlotPositioning to an object it places: connectedObject is the catalogue entry the
/// object came from, and the object stays selected until the slot removes it.
/// </summary>
public class ConnectedObject : MonoBehaviour
{
	public GameObject connectedObject;
	protected bool isSelected;

	public void selected(bool s)
	{
		isSelected = s;
	}

	public void unselected()
	{
		selected(false);
	}
}
