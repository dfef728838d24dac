/*
 * Links every ButtonRotationDrag under this object, including on itself, to the configured
 * rotation.
 */
using UnityEngine;

public class ButtonRotationOperation : GenerateChildrenOperation
{
	public ButtonRotation rotation;

	public override void operate()
	{
		var brs = GetComponentsInChildren<ButtonRotationDrag>();
		foreach(var br in brs)
		{
			br.rotation = rotation;
		}
	}
}
