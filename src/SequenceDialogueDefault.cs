/*
 * Shared fallback references for SequenceDialogue components beneath it; each dialogue copies the
 * ones it leaves unset on its first run.
 */
using UnityEngine;

public class SequenceDialogueDefault : MonoBehaviour {
	public DrLiveChange drLive;
	public WaitForNextMessage wait;
	public HideDrLive textBox;
	public SyncronizeText syncronizer;
	public GameObject[] objectsToEnable;
	public MonoBehaviour[] behavioursToEnable;
	public MonoBehaviour[] behavioursToDisable;
	public SkipFontAnimation firstWait;
	public WaitForInput secondWait;
	public FontFormatterBase fontFormatter;
	public FontFormatterTextPro textForTest;
}
