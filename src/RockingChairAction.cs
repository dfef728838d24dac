/*
 * Runs the rocking-chair minigame. setup instantiates the chair inactive; the forward end of the
 * PlayAnimation runs start, which fades out, places the chair and the child, swaps scene objects
 * and inputs, and launches anim. anim moves the rocking position by device tilt plus a pull back
 * to the middle, samples the chair's clip at that position, and shows coins one at a time that are
 * collected when the rock reaches their side. After the last coin it schedules goBackLater, and
 * the reverse animation runs stop, which restores everything and destroys the chair instance.
 * Fades go through fadeCamera.factor, and start or stop replaces whichever of the two is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class RockingChairAction : MonoBehaviour {
    public FullscreenFade fadeCamera;
    public Transform targetPosition;
    public Transform backTarget;
    public BarDragInfo[] bars;
    public PlayAnimation playAnimation;
    public Transform child;
    public InputObject[] inputs;
    
    public float fadeTime = 1;
    
    /// <summary>
    /// anim waits coinsStartTime seconds before the first coin's wait; each coin then waits a
    /// random time between the Wait bounds and stays for a random time between the Duration bounds.
    /// </summary>
    public float coinsStartTime = 5;
    public float coinsWaitTimeMin = 1;
    public float coinsWaitTimeMax = 3;
    public float coinsDurationTimeMin = 3;
    public float coinsDurationTimeMax = 7;
    
    public float endAfter = 5;
    
    /// <summary>
    /// Tilt is scaled by accelerationMultiplier and clamped to accelerationLimit, the total
    /// acceleration to globalAccelerationLimit and the speed to globalSpeedLimit.
    /// proportionalConstant pulls toward 0.5, and friction is the share of the offset from 0.5 lost
    /// per second.
    /// </summary>
    public float accelerationMultiplier = 1;
    public float accelerationLimit = 0.1f;
    
    public float globalAccelerationLimit = 1;
    
    public float friction = 0.15f;
    
    public float globalSpeedLimit = 0.3f;
    
    public float proportionalConstant = 1;
    
    //smoothing of acceleration
    public float smoothPower = 0.3f;
    
    public GameObject[] hideObjects;
    public GameObject[] showObjects;
    public PushableGUI[] pushableGUIs;
    public Ciuccio[] ciucci;
    
    public int coinNumber = 10;
    
    public Objective objective;
    
    public TextMonitor coinMonitor;
    
    public AudioSource coinSound;
    
    protected BackStack backStack;
    protected GameObject rockingChairBase;
    
    protected InputStack inputStack;
    
    protected CharacterBase characterBase;
    
    protected RockingChairInGame currentRockingChair;
    
    protected Animation rockingAnimation;
    protected AnimationState animationState;
    /// <summary>
    /// Normalized time of the rocking clip, 0 to 1, with 0.5 as rest.
    /// </summary>
    protected float position;
    
    protected System.Random random = new System.Random();
    
    protected IEnumerator currentAnimation;
    
    /// <summary>
    /// Decided once per session in start from objective.done; coins are shown and counted only
    /// while this is true.
    /// </summary>
    protected bool withCoins;
    
    /// <summary>
    /// time is the wait after the previous coin's scheduled end, and duration is how long the coin
    /// stays visible.
    /// </summary>
    protected struct Coin {
        public RockingChairCoin coin;
        public float time;
        public float duration;
    }
    
    protected float currentAccelerometer () {
        return -Input.acceleration.x;
    }
    
    protected void Start () {
        backStack = BackStack.getBackStack();
        inputStack = SwapScene.GetScene(transform).inputStack;
    }
    
    /// <summary>
    /// The chair is created inactive and destroyed by stop, so this has to run before each start.
    /// </summary>
    public void setup (GameObject rockingChair) {
        rockingChairBase = Instantiate(rockingChair) as GameObject;
        currentRockingChair = rockingChairBase.GetComponentInChildren<RockingChairInGame>();
        rockingChairBase.SetActive(false);
    }
    
    /// <summary>
    /// Only the forward end starts the session; a running start or stop is stopped first.
    /// </summary>
    protected void endPlayAnimation (bool reverse) {
        if (reverse) {
            return;
        }
        if (currentAnimation != null) {
            StopCoroutine(currentAnimation);
        }
        currentAnimation = start();
        StartCoroutine(currentAnimation);
    }
    
    protected void startPlayAnimation (bool reverse) {
        StopCoroutine("animate");
        if (!reverse) {
            return;
        }
        //we gotta stop this
        if (currentAnimation != null) {
            StopCoroutine(currentAnimation);
        }
        currentAnimation = stop();
        StartCoroutine(currentAnimation);
    }
    
    /// <summary>
    /// fadeIn ramps factor from 0 to 1 over fadeTime, and false ramps it from 1 to 0; the first
    /// step comes a frame after starting.
    /// </summary>
    protected IEnumerator fade (bool fadeIn = true) {
        float time = Time.time;
        while (true) {
            yield return null;
            float t = Mathf.Clamp((Time.time - time) / fadeTime, 0, 1);
            if (!fadeIn) {
                t = Mathf.Clamp (1 - t, 0, 1);
            }
            fadeCamera.factor = t;
            if (t >= 1 && fadeIn || t <= 0 && !fadeIn) {
                break;
            }
        }
    }
    
    protected IEnumerator coins () {
        // Coins are shuffled by sorting on random keys. Each coin gets its own random fraction for
        // wait and duration, mapped with Lerp: with bounds 1 and 3, a fraction of 0.25 gives 1.5
        // seconds.
        RockingChairCoin[] shuffledCoins = currentRockingChair.coins.OrderBy(x => random.Next()).ToArray();
        float[] shuffledTimes = shuffledCoins.Select(x => (float)random.NextDouble()).ToArray();
        float[] shuffledDurations = shuffledCoins.Select(x => (float)random.NextDouble()).ToArray();
        
        for (int i = 0; i < shuffledCoins.Length; i++) {
            Coin coin = new Coin();
            coin.coin = shuffledCoins[i];
            coin.time = Mathf.Lerp(coinsWaitTimeMin, coinsWaitTimeMax, shuffledTimes[i]);
            coin.duration = Mathf.Lerp(coinsDurationTimeMin, coinsDurationTimeMax, shuffledDurations[i]);
            yield return coin;
        }
    }
    
    /// <summary>
    /// When showing, selfSufficient PushableGUIs get nextShowTime 0 and nextShowCount 2 before
    /// being disabled, so their fade-out now and their fade-in on return are both instant.
    /// </summary>
    protected void setup (bool show) {
        foreach (GameObject o in hideObjects) {
            o.SetActive(!show);
        }
        foreach (GameObject o in showObjects) {
            o.SetActive(show);
        }
        changeState(show);
        foreach (PushableGUI g in pushableGUIs) {
            if (show) {
                g.nextShowTime = 0;
                g.nextShowCount = 2;
            }
            g.enabled = !show;
        }
    }
    
    /// <summary>
    /// The state is read, edited and assigned back, and setupAnimationNow applies it at once.
    /// </summary>
    protected void changeState (bool show) {
        if (characterBase == null) {
            characterBase = child.GetComponentInChildren<CharacterBase>();
        }
        CharacterBase.State state = characterBase.state;
        state.rocking = show;
        //even when rocking is disactivated, since the animation has the effect of a rocker.
        state.rocker = currentRockingChair.rocker;
        characterBase.state = state;
        characterBase.setupAnimationNow(false);
    }
    
    /// <summary>
    /// The clip plays at speed 0, so setting normalized time and sampling makes the pose follow
    /// position exactly.
    /// </summary>
    protected void setupPosition(float p) {
        position = p;
        animationState.normalizedTime = p;
        rockingAnimation.Sample();
    }
    
    protected IEnumerator start () {
        // A pending goBackLater from an earlier session is cancelled so it cannot end this one;
        // backTarget keeps the child's parent for stop.
        StopCoroutine("goBackLater");
        backTarget = child.parent;
        yield return StartCoroutine(fade());
        rockingChairBase.SetActive(true);
        foreach (Ciuccio ciuccio in ciucci) {
            ciuccio.delete();
        }
        Transform t = currentRockingChair.transform;
        t.parent = targetPosition;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        child.parent = currentRockingChair.babyPosition;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        setup(show:true);
        inputStack.disableInputs(inputs, withBackStack: true);
        inputStack.rescan(false);
        foreach (BarDragInfo bar in bars) {
            bar.instantExpansion(false);
        }
        
        rockingAnimation = currentRockingChair.rockingAnimation;
        animationState = rockingAnimation.PlayQueued(rockingAnimation.clip.name, QueueMode.PlayNow);
        animationState.speed = 0;
        setupPosition(0.5f);
        
        // Coins count only while the objective is not done, and the monitor shows this chair's
        // coin count as its total.
        withCoins = !objective.done;
        if (withCoins) {
            coinMonitor.extraPoints = 0;
            coinMonitor.alternativeTotal = currentRockingChair.coins.Length;
            coinMonitor.alternativeMode = true;
            coinMonitor.refreshFast();
        }
        
        StopCoroutine("anim");
        StartCoroutine("anim");
        
        yield return StartCoroutine(fade(false));
    }
    
    protected IEnumerator stop () {
        StopCoroutine("goBackLater");
        yield return StartCoroutine(fade());
        
        child.parent = backTarget;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        
        if (characterBase == null) {
            characterBase = child.GetComponentInChildren<CharacterBase>();
        }
        
        CharacterBase.State state = characterBase.state;
        //have to reset this state only
        state.rocking = false;
        characterBase.goAwake(false, state);
        
        //in case also "rocker" has been changed
        characterBase.setupAnimationNow(false);
        
        inputStack.enableInputs();
        inputStack.rescan(false);
        setup(show:false);
        
        // The monitor leaves alternative mode, and finalize runs only if the objective got done.
        if (withCoins) {
            coinMonitor.alternativeMode = false;
            if (objective.done) {
                coinMonitor.finalize();
            }
            coinMonitor.extraPoints = 0;
            coinMonitor.refreshFast();
            withCoins = false;
        }
        
        if (rockingChairBase != null) {
            Destroy(rockingChairBase);
        }
        
        StopCoroutine("anim");
        
        yield return StartCoroutine(fade(false));
    }
    
    /// <summary>
    /// Started after the last coin; after endAfter seconds it asks the back stack to go back.
    /// </summary>
    protected IEnumerator goBackLater () {
        yield return new WaitForSeconds(endAfter);
        backStack.goBack(playAnimation);
    }
    
    protected IEnumerator anim () {
        float time = Time.time;
        IEnumerator coinsEnumerator = coins();
        bool hasOtherCoins = coinsEnumerator.MoveNext();
        Coin currentCoin = new Coin();
        if (hasOtherCoins) {
            currentCoin = (Coin)coinsEnumerator.Current;
        }
        float currentTime = coinsStartTime;

        float v = 0;
        float acc = 0;
        
        while (true) {
            // The tilt is clamped and low-pass filtered, a spring term pulls toward 0.5, and
            // velocity is integrated and clamped. The offset is then damped by (1 -
            // friction)^deltaTime. Example: position 0.7, constant 1, no tilt gives a = -0.2; at
            // deltaTime 0.02, v goes from 0 to -0.004 and p ≈ 0.19992 * 0.9968 + 0.5 ≈ 0.6993.
            float newAcc = Mathf.Clamp (currentAccelerometer() * accelerationMultiplier, -accelerationLimit, accelerationLimit);
            acc = acc * smoothPower + newAcc * (1 - smoothPower);
            float a = Mathf.Clamp (-(position - 0.5f) * proportionalConstant + acc, -globalAccelerationLimit, globalAccelerationLimit);
            v = Mathf.Clamp (v + a * Time.deltaTime, -globalSpeedLimit, globalSpeedLimit);
            float f = Mathf.Pow(1 - friction, Time.deltaTime);
            float p = Mathf.Clamp((position - 0.5f + v * Time.deltaTime)*f + 0.5f, 0, 1);
            // At either end of the clip the speed resets, so motion does not keep pressing into
            // the clamp.
            if (p == 0 || p == 1) {
                v = 0;
            }
            setupPosition(p);
            
            //coins
            if (hasOtherCoins && currentTime + currentCoin.time <= Time.time - time) {
                bool elapsed = currentTime + currentCoin.time + currentCoin.duration <= Time.time - time;
                // A front coin is taken at position ≥ coinPosition and a back coin at ≤ 1 -
                // coinPosition; with 0.9 that means ≥ 0.9 or ≤ 0.1.
                bool coinGot = (currentCoin.coin.front && position >= currentCoin.coin.coinPosition)
                    || (!currentCoin.coin.front && position <= 1 - currentCoin.coin.coinPosition);
                if (withCoins) {
                    currentCoin.coin.gameObject.SetActive(!elapsed && !coinGot);
                }
                if (withCoins && coinGot) {
                    coinMonitor.extraPoints++;
                    coinSound.Play();
                }
                if (elapsed || coinGot) {
                    // The next wait counts from this coin's scheduled end, even when it was
                    // collected early.
                    currentTime += currentCoin.time + currentCoin.duration;
                    hasOtherCoins = coinsEnumerator.MoveNext();
                    if (hasOtherCoins) {
                        currentCoin = (Coin)coinsEnumerator.Current;
                    } else {
                        StartCoroutine("goBackLater");
                    }
                }
            }
            // Once coins run out the objective is marked done every frame, so later sessions run
            // without coins.
            if (!hasOtherCoins && objective != null) {
                objective.done = true;
            }
            
            yield return null;
        }
    }
}
