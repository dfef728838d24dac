using UnityEngine;

/// <summary>
/// Rimuove un oggetto messo in una slot (slot machine). Per le slot entro cui metter un oggetto, seguire SlotPositioning.
/// </summary>
public class RemoveFromSlot : AreaActionBase
{
	protected SlotPositioning slotPositioning;
	protected AudioSource audioSource;
	public string audioRemotionTag = "removeSound";

	public override InputHighlighterButton.DraggingType type
	{
		get
		{
			// Used by click: a click removes the placed image.
			return InputHighlighterButton.DraggingType.Use; // trascina foto, click toglie l'immagine modello
		}
	}

	protected void Start()
	{
		// The SlotPositioning has to sit on the direct parent.
		slotPositioning = transform.parent.GetComponent<SlotPositioning>();
	}

	public override void partialAct(bool highlight)
	{
		slotPositioning.area.selectArea(highlight, null);
	}

	public override void act()
	{
		if (audioSource == null)
		{
			// Only the first object with the tag is used, looked up once and kept for later calls;
			// with none the removal goes on without a sound.
			var sounds = GameObject.FindGameObjectsWithTag(audioRemotionTag);
			if (sounds.Length > 0) audioSource = sounds[0].GetComponent<AudioSource>();
		}
		if (audioSource != null)
		{
			audioSource.Play();
		}
		slotPositioning.removeObject();
	}
}
