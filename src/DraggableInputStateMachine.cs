/*
 * Runs a panel of icons that slide in from past a screen edge and slide back out, driven by a
 * small state automaton. Start gathers the child Icons, sorts them by name, gives each a draw
 * order and registers its touch event with the enclosing IconPannel, then builds and plays the
 * automaton. The automaton cycles Hidden, Show, Draggable, Hide and back to Hidden. When draggable
 * is set, a quick one-finger swipe starts the cycle and a reverse swipe ends it. Show and Hide
 * animate positions through moveIcons from per-frame callbacks on the panel's basic bank. Icon
 * actions arrive through Icon.IAction.doAction, which dims the other icons while one is active and
 * passes drag results to the Draggable state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DraggableInputStateMachine : MonoBehaviour, Icon.IAction
{
	public delegate void normalEvent ();
	
	public class DraggableInputAutomata : Automata
	{
		public DraggableInputStateMachine parent;
		public Hidden hidden;
		public Show show;
		public Hide hide;
		public Draggable draggable;
		public Cancel cancel;
		
		public DraggableInputAutomata (ArrayList banks, DraggableInputStateMachine p) : base (banks)
		{
			parent = p;
		}
		
		/// <summary>
		/// Easing hook, identity here; subclasses can reshape progress, and moveIcons clamps
		/// whatever comes back into [0,1].
		/// </summary>
		protected virtual float accelerationFunction (float t)
		{
			return t;
		}
		
		/// <summary>
		/// Lays icons out in columns: col = i / iconsPerColumn and row = i % iconsPerColumn, so
		/// with 3 per column icon 4 sits at column 1, row 1. The t &gt;= 1 test uses the raw t
		/// while interpolation uses the clamped value, so the final slot is committed through
		/// startX/startY and reposition, not through setPosition.
		/// </summary>
		protected void moveIcons (float t)
		{
			float newt = accelerationFunction (t);
			if (newt < 0)
				newt = 0;
			if (newt > 1)
				newt = 1;
			for (int i = 0; i < parent.icons.Count; i++) {
				int col = i / parent.iconsPerColumn;
				int row = i % parent.iconsPerColumn;
				// Lossy over local scale on the main axis gives the accumulated parent scale,
				// which divides the spacing values so they stay in screen fractions.
				float scale = parent.horizontal ? parent.icons [i].transform.lossyScale.x : parent.icons [i].transform.lossyScale.y;
				scale /= parent.horizontal ? parent.icons [i].transform.localScale.x : parent.icons [i].transform.localScale.y;
				float widthPos = parent.leftSpace + parent.horizontalInnerSpace * col;
				// Example: row 1, iconsPerColumn 3, lenghtColumn 0.6, initialSpace 0.1, scale 1
				// gives 1 - 0.5*0.6 - 0.1 = 0.6.
				float lengthPos = 1.0f - (0.5f + row) / parent.iconsPerColumn * parent.lenghtColumn / scale - parent.initialSpace / scale;
				if (parent.inverseDirection)
					lengthPos = 1 - lengthPos;
				if (t >= 1) {
					if (parent.horizontal) {
						parent.icons [i].startX = lengthPos;
						parent.icons [i].startY = widthPos;
					} else {
						parent.icons [i].startX = widthPos;
						parent.icons [i].startY = lengthPos;
					}
					parent.icons [i].reposition ();
				} else {
					// spx is the off-screen start along the length axis: just past the far edge by
					// half the icon size plus extraStartSpace, or past the near edge when
					// inverseDirection is set.
					float spx;
					if (parent.overrideStartingPosition) {
						spx = parent.startingPosition;
					} else {
						float width;
						float fx;
						if (parent.horizontal) {
							width = parent.icons [i].getWidth ();
							fx = width / 2 / Screen.width;
						} else {
							width = parent.icons [i].getHeight ();
							fx = width / 2 / Screen.height;
						}
						fx /= scale;
						spx = 1.0f + fx + parent.extraStartSpace /scale - parent.initialSpace / scale;
						if (parent.inverseDirection)
							spx = -fx - parent.extraStartSpace / scale + parent.initialSpace / scale;
					}
					// Vectors are built as (width, length) and swapped for horizontal layouts, so
					// one interpolation serves both orientations.
					Vector2 orig = new Vector2 (widthPos, spx);
					Vector2 next = new Vector2 (widthPos, lengthPos);
					Vector2 res = orig * (1.0f - newt) + next * newt;
					if (parent.horizontal) {
						float aux = res.x;
						res.x = res.y;
						res.y = aux;
					}
					parent.icons [i].setPosition (res.x, res.y);
				}
			}
		}
		
		/// <summary>
		/// Links each state to its successor. Draggable needs three links because it can leave to
		/// Hide on a swipe or to Cancel on a missed drop. The swipe events are registered only when
		/// draggable is set, so otherwise nothing leaves Hidden from here.
		/// </summary>
		public override void OnCreate ()
		{
			hidden = new Hidden (this);
			show = new Show (this);
			hide = new Hide (this);
			draggable = new Draggable (this);
			cancel = new Cancel (this);
			hidden.next = show;
			show.next = draggable;
			hide.next = hidden;
			cancel.next = draggable;
			draggable.hidden = hidden;
			draggable.hide = hide;
			draggable.cancel = cancel;
			addState (hidden);
			addState (show);
			addState (hide);
			addState (cancel);
			addState (draggable);
			if (parent.draggable) {
				parent.pannel.multiTouchBank.register (hidden.evt);
				parent.pannel.multiTouchBank.register (draggable.evt);
			}
			initialState = hidden;
		}
		
		/// <summary>
		/// When enabling, icons that are selected are disabled instead; when disabling, every icon
		/// gets enable(false).
		/// </summary>
		private void enableIcons (bool enable)
		{
			foreach (Icon icon in parent.icons) {
				if (!icon.isSelected () || !enable)
					icon.enable (enable);
				else
					icon.disable ();
			}
		}
		
		private void showIcons (bool show)
		{
			foreach (Icon icon in parent.icons)
				icon.show (show);
		}
		
		/// <summary>
		/// Recognises a fast single-finger swipe that starts inside area, runs along direction and
		/// ends inside targetArea, then calls act.
		/// </summary>
		public class DragScreen : MultitouchEvent { 
			public delegate void actType ();
			
			protected Vector2 direction;
			protected actType act;
			protected Rect area;
			protected Rect targetArea;
			protected bool correctTouchNumber;
			protected DraggableInputStateMachine sm;
			
			/// <summary>
			/// area is given as screen fractions and is scaled here to pixels; swap flips the
			/// required direction so the same class serves the closing swipe.
			/// </summary>
			public DragScreen (actType actDelegate, DraggableInputStateMachine p, bool swap = false) : base(true, 0.5f)
			{
				sm = p;
				act = actDelegate;
				direction = sm.direction;
				correctTouchNumber = true;
				area = new Rect (Screen.width * sm.area.x,
			                Screen.height * sm.area.y,
			                Screen.width * sm.area.width,
			                Screen.height * sm.area.height);
				targetArea = area;
				if (swap){
					Rect auxRect = area;
					area = targetArea;
					targetArea = auxRect;
					direction = -direction;
				}
				endEvent = true;
			}
			
			/// <summary>
			/// correctTouchNumber latches false once a second finger lands or a release is
			/// incomplete, and resets only when all touches are lifted. So a gesture can start only
			/// from a clean single touch whose start point lies in area.
			/// </summary>
			public override void listenEvent (int? i)
			{
						
				if (parent.touchCount == 0)
					correctTouchNumber = true;
				if (parent.touchCount > 1)
					correctTouchNumber = false;
				if (!parent.completeRelease)
					correctTouchNumber = false;
				if (parent.touchCount != 1 || !correctTouchNumber)
					return;
				SelsaNiaMultitouch.InfoTouch touch = new SelsaNiaMultitouch.InfoTouch();
				
				foreach (KeyValuePair<int,SelsaNiaMultitouch.InfoTouch> infotouch in parent.touches) {
					touch = infotouch.Value;
				}
				
				Vector2 point = touch.start;
				
				if (!area.Contains (point))
					return;
				shouldBeActive  = true;
			}
		
			/// <summary>
			/// The ending touch is counted back on End so a lift still reads as one touch. A
			/// gesture held past 0.1 s cancels. Past 2 px (squared length 4) the drag must stay
			/// within about 37 degrees of direction (dot &gt;= 0.8). It waits until 8 px (squared
			/// 64) unless the touch ended, and an ended touch under 2 px counts as a tap and
			/// cancels. Example: drag (-10,3) against (-1,0) gives dot about 0.96 and squared
			/// length 109, so it proceeds to the target check.
			/// </summary>
			public override void listenEventActive (int? i)
			{
				if (parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) {
					cancel (false);
					return;
				}
				int sum = parent.touchCount;
				if (parent.lastEvent == SelsaNiaMultitouch.eventType.End)
					sum++;
				if (sum != 1) {
					cancel (false);
					return;
				}
				SelsaNiaMultitouch.InfoTouch touch = new SelsaNiaMultitouch.InfoTouch ();
				
				foreach (KeyValuePair<int,SelsaNiaMultitouch.InfoTouch> infotouch in parent.touches) {
					touch = infotouch.Value;
				}
				
				if (touch.totalDeltaTime > 0.1f) {
					cancel (false);
					return;
				}
				
				Vector2 normalDirection = touch.totalDrag.normalized;
				float dot = Vector2.Dot (normalDirection, direction);
				
				if (touch.totalDrag.sqrMagnitude > 4 && (dot < 0.8)) {
					cancel (false);
					return;
				}
				if (parent.lastEvent != SelsaNiaMultitouch.eventType.End && touch.totalDrag.sqrMagnitude < 64)
					return;
				if (touch.totalDrag.sqrMagnitude < 4 && parent.lastEvent == SelsaNiaMultitouch.eventType.End) {
					cancel (false);
					return;
				}
				
				Vector2 point = touch.pos;
				
				if (!targetArea.Contains (point)) {
					cancel (false);
					return;
				}
				isEnded = true;
				isConfirmed = true;
				act ();
			}
					
			public override bool cancel (bool force)
			{
				return base.cancel (force);
			}
		}
		
		public class Hidden : AutomataState
		{
			public Show next;
			public DragScreen evt;
						
			public Hidden (DraggableInputAutomata automata) : base(automata) 
			{
				DraggableInputAutomata am = automata;
				evt = new DragScreen (show, am.parent, false);
			}
			
			/// <summary>
			/// Icons are deactivated, hidden and disabled before the swipe listener is armed, so
			/// nothing is clickable while the panel is away.
			/// </summary>
			protected override void OnEnter ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				foreach (Icon icon in am.parent.icons)
					icon.deactivate ();
				am.showIcons (false);
				am.enableIcons (false);
				evt.enable (true);
			}
			
			protected override void OnExit ()
			{
				evt.disable ();
			}
			
			/// <summary>
			/// Swipe callback: fires entered before switching to Show.
			/// </summary>
			public void show ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				if (am.parent.entered != null)
					am.parent.entered ();
				automata.setState (next);
			}
		}
		
		public class Show : AutomataState
		{
			public Draggable next;
			DraggableInputAutomata am;
			float time;
			
			public Show (DraggableInputAutomata automata) : base(automata) 
			{
				am = automata;
			}
			
			/// <summary>
			/// moveIcons(0) runs before showIcons so icons appear already at their off-screen
			/// start, not at their last slot.
			/// </summary>
			protected override void OnEnter ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				foreach (Icon icon in am.parent.icons)
					icon.deactivate ();
				am.moveIcons (0);
				am.showIcons (true);
				time = Time.time;
				// The update hook must be removed in OnExit or the animation would keep driving
				// positions from later states.
				am.parent.pannel.basicBank.updateDelegate += update;
			}
			
			protected override void OnExit ()
			{
				am.parent.pannel.basicBank.updateDelegate -= update;
			}
			
			protected void update ()
			{
				// Multiplying elapsed time by 5 makes the slide last 0.2 s; for example 0.1 s
				// elapsed gives progress 0.5.
				float progress = (Time.time - time) * 5;
				am.moveIcons (progress);
				if (progress >= 1)
					automata.setState (next);
			}
		}
		
		public class Hide : AutomataState
		{
			public Hidden next;
			DraggableInputAutomata am;
			float time;
		
			public Hide (DraggableInputAutomata automata) : base(automata) 
			{
				am = automata;
			}
			
			protected override void OnEnter ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				time = Time.time;
				am.parent.pannel.basicBank.updateDelegate += update;
			}
			
			protected override void OnExit ()
			{
				am.parent.pannel.basicBank.updateDelegate -= update;
				am.showIcons (false);
			}


			protected void update ()
			{
				// Counts down from 1 to 0 over 0.2 s. Once it reaches 0 the state goes to Hidden
				// and only then is exited invoked.
				float progress = 1f - (Time.time - time) * 5;
				am.moveIcons (progress);
				if (progress <= 0) {
					automata.setState (next);
					if (am.parent.exited != null)
						am.parent.exited ();
				}
			}
		}
		
		public class Draggable : AutomataState
		{
			public Hidden hidden;
			public Hide hide;
			public Cancel cancel;			
			public DragScreen evt;
						
			public Draggable (DraggableInputAutomata automata) : base(automata) 
			{
				DraggableInputAutomata am = automata;
				evt = new DragScreen (hideAct, am.parent, true);
			}
			
			/// <summary>
			/// skipActivations is cleared only here and set again on exit, so icon activations are
			/// acted on only while the panel rests open.
			/// </summary>
			protected override void OnEnter ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				am.parent.iconAction = false;
				am.enableIcons (true);
				evt.enable (true);
				foreach (Icon icon in am.parent.icons)
					icon.deactivate();
				am.parent.skipActivations = false;
			}
			
			protected override void OnExit ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				evt.disable ();
				am.parent.skipActivations = true;
				am.enableIcons (false);
			}
			
			/// <summary>
			/// Reverse-swipe callback: closes every icon before the hide animation.
			/// </summary>
			public void hideAct ()
			{
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				
				foreach (Icon icon in am.parent.icons)
					icon.close ();
				
				automata.setState (hide);
			}
			
			/// <summary>
			/// A drag dropped on an area returns the icon to its slot, deactivates an
			/// ExpandibleIcon parent if there is one, and passes the action to the icon. A drag
			/// with no area hands the icon to Cancel to be snapped back.
			/// </summary>
			public void doAction (Icon.Action act)
			{
				System.Type type = act.GetType();
				DraggableInputAutomata am = automata as DraggableInputAutomata;
				if (type == typeof(DraggableIcon.DragAction)){
					DraggableIcon.DragAction draggableAct = act as DraggableIcon.DragAction;
					if (draggableAct == null)
						return;
					if (draggableAct.area != null){
						if (am.parent.exited != null)
							am.parent.exited ();
						draggableAct.icon.reposition ();
						ExpandibleIcon icon = draggableAct.icon.transform.parent.GetComponent<ExpandibleIcon> ();
						if (icon != null)
							icon.deactivate ();
						draggableAct.icon.doAction (draggableAct);
					}
					else {
						cancel.icon = draggableAct.icon;
						automata.setState(cancel);
					}
				}
			}
		}
		
		/// <summary>
		/// Transient state: Cancel.icon must be set before entry, as doAction does, and OnEnter
		/// returns straight to Draggable.
		/// </summary>
		public class Cancel : AutomataState
		{
			public Draggable next;
			public Icon icon;
						
			public Cancel (DraggableInputAutomata automata) : base(automata) 
			{
			}
			
			protected override void OnEnter ()
			{
				icon.reposition ();
				automata.setState (next);
			}
		}
	}
	
	/// <summary>
	/// Fields below are layout settings read by moveIcons; spacing values are screen fractions
	/// divided by the parent scale, and iconsPerColumn is a divisor so it must not be zero.
	/// </summary>
	public DraggableInputAutomata automata;
	public Rect area;
	public int iconsPerColumn;
	public float leftSpace;
	public float horizontalInnerSpace;
	public float lenghtColumn;
	public float initialSpace;
	public float extraStartSpace = 0;
	public bool horizontal = false;
	public bool inverseDirection = false;
	[HideInInspector]
	public List<Icon> icons;
	public normalEvent entered;
	public normalEvent exited;
	public bool draggable = false;
	protected bool skipActivations;
	
	protected IconPannel pannel;
	protected Vector2 direction;
	public bool reverseShow = false;
	
	public bool overrideStartingPosition = false;
	public float startingPosition = 0;
	public float startingOrder = 0;
	
	[HideInInspector]
	public bool iconAction = false;
	
	/// <summary>
	/// Every action reaches the panel first. An activation dims and disables every other icon to
	/// 0.2 alpha; a deactivation restores non-selected ones to 1. The second argument to
	/// setTransparency is 0.2 scaled by current transparency / 0.8, e.g. 0.4 gives 0.1. Drag
	/// actions are passed on only while the automaton is in Draggable.
	/// </summary>
	void Icon.IAction.doAction (Icon.Action act)
	{
		pannel.doAction (act);
		System.Type type = act.GetType();
		if (type == typeof(Icon.ActiveAction)) {
			if (skipActivations)
				return;
			Icon.ActiveAction activeAct = act as Icon.ActiveAction;
			
			if (activeAct.active) {
				iconAction = true;
				foreach (Icon icon in icons) {
					if (icon != activeAct.icon) {
						icon.deactivate ();
						icon.disable ();
						float st = 0.2f;
						st *= icon.transparency () / 0.8f;
						icon.setTransparency (0.2f, st, false);
					}
				}
			} else {
				foreach (Icon icon in icons) {
					if (icon != activeAct.icon && !icon.isSelected ()) {
						icon.enable (true);
						float st = 0.2f;
						st *= icon.transparency () / 0.8f;
						icon.setTransparency (1f, st, false);
					}
				}
				iconAction = false;
			}
			
		} else if (type == typeof(DraggableIcon.DragAction)) {
			DraggableInputAutomata.Draggable state = automata.currentState as DraggableInputAutomata.Draggable;
			if (state == null)
				return;
			state.doAction (act);
		}
	}
	
	private int sortIcons (Icon x, Icon y)
	{
		return x.name.CompareTo (y.name);
	}
	
	/// <summary>
	/// Walks up the parent chain and returns the first IconPannel, or null at the root.
	/// </summary>
	public static IconPannel getPannel (Transform tr)
	{
		IconPannel pannel = tr.GetComponent<IconPannel> ();
		if (pannel != null)
			return pannel;
		else {
			Transform t = tr.parent;
			if (t == null)
				return null;
			else
				return getPannel (t);
		}
	}
	
	/// <summary>
	/// Sorting by name fixes each icon's layout index. Order counts down from startingOrder, or up
	/// with reverseShow: starting at 10, three icons get 10, 9, 8. pannel and icons must be ready
	/// before the automaton is created, since OnCreate reads them.
	/// </summary>
	void Start ()
	{
		pannel = getPannel (transform);
		direction = horizontal ? -Vector2.right : -Vector2.up;
		if (inverseDirection)
			direction = -direction;
		skipActivations = true;
		foreach (Transform icon in transform) {
			Icon newIcon = icon.GetComponent<Icon> ();
			if (newIcon != null)
				icons.Add (newIcon);
		}
		
		icons.Sort (sortIcons);
		
		float order = startingOrder;
		foreach (Icon icon in icons) {
			pannel.multiTouchBank.register (icon.getEvent ());
			icon.setSize (pannel.IconSizeX, pannel.IconSizeY);
			icon.setOrder (order);
			if (reverseShow)
				order++;
			else
				order--;
		}
		
		automata = new DraggableInputAutomata (pannel.banks, this);
		
		automata.Create ();
		automata.Play ();
		
		iconAction = false;
	}
}
