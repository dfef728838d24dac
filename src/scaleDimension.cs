/*
 * Changes one axis of the local scale once to fit the screen's aspect ratio, then disables itself.
 * The height-to-width ratio is compared with normalHeight/normalWidth, and skip and invert pick
 * the axis. When the ratio falls outside the optional minimum or maximum, it returns without
 * disabling, so it checks again every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class scaleDimension : MonoBehaviour 
{
	public enum Direction{Width= 0, Height= 1}
	public Direction direction= Direction.Height;
	public bool invert= false;
	public float normalWidth= 16;
	public float normalHeight= 9;
	
	public float minimumRatio= -1;
	public float maximumRatio= -1;

	public enum Skip{X= 0, Y= 1, Z= 2}
	public Skip skip = scaleDimension.Skip.Z;

	private void Update () 
	{
		float ratio= (float)Screen.height / (float)Screen.width;
		// A negative bound turns that check off, and both bounds default to -1.
		if (minimumRatio >= 0 && ratio < minimumRatio)
		{
			return;
		}
		if (maximumRatio >= 0 && ratio > maximumRatio)
		{
			return;
		}

		Vector3 newScale= transform.localScale;
		
		float target= normalHeight / normalWidth;
		// A 1080x1920 portrait screen gives 1.78/0.5625, about 3.16; a 1920x1080 screen gives 1,
		// which leaves the scale unchanged.
		float width= ratio / target;
		
		switch (direction)
		{
			case Direction.Width:
				switch(skip)
				{
				case Skip.X:
					if (!invert)
					{
						newScale.y/= width;
					}
					else
					{
						newScale.z/= width;
					}
					break;
				case Skip.Y:
					if (!invert)
					{
						newScale.x /= width;
					}
					else
					{
						newScale.z /= width;
					}
					break;
				default:
					if (!invert)
					{
						newScale.x /= width;
					}
					else
					{
						newScale.y /= width;
					}
					break;
				}
				break;
			case Direction.Height:
			default:
				switch(skip)
				{
				case Skip.X:
					if (!invert)
					{
						newScale.z *= width;
					}
					else
					{
						newScale.y *= width;
					}
					break;
				// With Y or Z skipped, Height ignores the screen ratio and multiplies one scale
				// axis by another.
				case Skip.Y:
					if (!invert)
					{
						newScale.z *= newScale.x;
					}
					else
					{
						newScale.x *= newScale.z;
					}
					break;
				default:
					if (!invert)
					{
						newScale.y *= newScale.x;
					}
					else
					{
						newScale.x *= newScale.y;
					}
					break;
				}
				break;
		}
		
		transform.localScale= newScale;
		
		// The scaling compounds, so each time the component is enabled again it scales once more.
		enabled= false;
	}
}
