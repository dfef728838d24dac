/*
 * Waits 100 frames after Start, then loads the scene named by loader through Unity's SceneManager.
 */
using UnityEngine;
using System.Collections;

public class LoadLoader : MonoBehaviour {
    public string loader = "Loader";

    protected IEnumerator Start() {
        var frames = 100;
        for(int i = 0; i < frames; ++i)
            yield return null;
        UnityEngine.SceneManagement.SceneManager.LoadScene(loader);
    }
}
