/*
 * Plays a multi-message dialogue. Message keys come from formatting baseString with 0, 1, 2 and so
 * on until the internationalization lookup stops matching. Each message goes through the text
 * synchronizer, and the step waits for receivedInput before the next one. Unset references are
 * filled once from a SequenceDialogueDefault on a parent. In auto-page mode, texts are joined and
 * split into pages by textForTest, and back() closes the dialogue state after the last message.
 */
using UnityEngine;
using System.Collections;

public class SequenceDialogue : SequenceAction {
	public string baseString;
	public DrLiveChange drLive;
	public int pose;
	public WaitForNextMessage wait;
	public HideDrLive textBox;
	public HelpAction helpAction;
	public float waitTime;
	/// <summary>
	/// Never set true here: actMessage polls it, and the wait components are handed this sequence.
	/// </summary>
	[HideInInspector]
	public bool receivedInput = false;
	public SyncronizeText syncronizer;
	public GameObject[] objectsToEnable;
	public MonoBehaviour[] behavioursToEnable;
	public MonoBehaviour[] behavioursToDisable;
	public bool disableAtEnd;
	public bool useDefault = true;
	public SkipFontAnimation firstWait;
	public WaitForInput secondWait;
	public FontFormatterBase fontFormatter;
	public bool backArrow;
	/// <summary>
	/// Key shown before the dialogue when emptyDrLive is set.
	/// </summary>
	public string empty = "empty";
	public bool emptyDrLive = true;
	public bool lastMessageWait = true;
	public bool waitCompletingShowDrLive = true;
	public bool disableDrLiveAtEnd;
	public FontFormatterTextPro textForTest;
	public bool setupColor = true;

	/// <summary>
	/// True from the start of showDrLive until back(), so back() acts at most once per run.
	/// </summary>
	protected bool inAct = false;
	protected Renderer meshRenderer;
	protected bool initialized = false;

	/// <summary>
	/// Asymmetric: true activates objectsToEnable and enables behavioursToEnable, while false only
	/// disables behavioursToDisable and leaves the enabled ones on.
	/// </summary>
	protected void enableDisable(bool enable) {
		if (!enable) {
			foreach (MonoBehaviour m in behavioursToDisable)
				m.enabled = false;
			return;
		}
		foreach (GameObject o in objectsToEnable)
			o.SetActive (true);
		foreach (MonoBehaviour m in behavioursToEnable)
			m.enabled = enable;
	}

	protected IEnumerator actMessage(bool last, string str, InternationalizationBase internationalization, bool continueArrow=false) {
		if (fontFormatter != null) {
			// An arrow is drawn unless this is the last message with neither a final wait nor a
			// back arrow.
			fontFormatter.addArrow = (!last || lastMessageWait || backArrow);
			// Arrow index: textForTest.continueArrow for a page that continues, 1 for a final back
			// arrow, otherwise 0.
			if (continueArrow)
				fontFormatter.arrowNumber = textForTest.continueArrow;
			else
				fontFormatter.arrowNumber = (backArrow && last) ? 1 : 0;
			fontFormatter.changeArrowMaterial();
		}
		// A waitTime of 0 skips the delay entirely.
		if (waitTime != 0)
			yield return new WaitForSeconds (waitTime);
		syncronizer.database = internationalization;
		syncronizer.baseString = str;
		syncronizer.update ();
		textBox.enable ();
		enableDisable (true);
		if (firstWait != null) {
			firstWait.enabled = true;
			// For a last message without a final wait, firstWait gets this sequence and the code
			// waits until all touches lift before going on.
			if (last && !lastMessageWait) {
				firstWait.sequence = this;
				while (Input.touchCount > 0)
					yield return null;
			}
			// In that case no second wait is chained; otherwise secondWait follows firstWait.
			firstWait.successiveWait = (last && !lastMessageWait) ? null : secondWait;
		}
		receivedInput = false;
		// Blocks frame by frame until receivedInput is set true.
		while (!receivedInput)
			yield return null;
		enableDisable (false);
		if (last)
			back ();
	}

	public override IEnumerator act (SwapScene scene)
	{
		return showDrLive (scene);
	}

