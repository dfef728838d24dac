using UnityEngine;

/// <summary>
/// The hug: while enabled the baby is held (hugging state, GUIInfo.inHugAction) and the hug time
/// goes to the hug objective. Crying stops after minimumStopCrying to maximumStopCrying seconds, or
/// earlier by rocking (InputHugBaby); either calm completes the cry objective. With sleep set the
/// baby falls asleep when the stop comes due.
/// </summary>
public class HugBaby : MonoBehaviour {
	public Transform child;
	public ObjectiveHug objective;
	public ObjectiveCry cryObjective;
	public bool sleep;
	public float minimumStopCrying = 3f;
	public float maximumStopCrying = 30f;

	protected CharacterBase characterBase;
	protected GUIInfo guiInfo;
	protected float startTime;
	protected bool crying;

	protected void OnEnable() {
		if(characterBase == null)
			characterBase = child.GetComponentInChildren<CharacterBase>();
		if(guiInfo == null)
			guiInfo = GetComponentInParent<GUIInfo>();
		startTime = Time.time;
		crying = characterBase.state.crying;
		setHugging(true);
		characterBase.stopCry(minimumStopCrying, maximumStopCrying, calmed);
	}

	protected void OnDisable() {
		// A stop still pending is dropped, and the matching canStartCry lets crying resume.
		characterBase.cancelStopCry();
		setHugging(false);
		characterBase.canStartCry();
	}

	/// <summary>
	/// Called by CharacterBase when the stop comes due, just before it clears crying.
	/// </summary>
	protected void calmed() {
		if(sleep)
			characterBase.sleepNow();
	}

	protected void setHugging(bool hugging) {
		CharacterBase.State s = characterBase.state;
		s.hugging = hugging;
		characterBase.state = s;
		characterBase.setupAnimationNow(true);
		guiInfo.inHugAction = hugging;
		guiInfo.change();
	}

	protected void Update() {
		if(objective != null && objective.current)
			objective.addTime(Time.deltaTime);
		if(crying && !characterBase.state.crying && cryObjective != null)
			cryObjective.calm(Time.time - startTime);
		crying = characterBase.state.crying;
	}
}
