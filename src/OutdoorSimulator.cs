/*
 * Base class that calls step at a fixed period. Update runs step once for every whole updateTime
 * that has passed since currentTime, catching up after slow frames. OnEnable can restart that
 * clock.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class OutdoorSimulator: MonoBehaviour
{
    public float updateTime;
    public bool restartOnEnable= true;
    
    protected float currentTime;

    protected void OnEnable()
    {
        if (restartOnEnable)
        {
            currentTime= Time.time;
        }
    }

    protected void Update()
    {
        while (Time.time - currentTime > updateTime)
        {
            currentTime+= updateTime;
            step();
        }
    }

    protected abstract void step();
}
