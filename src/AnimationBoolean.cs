/*
 * Evaluates a configurable condition over a character's animation state: each tri-state field
 * either requires a state flag to be true, requires it to be false, or ignores it, and two integer
 * ranges bound the rocker and current game values. Nodes link into a tree through nextElements and
 * are combined with And or Or. The defaulting field switches a node from testing state to only
 * combining, or negating, its children. Callers use staticEvaluation to get a fallback value when
 * either the node or the character is missing.
 */
using UnityEngine;

public class AnimationBoolean : MonoBehaviour {
	/// <summary>
	/// Tri-state requirement: True demands that the flag be set, False demands that it be clear,
	/// and Ignored accepts either. On the defaulting field it instead picks the node's mode.
	/// </summary>
	public enum BooleanValue
	{
		True,
		False,
		Ignored
	}

	public enum BooleanType
	{
		And,
		Or
	}

	/// <summary>
	/// Compared against the negation of firstAnimation, so True matches only once a previous
	/// animation exists.
	/// </summary>
	public BooleanValue hasOldState = BooleanValue.Ignored;
	public BooleanValue defaulting = BooleanValue.Ignored;
	public BooleanValue terminated = BooleanValue.Ignored;
	public BooleanValue dressing = BooleanValue.Ignored;
	public BooleanValue washing = BooleanValue.Ignored;
	public BooleanValue washingFace = BooleanValue.Ignored;
	public BooleanValue feeding = BooleanValue.Ignored;
	public BooleanValue sleeping = BooleanValue.Ignored;
	public BooleanValue crying = BooleanValue.Ignored;
	public BooleanValue preHugging = BooleanValue.Ignored;
	public BooleanValue hugging = BooleanValue.Ignored;
	public BooleanValue quiltUp = BooleanValue.Ignored;
	public BooleanValue rattling = BooleanValue.Ignored;
	public BooleanValue pacifier = BooleanValue.Ignored;
	public BooleanValue duck = BooleanValue.Ignored;
	public BooleanValue musicBox = BooleanValue.Ignored;
	public BooleanValue peluche = BooleanValue.Ignored;
	public BooleanValue outdoor = BooleanValue.Ignored;
	public BooleanValue outdoorCrying = BooleanValue.Ignored;
	public BooleanValue awake = BooleanValue.Ignored;
	public BooleanValue touched = BooleanValue.Ignored;
	public BooleanValue crawling = BooleanValue.Ignored;
	public BooleanValue crawlingDown = BooleanValue.Ignored;
	public BooleanValue crawlingUpDown = BooleanValue.Ignored;
	public BooleanValue crawlingUp = BooleanValue.Ignored;
	public BooleanValue crawlingStop = BooleanValue.Ignored;
	public BooleanValue highChair = BooleanValue.Ignored;
	public BooleanValue highChairFeedReady = BooleanValue.Ignored;
	public BooleanValue highChairFeedAccepted = BooleanValue.Ignored;
	public BooleanValue highChairFeedRefused = BooleanValue.Ignored;
	public BooleanValue highChairFeedWater = BooleanValue.Ignored;
	public BooleanValue highChairFeedKeys = BooleanValue.Ignored;
	public BooleanValue highChairFeedBall = BooleanValue.Ignored;
	public BooleanValue highChairFeedRattle01 = BooleanValue.Ignored;
	public BooleanValue highChairFeedRattle02 = BooleanValue.Ignored;
	public BooleanValue highChairFeedCar = BooleanValue.Ignored;
	public BooleanValue walker = BooleanValue.Ignored;
	public BooleanValue walkerMove = BooleanValue.Ignored;
	public BooleanValue walkerStarted = BooleanValue.Ignored;
	public BooleanValue walkerForward = BooleanValue.Ignored;
	public BooleanValue walkerAccelerate = BooleanValue.Ignored;
	public BooleanValue walkerDecelerate = BooleanValue.Ignored;
	public BooleanValue walkerRun = BooleanValue.Ignored;
	public BooleanValue walkerHit = BooleanValue.Ignored;
	public BooleanValue walkerEnded = BooleanValue.Ignored;
	public BooleanValue illness = BooleanValue.Ignored;
	public BooleanValue illness1 = BooleanValue.Ignored;
	public BooleanValue illness2 = BooleanValue.Ignored;
	public BooleanValue illness3 = BooleanValue.Ignored;
	public BooleanValue curingIllness = BooleanValue.Ignored;
	public BooleanValue curingSneeze = BooleanValue.Ignored;
	public BooleanValue rocking = BooleanValue.Ignored;
	/// <summary>
	/// Inclusive bounds on state.rocker, where a negative value disables that side. With rockerMin
	/// 2 and rockerMax 4, a rocker of 5 fails and a rocker of 3 passes.
	/// </summary>
	public int rockerMin = -1;
	public int rockerMax = -1;
	public BooleanValue birthday = BooleanValue.Ignored;
	public BooleanValue birthdayWait1 = BooleanValue.Ignored;
	public BooleanValue birthdayWait2 = BooleanValue.Ignored;
	public BooleanValue birthdayOpen = BooleanValue.Ignored;
	public BooleanValue birthdayWirstle = BooleanValue.Ignored;
	public BooleanValue birthdayCandle = BooleanValue.Ignored;
	public BooleanValue walking = BooleanValue.Ignored;
	public BooleanValue carpet = BooleanValue.Ignored;
	
