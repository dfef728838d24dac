/*
 * Frees memory by forcing garbage collection and, when unloadAssets is set, unloading unused
 * assets. In fast continuous mode one endless coroutine cleans every frame, while the slower
 * continuous path starts a one-shot cleanup each Update. Otherwise cleanup runs every collectTime
 * seconds. cleanMemory and destroy trigger an immediate cleanup.
 */
using UnityEngine;
using System.Collections;

public class Destroyer : MonoBehaviour
{
	public int collectTime = 10;
	public bool eraseMemoryContinuous = true;
	public bool eraseMemoryFast = true;
	public bool collectEveryFrame = true;
    public bool unloadAssets;

	protected float oldTime = -1;

	protected bool unloadingActivated = false;
	protected void Update()
	{
		if (eraseMemoryContinuous)
        {
			if (eraseMemoryFast)
            {
				// unloading sets the flag synchronously when started, so later frames don't start
				// another copy.
				if(!unloadingActivated)
					StartCoroutine("unloading");
			}
            else
            {
				if(unloadingActivated)
                {
					StopCoroutine("unloading");
					
					unloadingActivated = false;
				}
                StartCoroutine(cleaningSimple());
			}
		}
        else 
        {
			// A negative oldTime forces the first cleanup; e.g. collectTime 10 then repeats every
			// 10 seconds, and 0 turns it off.
			if(collectTime>0 && (oldTime<0 || Time.time-oldTime >= collectTime))
            {
				oldTime = Time.time;
				StartCoroutine(cleanAction());
			}
		}

		// When this is set, Update collects each frame, so the coroutines skip their own collect.
		if(collectEveryFrame)
			System.GC.Collect();

	}

    protected IEnumerator cleaningSimple(){

        if(!collectEveryFrame)
            System.GC.Collect();
        if (unloadAssets)
            yield return Resources.UnloadUnusedAssets();
    }

	protected IEnumerator unloading()
	{
		unloadingActivated = true;
		yield return null;
        while (true)
        {
			if(!collectEveryFrame)
				System.GC.Collect();

            if (unloadAssets)
                yield return Resources.UnloadUnusedAssets();
            else yield return null;
        }

		
	}
	
	protected IEnumerator cleanAction()
	{
		if(!collectEveryFrame)
			System.GC.Collect();
		yield return null;

        if (unloadAssets)
            yield return Resources.UnloadUnusedAssets();
    }

	public void cleanMemory()
	{
		enabled = true;
		StartCoroutine (cleanAction ());
		oldTime = Time.time;
	}

	public void destroy (Object obj)
	{
		enabled = true;
		Destroy (obj);
		cleanMemory ();
	}
}
