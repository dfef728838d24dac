/*
 * Drives a baby character's behaviour from a State struct of flags that the
 * CharacterComplexAnimation tree under baseAnimation reads. Writes through state or fastState go
 * via baseState, which keeps the previous value in oldState and mirrors the flags into the
 * optional viewer; state also refreshes the GUI, then either restarts the tree or only notifies
 * it. Invoke on doChangeCry flips crying and Invoke on doChangeSleep flips sleeping, each after a
 * random delay, while a coroutine rescans the clock every setupSleepRescanTime seconds. Nothing
 * runs until initialize and OnEnable have both reached initAll while the component is enabled.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

// ---------------------- CharacterBase -------------------------

public class CharacterBase : CharacterModifier
{
	/// <summary>
	/// Parameterless callback run when a pending stopCry takes effect; inside this class it hides
	/// System.Action.
	/// </summary>
	public delegate void Action();

	/// <summary>
	/// Value type: reading state returns a copy, so callers edit the copy and assign it back
	/// through state or fastState for the change to take effect and reach the animation tree.
	/// </summary>
	public struct State
	{
		public bool firstAnimation;
		public bool terminated;
		public bool dressing;
		public bool washing;
		public bool washingFace;
		public bool feeding;
		public bool preHugging;
		public bool hugging;

		public bool quiltUp; // removing quilt, pnly if sleeping, otherwise undressing
		public bool rattling;
		public bool pacifier;
		public bool duck;
		public bool musicBox;

		public bool sleeping;
		public bool crying;
		public bool peluche;
		public bool awake;
		/// <summary>
		/// Counts down by one each time updateState appends a clip without a restart, so a value of
		/// 2 lasts two clips.
		/// </summary>
		public int touched;

		public bool outdoor;
		public bool outdoorCrying;

		public bool crawling;
		public bool crawlingDown;
		public bool crawlingUpDown;
		public bool crawlingUp;
		public bool crawlingStop;

		public bool highChair;
		public bool highChairFeedReady;
		public bool highChairFeedAccepted;
		public bool highChairFeedRefused;
		public bool highChairFeedWater;

		public bool highChairFeedKeys;
		public bool highChairFeedBall;
		public bool highChairFeedRattle01;
		public bool highChairFeedRattle02;
		public bool highChairFeedCar;

		public bool walker;
		public bool walkerMove;
		public bool walkerStarted;
		public bool walkerForward;
		public bool walkerAccelerate;
		public bool walkerDecelerate;
		public bool walkerRun;
		public bool walkerHit;
		public bool walkerEnded;

		public bool illness;
		public bool illness1;
		public bool illness2;
		public bool illness3;
		public bool curingIllness;
		public bool curingSneeze;

		public bool rocking;
		public int rocker;

		public bool birthday;
		public bool birthdayWait1;
		public bool birthdayWait2;
		public bool birthdayOpen;
		public bool birthdayWirstle;
		public bool birthdayCandle;

		public bool walking;

		public bool carpet;

		public int currentGame;

		/// <summary>
		/// Fresh state: every flag false and every counter zero, except awake and walkerForward,
		/// which start true.
		/// </summary>
		public State(CharacterBase _characterBase)
		{
			firstAnimation=false;
			terminated=false;
			dressing=false;
			washing=false;
			washingFace=false;
			feeding=false;
			sleeping=false;
			quiltUp=false;
			crying=false;
			preHugging=false;
			hugging=false;
			rattling=false;
			pacifier=false;
			duck=false;
			musicBox=false;
			peluche=false;
			outdoor=false;
			outdoorCrying=false;
			awake=true;
			touched=0;

			crawling=false;
			crawlingDown=false;
			crawlingUpDown=false;
			crawlingUp=false;
			crawlingStop=false;

			highChair=false;
			highChairFeedReady=false;
			highChairFeedAccepted=false;
			highChairFeedRefused=false;
			highChairFeedWater=false;

			highChairFeedKeys=false;
			highChairFeedBall=false;
			highChairFeedRattle01=false;
			highChairFeedRattle02=false;
			highChairFeedCar=false;

			walker=false;
			walkerMove=false;
			walkerStarted=false;
			walkerForward=true;
			walkerAccelerate=false;
			walkerDecelerate=false;
			walkerRun=false;
			walkerHit=false;
			walkerEnded=false;

			illness=false;
			illness1=false;
			illness2=false;
			illness3=false;
			curingIllness=false;

			curingSneeze=false;

			rocking=false;
			rocker=0;

			birthday=false;
			birthdayWait1=false;
			birthdayWait2=false;
			birthdayOpen=false;
			birthdayWirstle=false;
			birthdayCandle=false;

			walking=false;

			carpet=false;

			currentGame=0;
		}
	}

	public CharacterNurseryMovements nurseryMovements;

	/// <summary>
	/// Set by initialize; updateState and setupAnimationNow leave the model alone while it is null.
	/// </summary>
	protected Character character;

	public DragAnimation trapunta;
	/// <summary>
	/// Times of day in seconds, as GenerateChildren.inTime reads them: 07:00 to 22:00 awake.
	/// </summary>
	public int startDay=7*3600;
	public int stopDay=22*3600;
	public int startNight=22*3600;
	public int stopNight=7*3600;
	public CharacterComplexAnimation baseAnimation;
	/// <summary>
	/// Evaluated on waking; when true, the wake-up also gets a chance of an immediate cry through
	/// canCryNow.
	/// </summary>
	public AnimationBoolean startCryAfterSleeping;
	public CharacterStateViewer stateViewer;
	/// <summary>
	/// When it evaluates true, a state change only broadcasts animationSameWithStateChanged to the
	/// tree instead of restarting it.
	/// </summary>
	public AnimationBoolean skipReset;
	/// <summary>
	/// While true, every updateState, including plain clip requests, restarts the tree.
	/// </summary>
	public bool resetAtNext=false;

	/// <summary>
	/// Set around exitSleepNow inside the state setter, so doChangeSleep writes _state directly
	/// instead of re-entering the setter.
	/// </summary>
	protected bool skipStateUpdate=false;
	/// <summary>
	/// True only during sleepNow's own calls, so the tick it triggers keeps the baby asleep and
	/// keeps sleepNowActived set.
	/// </summary>
	protected bool inSleepNow=false;

	[HideInInspector]
	public QuiltState quiltState;

	protected State _state;
	/// <summary>
	/// Value before the last baseState write; the state setter reads its hugging flag.
	/// </summary>
	protected State _oldState;

	public GenerateChildren generateChildren;

	public float fadeBase=-1.0f;

	public string loopAnimationWhenDisabled=string.Empty;

	protected bool resetting;

	protected bool _cry;
	protected bool _sleep;
	protected bool internalSleep;
	protected bool initialized;
	protected GUIInfo guiInfo;

	protected System.Random random=new System.Random();

	/// <summary>
	/// Durations in seconds, except the immediate-cry value, which is a probability from 0 to 1.
	/// Scheduling reads the current* copies below, and doChangeCry and doChangeSleep restore the
	/// matching ones from these after each change, so an edit to a current* value lasts one cycle.
	/// </summary>
	public float defaultImmediateCry= 0.2f;
	public float defaultMinWaitCry=60.0f;
	public float defaultMaxWaitCry=1800.0f;
	public float defaultMinCry=300.0f;
	public float defaultMaxCry=1800.0f;
	public float defaultMinCryAfterPause=15.0f;
	public float defaultMaxCryAfterPause=30.0f;
	public float defaultMaxSleepingTollerance=300.0f;
	public float defaultMinSleepingAfterPause=15.0f;
	public float defaultMaxSleepingAfterPause=30.0f;
	/// <summary>
	/// Copied into currentTransitionTime after every updateState, so a transition time set by
	/// setupAnimationNow applies to a single clip.
	/// </summary>
	public float defaultTransitionTime=-1.0f;

	public float currentImmediateCry=0.2f;
	public float currentMinWaitCry=60.0f;
	public float currentMaxWaitCry=1800.0f;
	public float currentMinCry=300.0f;
	public float currentMaxCry=1800.0f;
	public float currentMinCryAfterPause=15.0f;
	public float currentMaxCryAfterPause=30.0f;
	public float currentMaxSleepingTollerance=300.0f;
	public float currentMinSleepingAfterPause=15.0f;
	public float currentMaxSleepingAfterPause=30.0f;
	/// <summary>
	/// Range of the forced nap length that sleepNow schedules; nothing here restores it from a
	/// default.
	/// </summary>
	public float currentDaySleepingMin=450.0f;
	public float currentDaySleepingMax=900.0f;
	public float currentTransitionTime=-1.0f;

	/// <summary>
	/// Interval in seconds of the setupSleepContinue rescan loop.
	/// </summary>
	public float setupSleepRescanTime=1.0f;

	protected bool _canCry=true;
	protected bool _canSleep=true;
	protected bool _shouldSleep=true;
	protected bool _shouldCry=true;
	protected bool currentSleeping=false;
	protected bool goChangeCry=false;
	/// <summary>
	/// True from changeSleep until doChangeSleep runs; while it is set, setupSleepCoroutine leaves
	/// the pending change alone.
	/// </summary>
	protected bool goChangeSleep=false;

	/// <summary>
	/// Re-entrance guard: setupCry leads through changeCry to doChangeCry, which calls setupCry
	/// again.
	/// </summary>
	protected bool crySetup=false;

	protected bool firstSetup=true;
	/// <summary>
	/// The first cry and sleep setups apply at once, through changeCry(-1) and changeSleep(-1),
	/// instead of after a random delay.
	/// </summary>
	protected bool firstSetupSleep=true;
	protected bool firstSetupCry=true;

	/// <summary>
	/// Delay of the pending doChangeSleep as it was requested, or -1 when none is pending.
	/// </summary>
	protected float sleepTime=-1.0f;
	protected float nextSleepTime=-1.0f;

	/// <summary>
	/// Value that shouldCry takes at the next doChangeCry; setupCry sets it to the opposite of
	/// whether a cry is running now, so cries alternate with pauses.
	/// </summary>
	protected bool nextShouldCry=true;

	/// <summary>
	/// When false, changeCry ignores every request and the cry timer stays frozen.
	/// </summary>
	public bool canChangeCryAutomatically=true;

	[HideInInspector]
	public int stopCryNumber=0;

	private Action stopCryAction;

	public bool startedSleepNow {get;protected set;}
	public bool sleepNowActived {get;protected set;}
	/// <summary>
	/// Set while a sleep scan is running or while the change scheduled by a disagreeing clock is
	/// pending, so setupSleep starts no second scan.
	/// </summary>
	protected bool sleepCoroutine=false;

	/// <summary>
	/// Reads false while sleeping, whatever _canCry holds. Every assignment cancels pending
	/// setupCry invokes and reschedules doChangeCry after the after-pause range, 15 to 30 seconds
	/// with the defaults.
	/// </summary>
	public bool canCry
	{
		get
		{
			return _canCry && !state.sleeping;
		}

		set
		{
			_canCry=value;

			CancelInvoke("setupCryFast");
			CancelInvoke("setupCry");

			changeCry(getTime(currentMinCryAfterPause,currentMaxCryAfterPause));
		}
	}

	/// <summary>
	/// Each assignment asks for a sleep re-check after the after-pause range; because the
	/// changeSleep call is not forced, it replaces a pending check only if the new one is sooner or
	/// none is pending.
	/// </summary>
	public bool canSleep
	{
		get
		{
			return _canSleep;
		}

		set
		{
			_canSleep=value;

			changeSleep(getTime(currentMinSleepingAfterPause,currentMaxSleepingAfterPause),false);
		}
	}

	/// <summary>
	/// Like canCry, every assignment, even of the same value, replaces any pending doChangeCry with
	/// one 15 to 30 seconds out by default.
	/// </summary>
	public bool shouldCry
	{
		get
		{
			return _shouldCry;
		}

		set
		{
			_shouldCry=value;

			CancelInvoke("setupCryFast");
			CancelInvoke("setupCry");

			changeCry(getTime(currentMinCryAfterPause,currentMaxCryAfterPause));
		}
	}

	/// <summary>
	/// Marks a sleeping baby awake unless a sleepNow nap is active; st, when given, replaces the
	/// state first. Only awake changes, and sleeping stays as the timers set it. With fast set
	/// there is no state commit, and the returned copy lets the caller commit it, for example
	/// through fastState.
	/// </summary>
	public State goAwake(bool fast=false,State? st=null)
	{
		if(st.HasValue)
		{
			_state=st.Value;
		}

		if(_state.sleeping && !sleepNowActived)
		{
			_state.awake=true;
			quiltState.setupAwake(false);

			if(!fast)
			{
				state=_state;
			}
		}

		return _state;
	}

	/// <summary>
	/// Copies the current flags to the GUI and retries initialization if a character is stored but
	/// initAll has not completed yet.
	/// </summary>
	public void Start()
	{
		if(guiInfo==null)
		{
			guiInfo=GetComponentInParent<GUIInfo>();
		}

		if(guiInfo!=null)
		{
			guiInfo.sleeping=_state.sleeping;
			guiInfo.awake=_state.awake;
			guiInfo.quiltUp=_state.quiltUp;
		}

		if(!initialized && character!=null)
		{
			initialize(character);
		}
	}

	/// <summary>
	/// Committing setter: after baseState it pushes the flags to the GUI and ends an active
	/// sleepNow nap when the quilt is down, unless the previous state was hugging. It then updates
	/// the animation tree.
	/// </summary>
	public State state
	{
		get
		{
			return _state;
		}

		set
		{
			baseState=value;

			if(guiInfo!=null)
			{
				guiInfo.sleeping=_state.sleeping;
				guiInfo.awake=_state.awake;
				guiInfo.quiltUp=_state.quiltUp;

				guiInfo.change();
			}

			if(!value.quiltUp && sleepNowActived && !_oldState.hugging)
			{
				// The nap exit writes _state directly, so this setter's own tryUpdateState is the
				// only animation update.
				skipStateUpdate=true;
				exitSleepNow();
				skipStateUpdate=false;
			}

			tryUpdateState();
		}
	}

	/// <summary>
	/// Same as state, but without the GUI refresh and without the sleepNow exit check.
	/// </summary>
	public State fastState
	{
		get
		{
			return _state;
		}

		set
		{
			baseState=value;

			tryUpdateState();
		}
	}

	/// <summary>
	/// Used by state and fastState. It always clears terminated, and it overwrites quiltUp from the
	/// quilt, so a caller's value for quiltUp is discarded.
	/// </summary>
	protected State baseState
	{
		get
		{
			return _state;
		}

		set
		{
			_oldState=_state;
			_state=value;

			_state.terminated=false;

			if(quiltState!=null)
			{
				_state.quiltUp=!quiltState.expanded;
			}

			if(stateViewer!=null)
			{
				stateViewer.firstAnimation=_state.firstAnimation;
				stateViewer.terminated=_state.terminated;
				stateViewer.dressing=_state.dressing;
				stateViewer.washing=_state.washing;
				stateViewer.washingFace=_state.washingFace;
				stateViewer.feeding=_state.feeding;
				stateViewer.sleeping=_state.sleeping;
				stateViewer.quiltUp=_state.quiltUp;
				stateViewer.crying=_state.crying;
				stateViewer.preHugging=_state.preHugging;
				stateViewer.hugging=_state.hugging;
				stateViewer.rattling=_state.rattling;
				stateViewer.pacifier=_state.pacifier;
				stateViewer.duck=_state.duck;
				stateViewer.musicBox=_state.musicBox;
				stateViewer.peluche=_state.peluche;
				stateViewer.outdoor=_state.outdoor;
				stateViewer.outdoorCrying=_state.outdoorCrying;
				stateViewer.awake=_state.awake;
				stateViewer.touched=_state.touched;
	
				stateViewer.crawling=_state.crawling;
				stateViewer.crawlingDown=_state.crawlingDown;
				stateViewer.crawlingUpDown=_state.crawlingUpDown;
				stateViewer.crawlingUp=_state.crawlingUp;
				stateViewer.crawlingStop=_state.crawlingStop;

				stateViewer.highChair=_state.highChair;
				stateViewer.highChairFeedReady=_state.highChairFeedReady;
				stateViewer.highChairFeedAccepted=_state.highChairFeedAccepted;
				stateViewer.highChairFeedRefused=_state.highChairFeedRefused;
				stateViewer.highChairFeedWater=_state.highChairFeedWater;

				stateViewer.highChairFeedKeys=_state.highChairFeedKeys;
				stateViewer.highChairFeedBall=_state.highChairFeedBall;
				stateViewer.highChairFeedRattle01=_state.highChairFeedRattle01;
				stateViewer.highChairFeedRattle02=_state.highChairFeedRattle02;

				stateViewer.walker=_state.walker;
				stateViewer.walkerMove=_state.walkerMove;
				stateViewer.walkerStarted=_state.walkerStarted;
				stateViewer.walkerForward=_state.walkerForward;
				stateViewer.walkerAccelerate=_state.walkerAccelerate;
				stateViewer.walkerDecelerate=_state.walkerDecelerate;
				stateViewer.walkerRun=_state.walkerRun;
				stateViewer.walkerHit=_state.walkerHit;
				stateViewer.walkerEnded=_state.walkerEnded;

				stateViewer.curingSneeze=_state.curingSneeze;

				stateViewer.illness=_state.illness;
				stateViewer.illness1=_state.illness1;
				stateViewer.illness2=_state.illness2;
				stateViewer.illness3=_state.illness3;

				stateViewer.rocking=_state.rocking;
				stateViewer.rocker=_state.rocker;

				stateViewer.curingIllness=_state.curingIllness;

				stateViewer.highChairFeedCar=_state.highChairFeedCar;

				stateViewer.birthday=_state.birthday;
				stateViewer.birthdayWait1=_state.birthdayWait1;
				stateViewer.birthdayWait2=_state.birthdayWait2;
				stateViewer.birthdayOpen=_state.birthdayOpen;
				stateViewer.birthdayWirstle=_state.birthdayWirstle;
				stateViewer.birthdayCandle=_state.birthdayCandle;

				stateViewer.walking=_state.walking;

				stateViewer.carpet=_state.carpet;

				stateViewer.currentGame=_state.currentGame;
			}
		}
	}

	public State oldState
	{
		get
		{
			return _oldState;
		}
	}

	/// <summary>
	/// Uniform random value in [start, stop); for example, 15 and 30 with NextDouble 0.5 give 22.5.
	/// </summary>
	protected float getTime(float start,float stop)
	{
		return start+((stop-start)*((float)random.NextDouble()));
	}

	/// <summary>
	/// Without fade, a zero transition time is used until updateState next restores the default.
	/// </summary>
	public void setupAnimationNow(bool fade=false)
	{
		if(character==null)
		{
			return;
		}

		if(!fade)
		{
			currentTransitionTime=0.0f;
		}

		character.resetAnimations(false);
	}

	protected void setupCryFast()
	{
		setupCry(false);
	}

	protected void setupSleepFast()
	{
		setupSleep();
	}

	/// <summary>
	/// Starts the one-frame delay by name so that stopCanCryAtNextFrame's string-based
	/// StopCoroutine can cancel it; a second call replaces the first instead of stacking.
	/// </summary>
	public void canCryAtNextFrame()
	{
		stopCanCryAtNextFrame();
		StartCoroutine("canCryAtNextFrameCoroutine");
	}

	public void updateCollections()
	{
		SendMessageUpwards("rescanAreas");
	}

	protected IEnumerator canCryAtNextFrameCoroutine()
	{
		yield return null;

		canCry=true;
	}

	public void stopCanCryAtNextFrame()
	{
		StopCoroutine("canCryAtNextFrameCoroutine");
	}

	/// <summary>
	/// A negative time runs doChangeCry at once. Otherwise any pending doChangeCry is replaced, so
	/// the last scheduled request wins.
	/// </summary>
	protected void changeCry(float time)
	{
		if(!canChangeCryAutomatically)
		{
			return;
		}

		if(time<0.0f)
		{
			doChangeCry();
			return;
		}

		CancelInvoke("doChangeCry");
		Invoke("doChangeCry",time);
	}

	/// <summary>
	/// Cry tick: picks the new shouldCry, derives crying, commits it, restores the current* cry
	/// tuning and schedules the next tick through setupCry. The first tick rolls for an immediate
	/// cry instead of reading nextShouldCry.
	/// </summary>
	protected void doChangeCry()
	{
		State s=state;

		if(firstSetupCry)
		{
			canCryNow(true);
		}
		else
		{
			// The setter also schedules a tick, but the setupCry call below replaces it.
			shouldCry=nextShouldCry;
		}

		// For example, shouldCry and canCry both true with one stopCry outstanding gives false.
		bool crying=shouldCry && canCry && stopCryNumber==0;

		s.crying=crying;

		// Commits only on a real change, except on the first tick, which always commits.
		if(crying!=_state.crying || firstSetupCry)
		{
			state=s;
		}

		firstSetupCry=false;

		currentImmediateCry= defaultImmediateCry;
		currentMinWaitCry=	defaultMinWaitCry;
		currentMaxWaitCry=	defaultMaxWaitCry;
		currentMinCry=		defaultMinCry;
		currentMaxCry=		defaultMaxCry;
		currentMinCryAfterPause=defaultMinCryAfterPause;
		currentMaxCryAfterPause=defaultMaxCryAfterPause;

		setupCry();
	}

	/// <summary>
	/// Values 0, 1 and 2 select illness1 to illness3 and set illness; any other value clears them
	/// all, together with curingIllness. The state is committed only when one of the four illness
	/// flags differs.
	/// </summary>
	public void setupIllness(int illness)
	{
		State s=state;

		s.illness1=false;
		s.illness2=false;
		s.illness3=false;
		s.illness=false;
		s.curingIllness=false;

		switch(illness)
		{
		case 0:
			s.illness1=true;
			s.illness=true;
			break;

		case 1:
			s.illness2=true;
			s.illness=true;
			break;

		case 2:
			s.illness3=true;
			s.illness=true;
			break;
		}

		if(s.illness1!=state.illness1 ||
		   s.illness2!=state.illness2 ||
		   s.illness3!=state.illness3 ||
		   s.illness!=state.illness)
		{
			state=s;
		}
	}

	/// <summary>
	/// Endless rescan loop started by initAll; a pass does nothing while a scan is already running
	/// or pending, because setupSleep skips it.
	/// </summary>
	protected IEnumerator setupSleepContinue()
	{
		while(true)
		{
			yield return new WaitForSeconds(setupSleepRescanTime);
			setupSleep();
		}
	}

	/// <summary>
	/// Only the first nested call schedules the stop, after a random delay in [min, max); later
	/// calls only raise the count and run their callback at once. Each call needs a matching
	/// canStartCry.
	/// </summary>
	public void stopCry(float min,float max,Action whenStopCry=null)
	{
		if(stopCryNumber++>0)
		{
			if(whenStopCry!=null)
			{
				whenStopCry();
			}
			return;
		}

		stopCryAction=whenStopCry;

		float time=((float)random.NextDouble())*(max-min)+min;
		Invoke("setupStopCry",time);
	}

	public void cancelStopCry()
	{
		CancelInvoke("setupStopCry");
	}

	/// <summary>
	/// Immediate form: the first nested call stops crying now, and later calls only raise the
	/// count.
	/// </summary>
	public void stopCry()
	{
		if(stopCryNumber++>0)
		{
			return;
		}

		setupStopCry();
	}

	/// <summary>
	/// Runs the stored callback once, then blocks crying: canCry and shouldCry become false, each
	/// setter rescheduling a tick, and nextShouldCry false keeps that tick from starting a cry.
	/// </summary>
	protected void setupStopCry()
	{
		if(stopCryAction!=null)
		{
			stopCryAction();
		}

		stopCryAction=null;
		canCry=false;
		shouldCry=false;

		nextShouldCry=false;

		if(state.crying)
		{
			_state.crying=false;
			state=_state;
		}

		// Cancels a pending re-enable from canStartCry so that it cannot undo this stop a frame
		// later.
		stopCanCryAtNextFrame();
	}

	/// <summary>
	/// Releases one stopCry; only the release that brings the count to zero or below re-enables
	/// crying. A stop still waiting out its delay is cancelled, and its callback is dropped without
	/// running.
	/// </summary>
	public void canStartCry()
	{
		if(--stopCryNumber>0)
		{
			return;
		}

		CancelInvoke("setupStopCry");
		stopCryAction=null;

		if(!state.crying)
		{
			canCryAtNextFrame();

			// forced change cry state
			shouldCry=false;
		}
	}

	/// <summary>
	/// Schedules the next cry tick. While crying, the delay comes from the cry-length range, 300 to
	/// 1800 seconds by default. Otherwise it comes from the wait range, 60 to 1800 seconds, with
	/// nextShouldCry set so that tick starts a cry if crying is allowed and the clock does not say
	/// sleep.
	/// </summary>
	protected void setupCry(bool stopFast=true)
	{
		if(generateChildren==null)
		{
			return;
		}

		if(crySetup)
		{
			return;
		}

		crySetup=true;

		CancelInvoke("setupCryFast");
		CancelInvoke("setupCry");

		bool immediate=shouldCry && canCry;

		if(firstSetupCry)
		{
			// Cleared before changeCry because doChangeCry calls setupCry again, which would
			// otherwise stop at the guard.
			crySetup=false;
			changeCry(-1.0f);
			return;
		}

		nextShouldCry=!immediate && canCry && stopCryNumber==0 && !currentSleep;

		float time=0.0f;

		if(immediate)
		{
			time=getTime(currentMinCry,currentMaxCry);
		}
		else
		{
			time=getTime(currentMinWaitCry,currentMaxWaitCry);
		}

		changeCry(time);

		crySetup=false;
	}

	protected void setupSleep()
	{
		if(generateChildren==null)
		{
			return;
		}

		if(!sleepCoroutine)
		{
			StartCoroutine(setupSleepCoroutine());
		}
	}

	/// <summary>
	/// A negative time re-evaluates sleep now. Otherwise the request replaces the pending one only
	/// if it is shorter, if none is pending or if force is set: with 200 pending, 100 reschedules
	/// and 300 is dropped. The comparison uses the requested delays, not the time left, and
	/// goChangeSleep is set either way.
	/// </summary>
	protected void changeSleep(float time,bool force=false)
	{
		goChangeSleep=true;

		if(time<0.0f)
		{
			sleepTime=-1.0f;
			CancelInvoke("doChangeSleep");
			doChangeSleep();
			return;
		}

		if(time<sleepTime || sleepTime<0.0f || force)
		{
			sleepTime=time;
			CancelInvoke("doChangeSleep");
			Invoke("doChangeSleep",sleepTime);
		}
	}

	/// <summary>
	/// Sleep tick: derives sleeping from the clock or from an active sleepNow and clears crying
	/// while asleep. On waking it schedules crying and may roll an immediate cry.
	/// </summary>
	protected void doChangeSleep()
	{
		goChangeSleep=false;
		// Nothing is pending any more, so the next timed change is scheduled whatever its delay.
		sleepTime=-1.0f;

		// A tick outside sleepNow's own calls ends the nap, so a forced nap lasts until its
		// scheduled tick or until exitSleepNow.
		if(!inSleepNow)
		{
			sleepNowActived=false;
		}

		State s=state;

		bool sleeping=currentSleep || inSleepNow;
		// True only for a change from sleeping to awake.
		bool changed=_state.sleeping && !sleeping;

		s.sleeping=sleeping;

		if(sleeping)
		{
			s.crying=false;
		}

		if(changed)
		{
			setupCry();

			if(AnimationBoolean.staticEvaluation(false,startCryAfterSleeping,this))
			{
				canCryNow();
			}
		}

		if(sleeping!=_state.sleeping || firstSetupSleep)
		{
			// The direct write avoids re-entering the state setter that called exitSleepNow.
			if(skipStateUpdate)
			{
				_state=s;
			}
			else
			{
				state=s;
			}
		}

		// quiltState must be assigned by now; it is told the sleeping value on every tick, whether
		// or not the value changed.
		quiltState.characterBase=this;
		quiltState.sleeping=sleeping;

		firstSetupSleep=false;

		currentMaxSleepingTollerance=defaultMaxSleepingTollerance;
		currentMinSleepingAfterPause=defaultMinSleepingAfterPause;
		currentMaxSleepingAfterPause=defaultMaxSleepingAfterPause;

		setupSleep();
		// The change a disagreeing clock waited for has come: the next rescan checks the clock.
		sleepCoroutine=false;
	}

	/// <summary>
	/// Clock verdict: asleep when the time falls in neither the day window nor the night window, or
	/// when currentSleeping forces it, and never while canSleep is false.
	/// </summary>
	protected bool currentSleep
	{
		get
		{
			bool day=generateChildren.inTime(startDay,stopDay,false);
			bool night=generateChildren.inTime(startNight,stopNight,false);

			bool awake=day || night;

			bool sleeping=!awake || currentSleeping;

			return sleeping && canSleep;
		}
	}

	/// <summary>
	/// Contains no yield that waits, so it runs to completion inside StartCoroutine. If the clock
	/// agrees with the state, the next check goes just past the next window boundary plus up to the
	/// tolerance. If it disagrees, the change is scheduled within the tolerance and sleepCoroutine
	/// stays set until doChangeSleep clears it.
	/// </summary>
	protected IEnumerator setupSleepCoroutine()
	{
		sleepCoroutine=true;

		CancelInvoke("setupSleepFast");
		CancelInvoke("setupSleep");

		bool sleep=currentSleep;

		CancelInvoke("setupSleep");
		CancelInvoke("setupSleepFast");

		// currentSleeping forces sleep for one evaluation only, the one read just above.
		this.currentSleeping=false;

		if(firstSetupSleep)
		{
			sleepCoroutine=false;
			changeSleep(-1.0f);
			yield break;
		}

		if(sleep==state.sleeping)
		{
			bool day=generateChildren.inTime(startDay,stopDay,false);
			bool night=generateChildren.inTime(startNight,stopNight,false);

			float nextEvent=0.0f;

			// Picks the boundary that ends the window the clock is in; the third test covers the
			// gap from stopNight to startDay.
			if(day)
			{
				nextEvent=stopDay;
			}
			else
				if(night)
			{
				nextEvent=stopNight;
			}
			else
				if(generateChildren.inTime(stopNight,startDay,false))
			{
				nextEvent=startDay;
			}
			else
			{
				nextEvent=startNight;
			}

			// Example: if getSeconds returns 72000 in the day window, time is 79200 minus 72000,
			// which gives 7200. If it returns 82800 in the night window, 25200 minus 82800 is
			// negative, so 86400 times timeSpeed is added, giving 28800 when timeSpeed is 1.
			float time=nextEvent-generateChildren.getSeconds(false);

			if(time<0)
			{
				time+=(60.0f*60.0f*24.0f)*generateChildren.timeSpeed();
			}

			// A pending change is left as it is.
			if(!goChangeSleep)
			{
				changeSleep(getTime(time,currentMaxSleepingTollerance+time));
			}
			sleepCoroutine=false;

			yield break;
		}

		// Clock and state disagree: the flip comes within the tolerance, 0 to 300 seconds by
		// default, and sleepCoroutine stays true until doChangeSleep.
		changeSleep(getTime(0.0f,currentMaxSleepingTollerance));
	}

	/// <summary>
	/// Forced nap, ignored when the baby is already asleep or napping. inSleepNow makes the
	/// immediate tick set sleeping, while canSleep and currentSleeping are forced true around it
	/// and then restored. The forced changeSleep comes last, so the nap length, 450 to 900 seconds
	/// by default, replaces whatever the restores scheduled.
	/// </summary>
	public void sleepNow()
	{
		if(_state.sleeping || sleepNowActived)
		{
			return;
		}
		
		startedSleepNow=true;
		sleepNowActived=true;
		inSleepNow=true;
		
		_state.awake=false;
		
		bool oldCanSleep=canSleep;
		bool oldCurrentSleeping=currentSleeping;
		canSleep=true;
		currentSleeping=true;
		changeSleep(-1.0f);
		canSleep=oldCanSleep;
		currentSleeping=oldCurrentSleeping;
		
		changeSleep(getTime(currentDaySleepingMin,currentDaySleepingMax),true);
		
		// From here on, a tick recomputes sleep from the clock and ends the nap.
		inSleepNow=false;
		
		quiltState.characterBase=this;
		quiltState.sleeping=true;
	}
	
	/// <summary>
	/// Ends a nap with an immediate tick, which wakes the baby unless the clock says sleep, then
	/// resyncs quiltUp from the quilt.
	/// </summary>
	public void exitSleepNow()
	{		
		if(sleepNowActived)
		{
			changeSleep(-1.0f);
		}
		
		if(quiltState!=null)
		{
			_state.quiltUp=!quiltState.expanded;
		}
		
		startedSleepNow=false;
	}

	public void canCryNow()
	{
		canCryNow(false);
	}

	/// <summary>
	/// Rolls once against currentImmediateCry: with 0.2, about one call in five sets shouldCry,
	/// when not already crying and crying is allowed. The fast form skips the immediate tick and is
	/// used by doChangeCry's first tick, which commits on its own.
	/// </summary>
	protected void canCryNow(bool fast)
	{
		if(currentImmediateCry>0.0f)
		{
			if(random.NextDouble()<currentImmediateCry)
			{
				if(!state.crying && canCry)
				{
					shouldCry=true;

					if(!fast)
					{
						changeCry(-1.0f);
					}
				}
			}
		}
	}

	protected bool inizialized=false;
	protected bool initializeDone=false;
	protected bool startSetupDone=false;

	/// <summary>
	/// Runs once, only after both initialize and startSetup have been called and while the
	/// component is enabled, whichever comes last. The first cry and sleep setups apply at once.
	/// The tree is then restarted, every animation node is given this character, the model is
	/// reset, and the clock rescan loop starts.
	/// </summary>
	public void initAll()
	{
		if(initialized)
		{
			return;
		}

		if(!initializeDone)
		{
			return;
		}

		if(!startSetupDone)
		{
			return;
		}

		if(!enabled)
		{
			return;
		}

		initialized=true;

		_state=_oldState=new CharacterBase.State(this);

		setupCry();
		setupSleep();

		updateState(true);

		nurseryMovements.stop();

		// Stays true until an updateState that runs after firstSetup has been cleared.
		_state.firstAnimation=true;

		foreach(CharacterComplexAnimation c in baseAnimation.GetComponentsInChildren<CharacterComplexAnimation>())
		{
			c.setup(this);
		}

		baseAnimation.setup(this);

		character.resetAnimations(true);

		guiInfo=GetComponentInParent<GUIInfo>();

		StartCoroutine(setupSleepContinue());

		firstSetup=false;
	}

	public override void initialize(Character _character)
	{
		character=_character;
		// The baby's own model plays the tree's clips; their end events move the queue on.
		character.addModel(character.animationBaby);

		initializeDone=true;

		initAll();
	}

	/// <summary>
	/// Appends the next clip without restarting the tree; does nothing before initAll or while the
	/// component is disabled.
	/// </summary>
	public override void requestAnimation()
	{
		if(initialized && enabled)
		{
			updateState(false);
		}
	}

	protected void tryUpdateState()
	{
		if(!AnimationBoolean.staticEvaluation(false,skipReset,this))
		{
			updateState(true);
		}
		else
		{
			baseAnimation.BroadcastMessage("animationSameWithStateChanged",SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A restart resets the tree and rebuilds the model's animation stack. Otherwise terminated is
	/// set for nodes evaluated during this call, and the next name from the tree is appended once.
	/// Each call first broadcasts animationChange to the tree.
	/// </summary>
	protected void updateState(bool restart=false)
	{
		if(!initialized||!enabled)
		{
			return;
		}

		if(resetAtNext)
		{
			restart=true;
		}

		if(restart)
		{
			baseAnimation.reset();
		}
		else
		{
			_state.terminated=true;
		}

		if(!firstSetup)
		{
			_state.firstAnimation=false;
		}

		baseAnimation.BroadcastMessage("animationChange",SendMessageOptions.DontRequireReceiver);

		if(character!=null)
		{
			if(restart)
			{
				character.changeAnimationInStack();
			}
			else
			{
				string anim=baseAnimation.getAnimation(); 
				character.appendAnimationOnce(anim,currentTransitionTime,0.0f,false);
			}
		}

		currentTransitionTime=defaultTransitionTime;

		if(_state.touched>0 && !restart)
		{
			_state.touched--;
		}

		if(restart)
		{
			// Feed outcome flags last only until the next restart.
			resetAnimationState();
		}
	}
	
	/// <summary>
	/// Each enable retries initAll, which returns at once after its first successful run.
	/// </summary>
	protected void OnEnable()
	{
		startSetup();
	}
	
	protected void OnDisable()
	{
	}

	public void startSetup()
	{
		startSetupDone=true;
		initAll();
	}

	/// <summary>
	/// Clears the high-chair feed outcomes and leaves highChair and highChairFeedReady unchanged.
	/// </summary>
	public void resetAnimationState()
	{
		_state.highChairFeedAccepted=false;
		_state.highChairFeedRefused=false;
		_state.highChairFeedWater=false;

		_state.highChairFeedKeys=false;
		_state.highChairFeedBall=false;
		_state.highChairFeedRattle01=false;
		_state.highChairFeedRattle02=false;
		_state.highChairFeedCar=false;
	}
}