	/// <summary>
	/// Inclusive bounds on state.currentGame, each disabled when negative, checked the same way as
	/// the rocker range.
	/// </summary>
	public int currentGameMin = -1;
	public int currentGameMax = -1;
	
	/// <summary>
	/// Decides how this node's own result and its nextElements combine. With defaulting True, the
	/// combination is negated.
	/// </summary>
	public BooleanType booleanType;
	/// <summary>
	/// Evaluates against characterBase.oldState instead of the current state.
	/// </summary>
	public bool checkOldState;
	
	/// <summary>
	/// Child conditions, evaluated in order. A null entry counts as false through the fallback that
	/// staticEvaluation is given.
	/// </summary>
	public AnimationBoolean[] nextElements;

	/// <summary>
	/// Returns std when the node or the character is missing, so an unassigned condition yields the
	/// caller's chosen default instead of throwing.
	/// </summary>
	public static bool staticEvaluation(bool std, AnimationBoolean boolean, CharacterBase characterBase)
	{
		if(characterBase == null || boolean == null) return std;
		return boolean.evaluate(characterBase);
	}

	/// <summary>
	/// Treats a missing character as being on its first animation.
	/// </summary>
	public static bool firstAnimation(CharacterBase characterBase)
	{
		if(characterBase==null) return true;
		return characterBase.state.firstAnimation;
	}
	
