using UnityEngine;

/// <summary>
/// A numbered anchor for finding parts of prefabs at run time by id (for example 10 is the
/// diaper). referenced is the transform the anchor stands for, set in the inspector or by the
/// component that finds it (DropAreaBaby).
/// </summary>
public class Reference : MonoBehaviour
{
	public int reference;
	public Transform referenced;
}
