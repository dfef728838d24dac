using UnityEngine;

/// <summary>
/// Forwards 3D touch messages sent by name from SelsaNiaTouch3D to the buggy's automata.
/// </summary>
public class BuggyTouch : MonoBehaviour
{
	public OpenBuggy buggy;
	
	private void touch3D(SelsaNiaTouch3D.Touch3DType touch)
	{
		buggy.automata.touched(touch, transform);
	}
	
	private void dragTouch3D(Vector2 deltaPosition)
	{
		buggy.automata.drag(deltaPosition, false);
	}
	
	private void releaseTouch3D()
	{
		buggy.automata.stopDrag();
	}
}
