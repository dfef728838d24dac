/*
 * Holds the state of one gesture handled by SelsaNiaMultitouch: status flags, an enabled switch
 * and a priority. Subclasses override the listen methods and cancel to react to touches through
 * the parent stored by register. resetState clears every gesture flag and calls a hook.
 * exitOtherState clears fewer flags and keeps isActivable, shouldBeActive and maybeActive.
 */
using UnityEngine;

public class MultitouchEvent
{
    public bool isActive;
    public bool isEnded;
    public bool maybeEndedPermanent;
    public bool maybeEndedEvent;
    public bool isCancelled;
    public bool maybeCancelPermanent;
    public bool maybeCancelEvent;
    public bool isActivable;
    public bool shouldBeActive;
    public bool isConfirmed;
    /// <summary>
    /// Neither resetState nor exitOtherState touches completeRelease or endEvent, so both flags
    /// keep their values across resets.
    /// </summary>
    public bool completeRelease;
    public bool endEvent;
    public bool maybeActive;

    protected bool enabled;

    public float priority;

    protected SelsaNiaMultitouch parent;

    public MultitouchEvent(bool enable = true, float pr = 0)
    {
        enabled = enable;
        completeRelease = false;
        endEvent = false;
        priority = pr;
        resetState();
    }

    public bool isEnabled()
    {
        return enabled;
    }

    public virtual void enable(bool e=true)
    {
        enabled = e;
    }

    public void disable()
    {
        enable(false);
    }

    public void resetState()
    {
        isActive = false;
        isEnded = false;
        maybeEndedPermanent = false;
        maybeEndedEvent = false;
        isCancelled = false;
        maybeCancelPermanent = false;
        maybeCancelEvent = false;
        isActivable = false;
        shouldBeActive = false;
        isConfirmed = false;
        maybeActive = false;
        OnResetEvent();
    }
    public void exitOtherState()
    {
        isActive = false;
        isEnded = false;
        maybeEndedPermanent = false;
        maybeEndedEvent = false;
        isCancelled = false;
        maybeCancelPermanent = false;
        maybeCancelEvent = false;
        isConfirmed = false;
        OnExitOtherState();
    }

    protected virtual void OnResetEvent()
    {
    }

    protected virtual void OnExitOtherState()
    {
    }

    public virtual void register(SelsaNiaMultitouch multitouch)
    {
        // Subclasses read touches and events through this parent, so register must run before any
        // listen call.
        parent = multitouch;
    }

    public virtual void unregister()
    {
    }

    public virtual void listenEvent(int? i)
    {
    }

    public virtual void listenEventActive(int? n)
    {
    }

    public virtual bool cancel(bool force = false)
    {
        // The base cancel always succeeds and only sets the flag; the shown override calls it
        // first and then restores its visuals.
        isCancelled = true;
        return true;
    }

    public virtual bool isCancellationForceable()
    {
        return true;
    }
}
