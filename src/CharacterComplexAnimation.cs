/*
 * Base node of a tree that produces animation clip names on demand. Each node keeps two
 * enumerators created at reset, one over its full sequence and one over its optional transition
 * node. getAnimation pulls one name at a time and returns null once the sequence is exhausted.
 * Subclasses override animations, start with getBaseAnimations so the transition plays first, and
 * reach child nodes through getAnimations, which resumes each child where it left off.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public abstract class CharacterComplexAnimation : MonoBehaviour
{
	public CharacterComplexAnimation transition;

	public AnimationBoolean doTransition;
	public AnimationBoolean doReset;
	public AnimationBoolean doResetTransition;
	public AnimationBoolean propagateReset;

	public bool loop=false;

	public bool invertDoTransition=false;

	protected CharacterBase characterBase;

	protected IEnumerator<string> enumerator;
	protected IEnumerator<string> baseEnumerator;

	protected bool transitionPlayed=false;
	protected bool propagate=false;

	public string animationReference=string.Empty;

	public virtual bool isActive {get; protected set;}

	protected bool firstReset=true;

	public void setup(CharacterBase c)
	{
		characterBase=c;
		onSetup();
		reset();
	}

	/// <summary>
	/// Keeps the current position unless this is the first reset or doReset is true; propagate
	/// tells subclasses whether to reset their children too.
	/// </summary>
	public virtual void reset()
	{
		if(firstReset || AnimationBoolean.staticEvaluation(true,doReset,characterBase))
		{
			enumerator=animations().GetEnumerator();
			baseEnumerator=baseAnimations().GetEnumerator();
		}

		if(AnimationBoolean.staticEvaluation(true,doResetTransition,characterBase))
		{
			if(transition!=null)
			{
				transition.reset();
			}
		}

		isActive=false;
		propagate=AnimationBoolean.staticEvaluation(true,propagateReset,characterBase);

		onReset();
		transitionPlayed=false;
		firstReset=false;
	}

	protected virtual void onSetup()
	{
	}

	protected virtual void onReset()
	{
	}

	/// <summary>
	/// Creates the enumerator lazily, so a pull before the first reset still works.
	/// </summary>
	public string getAnimation()
	{
		if(enumerator==null)
		{
			enumerator=animations().GetEnumerator();
		}

		if(!enumerator.MoveNext())
		{
			return null;
		}

		return enumerator.Current;
	}

	protected string getBaseAnimation()
	{
		if(baseEnumerator==null)
		{
			baseEnumerator=baseAnimations().GetEnumerator();
		}

		if(!baseEnumerator.MoveNext())
		{
			return null;
		}

		return baseEnumerator.Current;
	}
	
	/// <summary>
	/// Pulls from this node's shared enumerator, so stopping partway leaves the node positioned for
	/// its next caller.
	/// </summary>
	public IEnumerable<string> getAnimations()
	{
		while(true)
		{
			string anim=getAnimation();
			
			if(anim!=null)
			{
				yield return anim;
			}
			else
			{
				break;
			}
		}
	}

	protected IEnumerable<string> getBaseAnimations()
	{
		while(true)
		{
			string anim=getBaseAnimation();
			
			if(anim!=null)
			{
				yield return anim;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// A non-empty str replaces the node's own clips.
	/// </summary>
	protected IEnumerable<string> processAnimation(CharacterComplexAnimation anim,string str=null)
	{
		if(str==null ||
		   str==string.Empty)
		{
			foreach (string s in anim.getAnimations())
			{
				yield return s;
			}
		}
		else
		{
			yield return str;
		}
	}

	protected bool fastEvaluation(AnimationBoolean boolean,bool std=false)
	{
		if(characterBase==null)
		{
			characterBase=GetComponentInParent<CharacterBase>();
		}

		return AnimationBoolean.staticEvaluation(std,boolean,characterBase);
	}

	/// <summary>
	/// Lazy: isActive turns true on the first pull, not at the call. The transition is skipped on
	/// the character's first animation, and transitionPlayed is set even when no transition node is
	/// assigned.
	/// </summary>
	public IEnumerable<string> baseAnimations()
	{
		isActive=true;

		bool doTrans=AnimationBoolean.staticEvaluation(invertDoTransition,doTransition,characterBase);

		if(invertDoTransition)
		{
			doTrans=!doTrans;
		}

		if(doTrans && !AnimationBoolean.firstAnimation(characterBase))
		{
			if(transition!=null)
			{
				foreach (string anim in transition.getAnimations())
				{
					yield return anim;
				}
			}
			
			transitionPlayed=true;
		}
	}

	public virtual IEnumerable<string> animations()
	{
		return baseAnimations();
	}

	/// <summary>
	/// Reports completion to parents only for nodes that have a reference name.
	/// </summary>
	protected virtual void animationEnded()
	{
		if(animationReference==string.Empty)
		{
			return;
		}

		SendMessageUpwards("highLevelAnimationEndedUp",animationReference,SendMessageOptions.DontRequireReceiver);
	}
}