	/// <summary>
	/// With defaulting Ignored, the node ANDs every state test and combines that with its children
	/// by booleanType, returning as soon as the outcome is fixed. With defaulting False, the state
	/// tests are skipped and only the children's combination is returned; with True, that same
	/// combination is negated. Without children, True returns true and False returns false.
	/// </summary>
	public bool evaluate(CharacterBase characterBase)
	{
		// Starts true for Ignored and True and false for False. The state tests only run for
		// Ignored.
		bool result = defaulting!=BooleanValue.False;
		
		if(defaulting==BooleanValue.Ignored)
		{
			CharacterBase.State state = checkOldState?characterBase.oldState:characterBase.state;
			result &= satisfied(hasOldState,!state.firstAnimation);
			result &= satisfied(terminated,state.terminated);
			result &= satisfied(dressing,state.dressing);
			result &= satisfied(washing,state.washing);
			result &= satisfied(washingFace,state.washingFace);
			result &= satisfied(feeding,state.feeding);
			result &= satisfied(sleeping,state.sleeping);
			result &= satisfied(crying,state.crying);
			result &= satisfied(preHugging,state.preHugging);
			result &= satisfied(hugging,state.hugging);
			result &= satisfied(quiltUp,state.quiltUp);
			result &= satisfied(rattling,state.rattling);
			result &= satisfied(pacifier,state.pacifier);
			result &= satisfied(duck,state.duck);
			result &= satisfied(musicBox,state.musicBox);
			result &= satisfied(peluche,state.peluche);
			result &= satisfied(outdoor,state.outdoor);
			result &= satisfied(outdoorCrying,state.outdoorCrying);
			result &= satisfied(awake,state.awake);
			// touched is a counter, so any positive value counts as touched.
			result &= satisfied(touched,state.touched>0);
			result &= satisfied(crawling,state.crawling);
			result &= satisfied(crawlingDown,state.crawlingDown);
			result &= satisfied(crawlingUpDown,state.crawlingUpDown);
			result &= satisfied(crawlingUp,state.crawlingUp);
			result &= satisfied(crawlingStop,state.crawlingStop);
			result &= satisfied(highChair,state.highChair);
			result &= satisfied(highChairFeedReady,state.highChairFeedReady);
			result &= satisfied(highChairFeedAccepted,state.highChairFeedAccepted);
			result &= satisfied(highChairFeedRefused,state.highChairFeedRefused);
			result &= satisfied(highChairFeedWater,state.highChairFeedWater);
			result &= satisfied(highChairFeedKeys,state.highChairFeedKeys);
			result &= satisfied(highChairFeedBall,state.highChairFeedBall);
			result &= satisfied(highChairFeedRattle01,state.highChairFeedRattle01);
			result &= satisfied(highChairFeedRattle02,state.highChairFeedRattle02);
			result &= satisfied(highChairFeedCar,state.highChairFeedCar);
			result &= satisfied(walker,state.walker);
			result &= satisfied(walkerMove,state.walkerMove);
			result &= satisfied(walkerStarted,state.walkerStarted);
			result &= satisfied(walkerForward,state.walkerForward);
			result &= satisfied(walkerAccelerate,state.walkerAccelerate);
			result &= satisfied(walkerDecelerate,state.walkerDecelerate);
			result &= satisfied(walkerRun,state.walkerRun);
			result &= satisfied(walkerHit,state.walkerHit);
			result &= satisfied(walkerEnded,state.walkerEnded);
			result &= satisfied(illness,state.illness);
			result &= satisfied(illness1,state.illness1);
			result &= satisfied(illness2,state.illness2);
			result &= satisfied(illness3,state.illness3);
			result &= satisfied(curingIllness,state.curingIllness);
			result &= satisfied(curingSneeze,state.curingSneeze);
			result &= satisfied(rocking,state.rocking);
			result &= satisfied(birthday,state.birthday);
			result &= satisfied(birthdayWait1,state.birthdayWait1);
			result &= satisfied(birthdayWait2,state.birthdayWait2);
			result &= satisfied(birthdayOpen,state.birthdayOpen);
			result &= satisfied(birthdayWirstle,state.birthdayWirstle);
			result &= satisfied(birthdayCandle,state.birthdayCandle);
			result &= satisfied(walking,state.walking);
			result &= satisfied(carpet,state.carpet);

			if(rockerMin>=0)
			{
				result &= state.rocker >= rockerMin;
			}
			
			if(rockerMax>=0)
			{
				result &= state.rocker <= rockerMax;
			}

			if(currentGameMin>=0)
			{
				result &= state.currentGame >= currentGameMin;
			}
			
			if(currentGameMax>=0)
			{
				result &= state.currentGame <= currentGameMax;
			}
		}

		if(nextElements.Length==0)
		{
			return result;
		}
		
		// Seeded to the identity of the operation, true for And and false for Or, so a scan that
		// never breaks leaves it unchanged.
		bool nextResult = booleanType == BooleanType.And;
		switch(booleanType)
		{
		case BooleanType.And:
			// An Ignored node acts as the first operand: a failed own test already decides an And,
			// just as a passing one decides an Or below.
			if(defaulting==BooleanValue.Ignored && !result) return false;
			foreach(AnimationBoolean b in nextElements)
			{
				// Children are passed false as the fallback, so null entries fail an And and never
				// satisfy an Or.
				if(!staticEvaluation(false,b,characterBase))
				{
					nextResult = false;
					if(defaulting==BooleanValue.Ignored) return false;
					break;
				}
			}
			break;
		case BooleanType.Or:
			if(defaulting==BooleanValue.Ignored && result) return true;
			foreach(AnimationBoolean b in nextElements)
			{
				if(staticEvaluation(false,b,characterBase))
				{
					nextResult = true;
					if(defaulting==BooleanValue.Ignored) return true;
					break;
				}
			}
			break;
		}
		
		// Example: defaulting True with And and children evaluating true then false gives
		// nextResult false, so true is returned, acting as a NAND. Ignored nodes only get here
		// when their own result was true for And or false for Or, so nextResult alone is the
		// answer.
		switch(defaulting)
		{
		case BooleanValue.True:
			return !nextResult;
		default:
			return nextResult;
		}
	}

	/// <summary>
	/// Checks one flag against its requirement. Ignored always passes, so it leaves the AND of the
	/// state tests unchanged.
	/// </summary>
	protected bool satisfied(BooleanValue value, bool b)
	{
		switch(value)
		{
		case BooleanValue.True:
			return b;
		case BooleanValue.False:
			return !b;
		default:
			return true;
		}
	}
}