	protected IEnumerator showDrLive(SwapScene scene) {
		// Defaults are merged only on the first run; references already set and non-empty arrays
		// take priority over the parent's.
		if (!initialized) {
			SequenceDialogueDefault def = null;
			if (useDefault)
				def = GetComponentInParent<SequenceDialogueDefault> ();
			if (def != null) {
				drLive = drLive != null ? drLive : def.drLive;
				wait = wait != null ? wait : def.wait;
				textBox = textBox != null ? textBox : def.textBox;
				syncronizer = syncronizer != null ? syncronizer : def.syncronizer;
				objectsToEnable = objectsToEnable.Length > 0 ? objectsToEnable : def.objectsToEnable;
				behavioursToEnable = behavioursToEnable.Length > 0 ? behavioursToEnable : def.behavioursToEnable;
				behavioursToDisable = behavioursToDisable.Length > 0 ? behavioursToDisable : def.behavioursToDisable;
				firstWait = firstWait != null ? firstWait : def.firstWait;
				secondWait = secondWait != null ? secondWait : def.secondWait;
				fontFormatter = fontFormatter != null ? fontFormatter : def.fontFormatter;
				textForTest = textForTest != null ? textForTest : def.textForTest;
			}
			initialized = true;
		}
		inAct = true;
		InternationalizationBase internationalization = scene.internationalization;
		if (emptyDrLive) {
			syncronizer.database = internationalization;
			syncronizer.baseString = empty;
			syncronizer.update ();
		}
		// Waits for the text box to report completed; yielding false just waits one frame, like
		// yielding null.
		if (waitCompletingShowDrLive)
			while (!textBox.completed) {
				yield return false;
			}
		if (wait != null)
			wait.sequence = this;
		receivedInput = false;
		drLive.position = pose;
		// The renderer is cached, and material keeps slot 0 as it was before the messages so it
		// can be written back at the end.
		if (fontFormatter != null && meshRenderer == null)
			meshRenderer = fontFormatter.GetComponent<MeshRenderer> ();
		Material material = null;
		if (fontFormatter != null) {
			if (meshRenderer != null)
				material = meshRenderer.materials [0];
			else {
				material = null;
			}
		}
		string str = string.Empty;
		// Auto-paging is on only when textForTest exists and syncronizer.updateWithString is set.
		bool autoPages = textForTest != null && syncronizer.updateWithString;
		// Example: baseString 'intro{0}' tries intro0, intro1 and so on; the loop ends at the
		// first missing key, and a message is last when the following key is missing.
		for (int i = 0; ; i++) {
			string name = string.Format (baseString, i);
			InternationalizationBase.Parameters pars = internationalization.genericParameters (name, null);
			if (!pars.match) {
				// At the end, slot 0 gets back the material saved at the start, which first takes
				// on the current color when setupColor is set.
				if (material != null) {
					if (setupColor)
						material.color = meshRenderer.materials[0].color;
					Material[] materials = meshRenderer.materials;
					materials [0] = material;
					meshRenderer.materials = materials;
				}
				break;
			}
			string next = string.Format (baseString, i + 1);
			bool last = false;
			if (!internationalization.match (next, null))
				last = true;
			// Texts accumulate, separated by spaces, until the last message or one flagged
			// newPage, then are split into pages. Every page before the final one shows the
			// continue arrow and is never treated as last.
			if (autoPages) {
				if (str != string.Empty)
					str += " ";
				str += pars.value;
				if (!last && !pars.newPage)
					continue;
				else {
					FontFormatterTextPro.SplitData split;
					while (true) {
						split = textForTest.splitInPage (str);
						yield return StartCoroutine (actMessage (split.last == string.Empty ? last : false,
							split.first, internationalization, split.last != string.Empty));
						str = split.last;
						if (str == string.Empty)
							break;
					}
				}
			} else {
				// Without auto-paging, the key itself becomes the synchronizer's baseString.
				yield return StartCoroutine (actMessage (last, name, internationalization));
			}
			str = string.Empty;
		}
		yield return null;
	}

	/// <summary>
	/// Ends the dialogue state at most once, disabling behavioursToDisable and, when
	/// disableDrLiveAtEnd is set, the text box.
	/// </summary>
	public void back() {
		if (!inAct)
			return;
		inAct = false;
		enableDisable (false);
		if (disableDrLiveAtEnd)
			textBox.disable (false);
	}

}
