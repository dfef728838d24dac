/*
 * Lays out a bar of child MyButton items along one axis and moves it between contracted (expansion
 * 0) and expanded (1). setupPositions does the core work: every animation, drag and resize calls
 * it with an expansion value, and it places the buttons and, at full expansion, rebuilds the drop
 * rectangle. animate runs the doAnimation coroutine, which moves expansion linearly and can add
 * bounces, then notifies receiver and arms auto-retract. Button drag and click messages are
 * handled only on the main bar; all button state changes go through buttonSendMessage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BarDragInfo : MonoBehaviour {
	
	public enum Alignment { LeftOrUp, RightOrDown, Centered }
	
	public bool horizontal = false, inverse = false, reposition = true, skipInitialSpace = false, skipInitialInset = false, mainBar = false, bounchExpanding = true, bounchContracting = false;
	public Alignment alignment = Alignment.LeftOrUp;
	/// <summary>
	/// expansion holds the current 0..1 state written by setupPositions; the bounce settings are
	/// fractions of the travelled distance or multipliers of time.
	/// </summary>
	public float correctionStrength = 0.5f, spaceCorrectionStrength = 0f, expansion = 1, animationConstantTime = 0, expandedInitialSpace = 0f, expandedInitialInterSpace = 0f, animationLinearTime = 1, animationBounchMinHeight = 0.01f, animationBounchMaxHeight = 0.2f, animationBounchFalloff = 0.05f, animationBounchFalloffTime = 3f, animationMinTime = 0.001f, animationMaxTime = 2f, minimumTime = 0.0001f, autoRetractTime = 30f;
	protected float iconInterSpace = 0f, autoRetractTollerance = 0.1f;
	public int animationBounchMaxNumber = 10;
	protected Rect iconSize;
	public GameObject activeButton = null;
	/// <summary>
	/// Passed as the single object argument of StartCoroutine by animate.
	/// </summary>
	protected struct AnimationData {
		public bool contract;
		public Vector2? initialSpeed;
	}
	public DropArea dropArea;
	[HideInInspector] public Rect area;
	[HideInInspector] public MyButton[] buttons;
	protected bool awaked = false, allHidden = false, continueAutoRetract = false;
	/// <summary>
	/// autoRetractIndentation counts pending stop requests; a retract timer is armed only when
	/// autoRetract brings it down to zero or below.
	/// </summary>
	protected int iconNumber = 0, autoRetractIndentation = 0;
	protected MyButton hiddenException = null;
	public List<GameObject> disabledButtons;
	public MonoBehaviour receiver;
	public bool activeProcedure = false;
	public GUIInfo guiInfo;
	public Sequence sequence;
	public ButtonPositioning[] extraButtons;
	public int[] substituteButtonPositions;
	public TouchSpriteManager touchSpriteManager;
	
	public bool currentDragging { get; protected set; }
	
	public void startAutoRetract() {
		continueAutoRetract = true;
		autoRetract();
	}
	 
	public void stopAutoRetract() {
		// Each stop while auto-retract is on adds a level and the next autoRetract removes one, so
		// a stop/autoRetract pair leaves the count unchanged.
		if ( continueAutoRetract ) autoRetractIndentation++;
		CancelInvoke ( "doAutoRetract" );
	}
	public void autoRetract() {
		if ( !continueAutoRetract ) return;
		if ( autoRetractTime < 0 ) return;
		// With the default tolerance, a bar at expansion 0.9 or less counts as retracted: the
		// counter resets and no timer is set.
		if ( expansion <= 1 - autoRetractTollerance ) { autoRetractIndentation = 0; return; }
		CancelInvoke ( "doAutoRetract" );
		if ( --autoRetractIndentation <= 0 ) Invoke ( "doAutoRetract", autoRetractTime );
	}
	protected void doAutoRetract() {
		// A stop that arrives after scheduling raises the counter above zero, so the contraction
		// is skipped.
		if ( autoRetractIndentation <= 0 ) animate ( true );
	}
	
	/// <summary>
	/// Lays out at full expansion first so the extra buttons run setup against expanded positions,
	/// then restores the previous expansion. Before Awake, only forced calls do anything.
	/// </summary>
	protected void resetExpansion ( bool force = false ) {
		if ( !force && !awaked ) return;
	    float oldExpansion = expansion;
        setupPositions ( 1 );
		foreach ( ButtonPositioning button in extraButtons ) button.setup();
        setupPositions ( oldExpansion );
	}
	
	/// <summary>
	/// Gathers the MyButton components of direct children and sorts them by GameObject name; that
	/// order sets each button's slot in the layout.
	/// </summary>
	protected void Awake () {
		List<MyButton> buttonsList = new List<MyButton>();
		foreach ( Transform child in transform ) 
			buttonsList.AddRange ( child.GetComponents<MyButton>() );
		buttons = buttonsList.ToArray();
		Array.Sort( buttons, delegate (MyButton x, MyButton y) { return x.name.CompareTo (y.name); } );
		resetExpansion ( true );
		setupActives( true );
		awaked = true;
	}
	
	private void resizeIcon ( Rect size ) {
		iconSize = size;
		resetExpansion ( false );
	}
	
	private void resizeIconInterSpace ( float space ) {
		iconInterSpace = space;
		if ( awaked ) setupPositions ( expansion );
		resetExpansion ( false );
	}
	
	private void numberOfIcons ( float number ) {
		// Kept for the speed scaling in doAnimation; the int overload below only relays out.
		iconNumber = (int)number;
	}
	
	public void setAllButtonsHidden ( MyButton exception = null, bool hidden = false ) {
		hiddenException = exception;
		allHidden = hidden;
		setupActives ( false );
	}
	
	/// <summary>
	/// If not all hidden, disabled buttons and the active button are made inactive at once and the
	/// rest are activated. If all hidden, buttons other than hiddenException are deactivated only
	/// when activeProcedure is set.
	/// </summary>
	public void setupActives ( bool fast = true ) {
		if (!allHidden) {
			foreach ( MyButton button in buttons ) {
				bool dontSee = false;
				foreach ( GameObject o in disabledButtons ) if ( o == button.gameObject ) dontSee = true;
				if ( button.gameObject == activeButton ) dontSee = true;
				if ( !dontSee ) buttonSendMessage ( button, fast ? "fastSetActive" : "setActive" );
				else buttonSendMessage ( button, "fastSetInactive" );
			}
		} else {
			if ( activeProcedure ) foreach ( MyButton button in buttons ) { 
				if ( button != hiddenException ) buttonSendMessage ( button, fast ? "fastSetInactive" : "setInactive" ); 
			}
		}

	}
	
	public MyButton getActiveButton () {
		return activeButton == null ? null : activeButton.GetComponent<MyButton>();
	}
	
	public void setActiveButton( MyButton newButton ) {
		activeButton = null;
		if ( newButton != null ) activeButton = newButton.gameObject;
		setupActives( false );
	}
	
	/// <summary>
	/// Unity's SendMessage does not reach components on inactive objects, so an inactive button is
	/// switched on for the call and off again afterwards.
	/// </summary>
	protected void buttonSendMessage ( MyButton b, string function, object parameter = null ) {
		bool isActive = b.gameObject.activeSelf;
		if ( !isActive ) b.gameObject.SetActive ( true );
		
		b.SendMessage ( function, parameter, SendMessageOptions.DontRequireReceiver );
		
		if ( !isActive ) b.gameObject.SetActive ( false );
	}
	
	protected void resizeTouchSizeIcon ( Rect rect ) {
    	resetExpansion ( false );
    }
	
	protected void numberOfIcons ( int number ) {
		resetExpansion ( false );
	}

	public void setupPositions ( float resize = 1 ) {
		if ( !reposition ) return;
		// parity is -1 when horizontal equals inverse, so a vertical non-inverse bar or a
		// horizontal inverse bar is laid out toward negative coordinates.
		int parity = horizontal == inverse ? -1 : 1;
		float hideOffset = ( iconInterSpace / 2f - ( horizontal ? iconSize.y : iconSize.x ) );
		expansion = Mathf.Clamp( resize, 0, 1 );
		foreach ( ButtonPositioning button in extraButtons ) button.expansion ( resize );
		float ownPosition;
		switch ( alignment ) {
			case Alignment.LeftOrUp:
				ownPosition = hideOffset;
				break;
			case Alignment.RightOrDown:
				ownPosition = -hideOffset;
				break;
			default:
				ownPosition = 0;
				break;
		}
		float myy = 0, firsty = 0;
		for ( int i = 0; i < buttons.Length; i++ ) {
			// The last substituteButtonPositions.Length buttons take their slot from that array.
			// With 5 buttons and 2 substitutes, i=3 gives index 0 and
			// n=substituteButtonPositions[0].
			int index = i - ( buttons.Length - substituteButtonPositions.Length );
			int n = ( index < 0 ? i  : substituteButtonPositions [index] );
			float skipEffect = ( horizontal ? iconSize.height : iconSize.width );
		
			float distributionIndex = n + ( skipInitialSpace ? 0 : 0.5f );
			float distributionOffset = n + ( skipInitialInset ? 0 : 0.5f );
			
			// Example with skipEffect 100, spacing 10, n=2, no skips, no extra initial space and
			// expansion 1: (100*2.5+10*2.5)*1 = 275, and the correction is 0. At expansion 0 every
			// button sits at -innerCorrection (-50 with correctionStrength 0.5), stacked at one
			// point.
			float innerCorrection = ( skipEffect * correctionStrength + iconInterSpace * spaceCorrectionStrength ) * ( 1 - expansion );
			myy = Mathf.Round ( ( skipEffect * distributionOffset + iconInterSpace * distributionIndex ) * expansion 
			- innerCorrection
			+ ( skipEffect * expandedInitialSpace * expansion )
			+ ( iconInterSpace * expandedInitialInterSpace * expansion )
			);
			if ( parity == -1 ) myy = -myy;
			// firsty (slot 0) and the final myy (last loop button) are taken as the two ends of
			// the drop area; min and max below order them.
			if ( n == 0 ) firsty = myy;
			buttons[i].localPosition = new Vector3(
				horizontal ? myy : ownPosition,
				horizontal ? ownPosition : myy,
				buttons[i].localPosition.z
			);
			buttons[i].show( expansion > 0 );
		}
		
		// The drop area is rebuilt only at full expansion, so partial states keep the last
		// full-size rectangle.
		if ( expansion == 1 ) {
			float ownSize, parallelSize;
			if ( horizontal ) {
				ownSize = iconSize.height;
				parallelSize = iconSize.width;
			} else {
				ownSize = iconSize.width; 
				parallelSize = iconSize.height; 
			}

			// The bar's local position is scaled by the screen size to get a pixel offset for the
			// area.
			float positionOffsetX = transform.localPosition.x * Screen.width;
			float positionOffsetY = transform.localPosition.y * Screen.height;
			
			float ownPositionOffset = horizontal ? positionOffsetY : positionOffsetX;
			float parallelPositionOffset = horizontal ? positionOffsetX : positionOffsetY;
			
			float marginForOse = ( iconInterSpace + ownSize ) / 2;
			float marginForParallel = ( iconInterSpace + parallelSize ) / 2 * ( parity == -1 ? -1 : 1 );

			float firstOse = ownPosition - marginForOse + ownPositionOffset;
			float firstParallel = firsty - marginForParallel + parallelPositionOffset;
			float lastOse = ownPosition + marginForOse + ownPositionOffset;
			float lastParallel = myy + marginForParallel + parallelPositionOffset;
			
			float minParallel = Mathf.Min ( firstParallel, lastParallel );
			float maxParallel = Mathf.Max ( firstParallel, lastParallel );
			// The area covers every slot plus half an icon-and-spacing margin on each side,
			// floored and ceiled to whole pixels.
			area = Rect.MinMaxRect( 
			   Mathf.Floor ( horizontal ? minParallel : firstOse ), Mathf.Floor ( horizontal ? firstOse : minParallel ),
			   Mathf.Ceil(horizontal ? maxParallel : lastOse), Mathf.Ceil(horizontal ? lastOse : maxParallel) 
			);
			DropAreaRect dropAreaRect = GetComponent<DropAreaRect>();
			if ( dropAreaRect ) dropAreaRect.rect = area;
		}
	}
	
	public void animate ( bool contract, Vector2? initialSpeed = null ) {
		AnimationData data; data.contract = contract; data.initialSpeed = initialSpeed;

		// Any running animation is stopped, so a new call replaces it.
		StopAllCoroutines();
		StartCoroutine ( "doAnimation", data );
	}
	
	public void instantExpansion( bool e ) {
		setupPositions ( e ? 1 : 0 );
	}
	
	protected IEnumerator doAnimation ( AnimationData data ) {
		stopAutoRetract();
		autoRetractIndentation = 0;
		// remaining is the distance still to travel: contracting from 0.8 gives 0.8, expanding
		// from 0.8 gives 0.2.
		float remaining = data.contract ? expansion : 1 - expansion, baseTime;
		if ( data.initialSpeed != null ) {
			Vector2 initialSpeed = (Vector2)data.initialSpeed;
			float actualInitialSpeed;
			if ( horizontal ) actualInitialSpeed = initialSpeed.x;
			else actualInitialSpeed = -initialSpeed.y;
			if ( inverse ) actualInitialSpeed *= -1;

			// A gesture speed is turned into expansion per second using a screen-height-based size
			// per icon. The time is then distance over speed, clamped; for example, remaining 0.5
			// at speed 2 gives 0.25 s.
			float size = (float)( Screen.height * ( buttons.Length - substituteButtonPositions.Length ) ) / (float)iconNumber;
			float normalSpeed = actualInitialSpeed / size / Time.deltaTime;
			
			baseTime = Mathf.Clamp ( remaining / normalSpeed, animationMinTime, animationMaxTime );
		} else {
			// Without a speed, the defaults give 0 + 1*remaining seconds, e.g. 0.2 s for 0.2 left.
			baseTime = animationConstantTime + animationLinearTime * remaining;
		}
		
		float startTime = Time.time;
		
		bool doBounch = data.contract ? bounchContracting : bounchExpanding;
		int currentBounch = 0;
		float bounchHeight = remaining;

		// Durations this short snap straight to the end state.
		if ( baseTime < minimumTime ) {
			setupPositions( data.contract ? 0 : 1 );
			if ( receiver != null && receiver.enabled ) receiver.SendMessage ( "barExpansion", !data.contract, SendMessageOptions.DontRequireReceiver );
			if (!data.contract) autoRetract();
			yield break;
		}
		
		do {
			yield return 0;
			// Each frame moves by this frame's share of baseTime times the distance, so the end is
			// reached in about baseTime; the clamp stops overshoot.
			float factor = (Time.deltaTime / baseTime) * remaining;
			if ( data.contract ) factor *= -1;
			setupPositions ( Mathf.Clamp( expansion + factor, 0, 1 ) );
		} while ( Time.time - startTime < baseTime );
					
		// startTime moves to the planned end instead of Time.time, so bounce timing follows on
		// from the schedule.
		startTime += baseTime;
		
		if ( doBounch ) while ( true ) {
			currentBounch++;
			// Each bounce is the last height times falloff. With defaults, 0.2 becomes 0.01, which
			// equals the minimum, so one bounce runs; the next, 0.0005, ends the loop.
			bounchHeight *= animationBounchFalloff;
			bool nextBounch = doBounch && currentBounch < animationBounchMaxNumber && bounchHeight >= animationBounchMinHeight;
			baseTime = animationConstantTime + animationLinearTime * bounchHeight;
			float bounchTime = baseTime * animationBounchFalloffTime;
			// f(t)=a*t²+b*t is 0 at t=0 and reaches bounchHeight at t=bounchTime, since -h+2h=h.
			// The first loop climbs and the second mirrors back to 0; when expanding, 1-f dips
			// below full.
			float a = - bounchHeight / ( bounchTime * bounchTime ), b = 2 * bounchHeight / bounchTime;
			if ( bounchTime < minimumTime ) {
				setupPositions(data.contract ? 0 : 1);
				if ( receiver != null && receiver.enabled ) receiver.SendMessage ( "barExpansion", !data.contract, SendMessageOptions.DontRequireReceiver );
				// Setting the counter to 1 lets autoRetract's decrement reach 0 and arm the timer;
				// the counter is then cleared.
				if (!data.contract) { autoRetractIndentation = 1; autoRetract(); autoRetractIndentation = 0; }
				yield break;
			}
			if ( !nextBounch ) break;
			while ( Time.time - startTime < bounchTime ) {
				float time = Time.time - startTime;
				float factor = ( a*time + b ) *time;
				if ( !data.contract ) factor = 1 - factor;
				setupPositions( factor );
				yield return 0;
			}
			
			startTime += bounchTime;
			
			while ( Time.time - startTime < bounchTime ) {
				float time = bounchTime - ( Time.time - startTime );
				float factor = ( a*time + b ) *time;
				if ( !data.contract ) factor = 1 - factor;
				setupPositions( factor );
				yield return 0;
			}
			
			startTime += bounchTime;
		}
		
		setupPositions(data.contract ? 0 : 1);
		if ( receiver != null && receiver.enabled ) receiver.SendMessage ( "barExpansion", !data.contract, SendMessageOptions.DontRequireReceiver );
		if (!data.contract) { autoRetractIndentation = 1; autoRetract(); autoRetractIndentation = 0; }
	}
	
	protected void ButtonDragging ( MyButton.DragInfo info ) {
		// While one button is dragged on the main bar, auto-retract stops and every other button
		// is hidden.
		if ( !mainBar ) return;
		if ( touchSpriteManager ) touchSpriteManager.setup(false);
		stopAutoRetract();
		currentDragging = true;
		foreach ( MyButton button in buttons ) {
			if ( button.gameObject != info.button ) buttonSendMessage ( button, "fastSetInactive" );
		}
	}
	
	public DropArea getArea ( Vector2 position, InputHighlighterButton.DraggingType? type = null, SlotObject.Property[] properties = null ) {
		// Selects the DropArea.drop overload that matches the optional arguments; properties are
		// used only together with a type.
		if ( type == null ) return dropArea.drop ( position );
		if ( properties == null ) return dropArea.drop ( position, (InputHighlighterButton.DraggingType)type );
		return dropArea.drop ( position, (InputHighlighterButton.DraggingType)type, properties );
	}
	
	protected void ButtonDragged ( MyButton.DragInfo info ) {
		if ( !mainBar ) return;
		if ( touchSpriteManager ) touchSpriteManager.setup( false );
		currentDragging = false;
		autoRetract();
		DropArea area = getArea ( info.position );
	    if ( area != null ) {
			// Dropping on an area makes an activable button active, otherwise clears it. In
			// tutorial mode every button is then disabled with its inputs off, and no dragAction
			// is sent.
			if ( info.button.GetComponent<MyButton>().activable ) setActive ( info.button );
			else setActive ( null );
			if ( sequence != null && sequence.tutorial ) {
				disabledButtons = new List<GameObject>();
				foreach ( MyButton button in buttons ) {
					disabledButtons.Add (button.gameObject );
					foreach ( InputObject input in button.GetComponents<InputObject>() )
						input.enabled = false;
				}
				
				setupActives(true);
				activeButton = null;
			}
			else buttonSendMessage ( info.button.GetComponent<MyButton>(), "dragAction", area );
	    }
		else setupActives(true);
		
        setupPositions ( expansion );
		if ( guiInfo ) guiInfo.change();
	}
	
	public void setActive ( GameObject button ) {
		activeButton = button;
		setupActives( false );
	}

	protected void ButtonClicked ( GameObject button ) {
		if ( !mainBar ) return;
		if ( touchSpriteManager ) touchSpriteManager.setup( false );
		// Same tutorial lock-out as a drop, applied before clickAction is sent.
		if ( sequence != null && sequence.tutorial ) {
			disabledButtons = new List<GameObject>();
			foreach ( MyButton btn in buttons ) {
				disabledButtons.Add (btn.gameObject );
				foreach ( InputObject input in btn.GetComponents<InputObject>() )
					input.enabled = false;
			}
			
			setupActives(true);
			activeButton = null;
		}
		buttonSendMessage ( button.GetComponent<MyButton>(), "clickAction" );
		// Stop then autoRetract restarts the retract timer from zero.
		stopAutoRetract();
		autoRetract();
		if ( guiInfo ) guiInfo.change();
	}

}
