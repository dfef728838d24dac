/*
 * Keeps the quilt's expansion, the baby's quilt and awake state, and the quilt's input and drag
 * availability in step. Start waits for the character, applies the expansion saved in room data,
 * and then refreshes input every reSetupTime seconds. While the quilt is expanded or the baby is
 * awake, setupAwake and lateAwake alternate, each scheduling lateAwakeOn or lateAwakeOff after a
 * random delay. changeExpansion saves a new expansion and restarts that cycle.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(DragAnimation))]
public class QuiltState : MonoBehaviour {
	
	protected bool _sleeping = false;
	
	public SwapScene scene;
	public Transform child;
	
	public Objective objective;
	public ObjectiveHug objectiveDay;
	
	protected CharacterManageDresses manageDresses;
	
	[HideInInspector]
	public CharacterBase characterBase;
	
	public GUIInfo guiInfo;
	
	/// <summary>
	/// Refreshes drag availability and reschedules the awake timer, skipping the full setup.
	/// </summary>
	public bool sleeping {
		get {
			return _sleeping;
		}
		set {
			_sleeping = value;
			setupSleep();
			setupAwake(true);
		}
	}
	
	public void setupSleep() {
		if (!initialized)
			return;
		// Dragging is always allowed unless the quilt is expanded over a baby that is not asleep,
		// or is awake; in that case it follows sleepNowActived.
		dragAnimation.enabled = expanded && (!characterBase.state.sleeping || characterBase.state.awake) ? characterBase.sleepNowActived : true;
	}
	
	public bool initialized {
		get;
		protected set;
	}
	
	protected DragAnimation dragAnimation;
	protected InputObject inputObject;
	protected RoomData room;
	
	public string roomDataString = "room";
	
	protected bool firstSetup;
	
	public float minTimeAwakeOn = 3, maxTimeAwakeOn = 15;
	public float minTimeAwakeOff = 15, maxTimeAwakeOff = 180;
	
	public float reSetupTime = 1;
	
	protected void draggedExpansion(bool expand) {
		if (!expand && objective != null && objective.current && manageDresses.withPajama)
			objective.done = true;
	}
	
	protected System.Random random = new System.Random();
	
	protected IEnumerator Start() {
		// Polls once per frame until a CharacterBase exists under child.
		do {
			characterBase = child.GetComponentInChildren<CharacterBase>();
			manageDresses = child.GetComponentInChildren<CharacterManageDresses>();
			yield return null;
		} while (characterBase == null);
		
		room = scene.data[roomDataString].data as RoomData;

		inputObject = GetComponent<InputObject>();
		dragAnimation = GetComponent<DragAnimation>();
		
		// firstSetup is true only during this call, so setup and the awake methods running inside
		// it take their immediate, non-fading branches.
		firstSetup = true;
		dragAnimation.expand(room.quiltExpanded, true, exactTime : -1);
		firstSetup = false;
		
		initialized = true;
		
		setupSleep();
		
		InvokeRepeating("setupTimed", reSetupTime, reSetupTime);
	}
	
	protected void setupTimed() {
		setup(true);
	}
	
	public void setupAwake(bool fast = false) {
		
		stopLateAwakes();
		
		// The target is the opposite of the current awake state; when the baby is not awake, the
		// delay is drawn between 3 and 15 s by default.
		bool awake = !characterBase.state.awake;
		
		float mina = awake ? minTimeAwakeOn : minTimeAwakeOff;
		float maxa = awake ? maxTimeAwakeOn : maxTimeAwakeOff;
		
		float time = Mathf.Clamp((float) (random.NextDouble() * (maxa - mina) + mina), mina, maxa);
		
		if (!fast)
			setup();
		
		// Invoke cannot pass arguments, hence the lateAwakeOn and lateAwakeOff wrappers.
		if (firstSetup) {
			lateAwake(awake);
		} else
			Invoke("lateAwake" + (awake ? "On" : "Off"), time);
	}
	
	public void lateAwake(bool awake) {
		CharacterBase.State st = characterBase.state;
		// Awake can only become true while the baby sleeps with the quilt down, and is left alone
		// while sleepNow is active.
		if (st.awake != awake)
			if (!characterBase.sleepNowActived)
				st.awake = st.sleeping && awake && !st.quiltUp;

		characterBase.state = st;
		// The cycle continues only while the quilt is expanded or the baby is awake.
		if (room.quiltExpanded || awake) {
			if (firstSetup) {
				float mina = awake ? minTimeAwakeOn : minTimeAwakeOff;
				float maxa = awake ? maxTimeAwakeOn : maxTimeAwakeOff;
				
				float time = Mathf.Clamp((float) (random.NextDouble() * (maxa - mina) + mina), mina, maxa);
				Invoke("lateAwake" + (awake ? "Off" : "On"), time);
			} else
				setupAwake();
		}
	} 
	
	public void lateAwakeOn() {
		lateAwake(true);
	}
	
	public void lateAwakeOff() {
		lateAwake(false);
	}
	
	public void stopLateAwakes() {
		stopLateAwakesOn();
		stopLateAwakesOff();
	}
	
	public void stopLateAwakesOn() {
		CancelInvoke("lateAwakeOn");
	}
	
	public void stopLateAwakesOff() {
		CancelInvoke("lateAwakeOff");
	}
	
	public bool expanded {
		get {
			if (room == null)
				room = scene.data[roomDataString].data as RoomData;
			return room.quiltExpanded;
		}
	}
	
	public void setup(bool fast = false) {
		bool exp = room.quiltExpanded;
		
		CharacterBase.State st = characterBase.state;
		
		// Input is enabled when the quilt is down, when the baby sleeps and is not awake, or when
		// sleepNow is active.
		inputObject.enabled = !exp || ((st.sleeping && !st.awake) || characterBase.sleepNowActived);
		
		if (fast)
			return;
		
		// quiltUp equal to exp means it is out of step with the expansion; it is corrected unless
		// sleepNow has started.
		if (st.quiltUp == exp || firstSetup) {
			if (!characterBase.startedSleepNow) {
				st.quiltUp = !exp;
				characterBase.state = st;
			}
			characterBase.setupAnimationNow(fade: !firstSetup);
		}
	}
	
	protected void changeExpansion(bool expanded) {
		if (characterBase == null)
			return;
		room.quiltExpanded = expanded;
		room.change();
		if (guiInfo != null) {
			guiInfo.quiltUp = !expanded;
			guiInfo.change();
		}
		
		setupAwake();
	}
	protected void Update() {
		if (room == null)
			room = scene.data[roomDataString].data as RoomData;
		// Time counts toward the objective only while the quilt is down and sleepNow is active.
		if (objectiveDay != null && !room.quiltExpanded && characterBase.sleepNowActived)
			if (objectiveDay.current)
				objectiveDay.addTime(Time.deltaTime);
	}
}
