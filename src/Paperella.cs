/*
 * Duck toy. A touch may complete the Paperelle objective and plays one random sound from the
 * duck's AudioSources.
 */
using UnityEngine;

public class Paperella : MonoBehaviour, TouchGesture.ITouchGesture {
    [HideInInspector]
    public Paperelle paperelle;
    protected AudioSource[] audioSources;

    public bool withObjective = true;

    protected System.Random random = new System.Random();

    public void act() {
        // GetComponent returns the first AudioSource. While it plays, the whole touch is ignored,
        // objective included.
        if(GetComponent<AudioSource>() != null && GetComponent<AudioSource>().isPlaying)
            return;
        if(withObjective)
            paperelle.objectiveSetup();
        foreach(var source in audioSources)
            source.Stop();
        // Every source is stopped first, then one index is chosen across all the cached sources.
        if(this.GetComponent<AudioSource>() != null)
            audioSources[random.Next(audioSources.Length)].Play();
    }

    /// <summary>
    /// Enables the input object and caches the AudioSources; act relies on this cache.
    /// </summary>
    protected void instantiated() {
        var io = GetComponent<InputObject>();
        if(io)
            io.enabled = true;
        audioSources = GetComponents<AudioSource>();
    }

    public void deleted() {
        GetComponent<InputObject>().enabled = false;
        // Asks ancestors to rescan the input stack; nothing fails if none handles the message.
        SendMessageUpwards("rescanInputStackFast", SendMessageOptions.DontRequireReceiver);
    }
}
