/*
 * Works like BarDragInput but also pauses the bar's auto-retract during a drag and resumes it on
 * release. Swipes map the other way round: an upward swipe contracts and any other direction
 * expands.
 */
using UnityEngine;

[RequireComponent (typeof(BarDragInfo))]
[RequireComponent (typeof(DropAreaRect))]
public class BarInput : MonoBehaviour, DragGesture.IDragGesture, SwipeGesture.ISwipeGesture {

	public bool animateWithSpeed = false;
	protected bool first = true;
	protected BarDragInfo bar;
	protected float expansion;
	public float dragPower = 1.2f, minimumTresholdInContraction = 0.5f, minimumTresholdInExpansion = 0.2f;
	
	void DragGesture.IDragGesture.drag ( DragGesture.DragInfo info ) {
		if ( info.start ) {
			// Pairs with the autoRetract at release so the indentation counter stays balanced.
			bar.stopAutoRetract();
			expansion = bar.expansion;
		}
		float postExpansion = Mathf.Clamp (expansion - ( info.delta.y / Screen.height * dragPower ), 0, 1 );
		bar.setupPositions( postExpansion );
		bool doContract = expansion < 0.5;
		if (!doContract && 1 - postExpansion >= minimumTresholdInContraction ) doContract = true;
		else if ( doContract && postExpansion >= minimumTresholdInExpansion ) doContract = false;
		if (  info.stop ) {
			// Balances the stop from drag start before the animation takes over the retract timer.
			bar.autoRetract();
			bar.animate(doContract);
		}
	}
	
	void SwipeGesture.ISwipeGesture.swipe ( Vector2 direction ) {
		bar.animate(direction.y > 0);
	}
	
	protected void Start () {
		bar = GetComponent<BarDragInfo>();
	}
}
