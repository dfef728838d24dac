/*
 * Turns vertical drag and swipe gestures into expansion changes on the BarDragInfo of the same
 * object. While dragging, expansion is set from the value saved at drag start and the vertical
 * delta; on release the bar animates to whichever end the thresholds pick. A downward swipe
 * contracts and any other direction expands.
 */
using UnityEngine;

[RequireComponent (typeof(BarDragInfo))]
public class BarDragInput : MonoBehaviour, DragGesture.IDragGesture, SwipeGesture.ISwipeGesture {

	public bool animateWithSpeed = false;
	protected BarDragInfo bar;
	protected float expansion;
	public float dragPower = 1.2f, minimumTresholdInContraction = 0.5f, minimumTresholdInExpansion = 0.2f;
	
	void DragGesture.IDragGesture.drag ( DragGesture.DragInfo info ) {
		if ( info.start ) {
			expansion = bar.expansion;
		}
		// Example: start 1, delta.y of a quarter of the screen height, dragPower 1.2 gives 1 - 0.3
		// = 0.7.
		float postExpansion = Mathf.Clamp (expansion - ( info.delta.y / Screen.height * dragPower ), 0, 1 );
		bar.setupPositions( postExpansion );
		// A bar that started open contracts once it has lost at least 0.5; one that started below
		// half stays contracting unless it reaches 0.2.
		bool doContract = expansion < 0.5;
		if (!doContract && 1 - postExpansion >= minimumTresholdInContraction ) doContract = true;
		else if ( doContract && postExpansion >= minimumTresholdInExpansion ) doContract = false;
		if (  info.stop ) {
			bar.animate(doContract);
		}
	}
	
	void SwipeGesture.ISwipeGesture.swipe ( Vector2 direction ) {
		bool doContract = false;
		if ( direction.y < 0 ) doContract = true;
		bar.animate(doContract);
	}

	protected void Start () {
		bar = GetComponent<BarDragInfo>();
	}
}
