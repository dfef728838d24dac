/*
 * Runs the washing scene. When the wash objective is active and an expansion happens outside the
 * tutorial, a fade covers the screen while the baby is moved onto the wash target, wash-only
 * objects are enabled and the character state is switched to washing. Reversing the play animation
 * undoes each step behind another fade, and a completed wash then chains straight into the dress
 * animation. The washing, expanded and inWash fields record which of these phases is in progress
 * between the message handlers.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LavatoioAnimation))]
public class WashBaby : MonoBehaviour
{
	public float fadeTime = 1;
	public string baseAnimation = "WashBaby";
	public bool washing;
	public Transform child;
	public Transform target;
	public FullscreenFade fadeCamera;
	public GameObject[] objectsToEnable;
	public GameObject[] objectsToDisable;
	public MonoBehaviour[] enable;
	public Transform backTarget;
	public MonoBehaviour[] enableAtStart;
	public InputObject sponge;
	public AudioSource sound;
	public SlotPositioning[] paperelle;
	public Objective[] objectives;
	public Ciuccio[] ciucci;
	public Objective washObjective;

	public bool followObjective;
	public IllnessObjective illnessObjective;

	protected bool expanded = false;
	protected LavatoioAnimation lavatoio;
	protected GameData game;
	public GUIInfo guiInfo;
	public PlayAnimation playAnimation;
	public PlayAnimation playAnimationDress;
	protected DressBaby dressBaby;
	protected bool inWash;
	public string gameDataString = "game";

	[HideInInspector]
	public bool completed;

	protected IEnumerator returnBack()
	{
		if(sound!=null)
		{
			sound.Stop();
		}
		yield return StartCoroutine(fade(true));

		child.GetComponentInChildren<CharacterManageDresses>().hide = false;

		foreach(Ciuccio c in ciucci)
		{
			c.delete();
		}

		foreach(SlotPositioning s in paperelle)
		{
			s.removeObject();
		}

		foreach(GameObject o in objectsToEnable)
		{
			o.SetActive(false);
		}

		foreach(GameObject o in objectsToDisable)
		{
			o.SetActive(true);
		}

		foreach(MonoBehaviour o in enable)
		{
			o.enabled = false;
		}

		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

		child.GetComponentInChildren<ChangeShadows>().castShadows(true);
		child.GetComponentInChildren<DiaperHide>().showDiaper(true);

		Sequence sequence = SwapScene.GetScene(null).GetComponent<Sequence>();
		if(!sequence.tutorial)
		{
			CharacterBase cb = child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State s = cb.state;
			s.washing = false;
			cb.state = s;
			cb.setupAnimationNow(false);
		}
		lavatoio.setupPosition(0, 0f);

		sponge.GetComponent<ChildAnimationOnDrag>().destroyDrops();

		// When the wash is completed the screen stays faded while the dress animation is chained to
		// run fast next, and fades back in once the baby is dressing; otherwise it fades back in here.
		if(completed)
		{
			playAnimation.nextFast = true;
			playAnimation.skipNextStack = true;
			playAnimation.locked = false;

			playAnimationDress.nextFast = true;
			playAnimation.playNext = playAnimationDress;
			child.GetComponentInChildren<CharacterManageDresses>().deleteAllDresses();
			while(!dressBaby.dressing) yield return null;
			yield return StartCoroutine(fade(false));
		}
		else
		{
			yield return StartCoroutine(fade(false));
			playAnimation.locked = false;
		}
	}

	protected void startPlayAnimation(bool reverse)
	{
		if(guiInfo==null)
		{
			guiInfo = GetComponentInParent<GUIInfo>();
		}
		
		bool wash = washObjective.current;
		// The wash hint shows only while playing forward with the wash objective current, and
		// washActived is cleared either way.
		guiInfo.wash = !reverse && wash;
		guiInfo.washActived = false;
		guiInfo.change();

		// Captures whether a wash was armed, unless the illness objective is current, then clears
		// washing so that the next expansion needs it set again.
		inWash = washing && !illnessObjective.current;
		washing = false;

		// Only a reverse play following an expansion that started a wash restores the scene.
		if(!inWash || !reverse || !expanded) return;

		expanded = false;
		StopAllCoroutines();
		StartCoroutine(returnBack());
	}

	protected void endPlayAnimation(bool reverse)
	{
		if(followObjective)
		{
			washing = washObjective.current;
		}

		// A forward play that started a wash hands control back to the LavatoioAnimation that
		// wash() disabled.
		if(!inWash || reverse) return;
		inWash = false;

		lavatoio.enabled = true;
	}

	protected void Start()
	{
		lavatoio = GetComponent<LavatoioAnimation>();
		dressBaby = GetComponent<DressBaby>();
	}
	
	protected void objectExpansion(bool expand)
	{
		if(game==null)
		{
			game = (SwapScene.GetScene(transform).data[gameDataString].data as GameData);
		}

		if(followObjective)
		{
			washing = washObjective.current;
		}

		// Nothing happens on collapse, when no wash is armed, or in a game with the tutorial.
		if(!washing || !expand || game.withTutorial) return;

		// Keeps the play animation locked until returnBack releases it.
		playAnimation.locked = true;

		expanded = true;

		if(guiInfo==null)
		{
			guiInfo = GetComponentInParent<GUIInfo>();
		}
		
		guiInfo.wash = true;
		guiInfo.washActived = true;
		guiInfo.change();

		StopAllCoroutines();
		StartCoroutine(wash());
	}

	protected IEnumerator fade(bool fadeIn = true)
	{
		float time = Time.time;
		while(true)
		{
			yield return null;
			// Fraction of fadeTime elapsed, reversed when fading out. With fadeTime 1 and 0.25 s
			// elapsed, the factor is 0.25 when fading in and 0.75 when fading out.
			float t = Mathf.Clamp((Time.time-time)/fadeTime,0,1);
			if(!fadeIn)
			{
				t = Mathf.Clamp(1-t,0,1);
			}
			fadeCamera.factor = t;
			// Ends on the frame the factor reaches fully covered or fully clear.
			if(t>=1&&fadeIn || t<=0&&!fadeIn) yield break;
		}
	}

	protected IEnumerator wash()
	{
		BroadcastMessage("startWash");
		lavatoio.enabled = false;

		// Reset so that returnBack takes the plain path unless something sets completed during the
		// wash.
		completed = false;

		yield return StartCoroutine(fade(true));

		foreach(Ciuccio c in ciucci)
		{
			c.delete();
		}

		foreach(GameObject o in objectsToEnable)
		{
			o.SetActive(true);
		}

		foreach(GameObject o in objectsToDisable)
		{
			o.SetActive(false);
		}

		foreach(MonoBehaviour o in enable)
		{
			o.enabled = true;
		}

		// The baby is reparented while the screen is covered so the jump is hidden; returnBack
		// moves it back onto backTarget.
		child.parent = target;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

		child.GetComponentInChildren<ChangeShadows>().castShadows(false);
		child.GetComponentInChildren<DiaperHide>().showDiaper(false);

		Sequence sequence = SwapScene.GetScene(null).GetComponent<Sequence>();
		// Character state is left untouched during the tutorial sequence.
		if(!sequence.tutorial)
		{
			CharacterBase cb = child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State s = cb.state;
			s.washing = true;
			s.washingFace = false;
			cb.state = s;
			cb.setupAnimationNow(false);
		}

		child.GetComponentInChildren<CharacterManageDresses>().hide = true;

		foreach(MonoBehaviour o in enableAtStart)
		{
			o.enabled = true;
		}

		yield return StartCoroutine(fade(false));

		if(sound!=null)
		{
			sound.Play();
		}
	}

	protected void completedAnimationNTimes()
	{
		// The sponge's input is enabled only after this message arrives.
		sponge.enabled = true;
	}
}
