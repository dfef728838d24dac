/*
 * Sequence step that waits until the camera has been moved as requested, then disables the camera
 * rotation component. Each frame it reads the local rotation as signed angles and checks the
 * chosen direction against fractions of the rotation limits. All instead adds up rotation and zoom
 * change between frames until the total reaches minMovements.
 */
using UnityEngine;
using System.Collections;

public class SequenceWaitCameraMovements : SequenceAction {
	public enum Direction { Up, Down, Left, Right, ZoomIn, All }
	public CameraRotation movements;
	public Direction direction;
	public float min = 0.6f;
	public float max = 0.8f;
	public float fovIn = 42f;
	public float minMovements = 180f;
	public float zoomWeight = 1f;

	public override IEnumerator act(SwapScene scene) {
		// Zoom is permitted only for ZoomIn; other directions leave permitZoom unchanged.
		if (direction == Direction.ZoomIn)
			movements.permitZoom = true;
		Quaternion oldRotation = movements.GetComponent<Camera> ().transform.localRotation;
		float oldZoom = movements.fovCamera.fieldOfView;
		float currentMovement = 0f;
		yield return null;
		while (true) {
			
			Quaternion currentRotation = movements.GetComponent<Camera> ().transform.localRotation;
			// eulerAngles range from 0 to 360; values above 180 become negative, so 350 becomes
			// -10.
			float eulerX = currentRotation.eulerAngles.x;
			if (eulerX > 180)
				eulerX -= 360;
			float eulerY = currentRotation.eulerAngles.y;
			if (eulerY > 180)
				eulerY -= 360;
			bool end = false;
			switch (direction) {
			// Up example: with maxVertical 30, maxHorizontal 40 and the defaults, it needs a yaw
			// within 24 either way and a pitch of -24 or less.
			case Direction.Up:
				if (Mathf.Abs (eulerY) <= movements.maxHorizontal * min && eulerX <= -max * movements.maxVertical)
					end = true;
				break;
			case Direction.Down:
				if (Mathf.Abs (eulerY) <= movements.maxHorizontal * min && eulerX >= max * movements.maxVertical)
					end = true;
				break;
			case Direction.Left:
				if (Mathf.Abs (eulerX) <= movements.maxVertical * min && eulerY <= -max * movements.maxHorizontal)
					end = true;
				break;
			case Direction.Right:
				if (Mathf.Abs (eulerX) <= movements.maxVertical * min && eulerY >= max * movements.maxHorizontal)
					end = true;
				break;
			case Direction.ZoomIn:
				if (Mathf.Abs (eulerX) <= movements.maxVertical * min && Mathf.Abs (eulerY) <= movements.maxHorizontal * min
				    && fovIn >= movements.fovCamera.fieldOfView)
					end = true;
				break;
			case Direction.All:
				currentMovement += Mathf.Abs (Quaternion.Angle (movements.GetComponent<Camera> ().transform.localRotation, oldRotation));
				// Zoom change is signed: zooming out (a larger field of view) raises the total and
				// zooming in lowers it, while rotation always raises it.
				currentMovement += movements.fovCamera.fieldOfView - oldZoom;
				if (currentMovement >= minMovements)
					end = true;
				break;
			}
			if (end)
				break;
			// Baselines move every frame, so All measures accumulated per-frame change, not the
			// distance from the start.
			oldRotation = movements.GetComponent<Camera> ().transform.localRotation;
			oldZoom = movements.fovCamera.fieldOfView;
			yield return null;
		}
		movements.enabled = false;
	}
}
