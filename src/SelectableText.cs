/*
 * A text that switches between an activated and a deactivated color, fading over time seconds, and
 * drives linked objects with it. enable starts doEnabling, which sets activated, toggles the
 * follower behaviour lists and then steps the fade value t toward 0 (activated) or 1 while
 * setColor recolors. ActionSelected enables this text and disables every text in disableTexts,
 * then calls each syncronizer. With a mutual index of 0 or 1, only that group's followBehaviours
 * and, with followTextsExclusive, its followTexts are switched; activated and t stay untouched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//mutualEmpty only works when mutual is activated

[RequireComponent(typeof(Renderer))]
public class SelectableText : MonoBehaviour {
    public Color activatedColor = Color.white;
    public Color deactivatedColor = Color.gray;
    public SelectableText[] disableTexts;
    public float time = 1;
    public MonoBehaviour[] followState;
    public MonoBehaviour[] followStateRegular;
    public Renderer[] followTexts;
    public bool copyAlpha = true;
    public bool followTextsExclusive;
    
    public TMPro.TextMeshPro mutualText1;
    public TMPro.TextMeshPro mutualText2;
    
    public Renderer[] followTexts1;
    public Renderer[] followTexts2;
    public MonoBehaviour[] followBehaviours1;
    public MonoBehaviour[] followBehaviours2;
    
    public bool enableOnSelect = true;
    public bool activated = false;
    public TopLevelGUI top;
    public TextBoxSyncronizer[] syncronizers;
    
    [HideInInspector]
    public bool skipNext = false;
    
    protected TMPro.TextMeshPro textMeshPro;
    protected float t;
    
    /// <summary>
    /// With mutual &lt; 0 this text and followTexts are recolored; with mutual 0 or 1 only that
    /// group is. Under followTextsExclusive, both groups are recolored when both mutual texts are
    /// empty, otherwise a group with empty mutual text is skipped.
    /// </summary>
    protected void setColor (Color color, bool activating, int mutual = -1) {
        if (textMeshPro == null)
        {
            textMeshPro = GetComponent<TMPro.TextMeshPro>();
        }
        Color currentColor;
        if (textMeshPro != null)
        {
            currentColor = textMeshPro.color;
        }
        else
        {
            currentColor = GetComponent<Renderer>().material.color;
        }
        // copyAlpha keeps each target's own alpha. color is reused, so its alpha is re-copied
        // right before each assignment.
        if (copyAlpha) {
            color.a = currentColor.a;
        }
        if (mutual < 0)
        {
            if (textMeshPro != null)
            {
                textMeshPro.color = color;
            }
            else
            {
                GetComponent<Renderer>().material.color = color;
            }
        }
        bool exclusive = true;
        if (followTextsExclusive)
        {
            foreach (TMPro.TextMeshPro t in new TMPro.TextMeshPro[]{mutualText1, mutualText2})
            {
                if (!string.IsNullOrEmpty(t.text))
                {
                    exclusive = false;
                    break;
                }
            }
        }
        if (followTextsExclusive)
        {
            for (int i = 0; i < 2; i++)
            {
                if (mutual >= 0 && mutual != i)
                {
                    continue;
                }
                TMPro.TextMeshPro mutualText = new TMPro.TextMeshPro[]{mutualText1, mutualText2}[i];
                Renderer[] texts = new Renderer[][]{followTexts1, followTexts2}[i];
                if (!exclusive && string.IsNullOrEmpty(mutualText.text) && mutual < 0)
                {
                    continue;
                }
                foreach (Renderer t in texts)
                {
                    TMPro.TextMeshPro tmp = t.GetComponent<TMPro.TextMeshPro>();
                    if (tmp == null)
                    {
                        if (copyAlpha)
                        {
                            color.a = t.material.color.a;
                        }
                        t.material.color = color;
                    }
                    else
                    {
                        if (copyAlpha)
                        {
                            color.a = tmp.color.a;
                        }
                        tmp.color = color;
                    }
                }
            }
        }
        if (mutual < 0)
        {
            foreach (Renderer t in followTexts)
            {
                TMPro.TextMeshPro tmp = t.GetComponent<TMPro.TextMeshPro>();
                if (tmp == null)
                {
                    if (copyAlpha)
                    {
                        color.a = t.material.color.a;
                    }
                    t.material.color = color;
                }
                else
                {
                    if (copyAlpha)
                    {
                        color.a = tmp.color.a;
                    }
                    tmp.color = color;
                }
            }
        }
    }

    public void setup () {
        // Jumps to the end state with no fade: t is 0 when activated and 1 when not.
        t = activated ? 0 : 1;
        textMeshPro = GetComponent<TMPro.TextMeshPro>();
        setColor(activated ? activatedColor : deactivatedColor, activated);
    }
    
    public void setAllColors () {
        setup (); 
    }
    
    protected void Start () {
        setup ();
    }
    
    public void ActionSelected () {
        // skipNext swallows exactly one selection and clears itself.
        if (skipNext)
        {
            skipNext = false;
            return;
        }
        
        if (enableOnSelect)
        {
            enable();
        }
        
        foreach (SelectableText s in disableTexts) {
                s.disable();
        }
        
        foreach (TextBoxSyncronizer s in syncronizers)
        {
            s.syncronize();
        }
    }
    
    public void selectFast (bool e) {
        // Applies at once: this text goes to e and each disableTexts entry to the opposite.
        if (enableOnSelect)
        {
            enable(fast: true, e: e);
        }
        
        foreach (SelectableText s in disableTexts) {
            s.enable(fast: true, e: !e);
        }
    }
    
    public void disable (bool fast = false) {
        enable(false, fast:fast);
    }
    
    public void enable (bool e = true, bool fast = false, int mutual = -1, bool mutualEmpty = false) {
        // Any running fade is cancelled so two fades never compete over t; this stops every
        // coroutine on the component.
        StopAllCoroutines();
        StartCoroutine(doEnabling(e, fast, mutual, mutualEmpty));
    }
    
    protected IEnumerator doEnabling (bool e = true, bool fast = false, int mutual=-1, bool mutualEmpty=false) {
        if (mutual < 0)
        {
            activated = e;
        }
        if (mutual < 0 && top != null) {
            top.activeText = null;
        }
        
        if (mutual < 0)
        {
            // followState is inverted: its behaviours run while this text is deactivated.
            foreach (MonoBehaviour m in followState) {
                m.enabled = !e;
            }
        }
        bool exclusive = true;
        if (followTextsExclusive)
        {
            foreach (TMPro.TextMeshPro mutualText in new TMPro.TextMeshPro[]{mutualText1, mutualText2})
            {
                if (mutualText != null && !string.IsNullOrEmpty(mutualText.text))
                {
                    exclusive = false;
                    break;
                }
            }
        }
        if (mutual < 0)
        {
            foreach (MonoBehaviour m in followStateRegular) {
                TMPro.TextMeshPro tmp = m.GetComponent<TMPro.TextMeshPro>();
                // When a mutual text has content, entries whose own TextMeshPro is empty are left
                // as they are.
                if (exclusive || tmp == null || !string.IsNullOrEmpty(tmp.text))
                {
                    m.enabled = e;
                }
            }
        }
        
        bool activating = e;
        if (mutual >= 0)
        {
            // In mutual mode the group switches to mutualEmpty, not to e.
            e = mutualEmpty;
        }
        
        for (int i = 0; i < 2; i++)
        {
            MonoBehaviour[] behaviours = new MonoBehaviour[][]{followBehaviours1, followBehaviours2}[i];
            if (mutual >= 0 && mutual != i)
            {
                continue;
            }
            TMPro.TextMeshPro mutualText = new TMPro.TextMeshPro[]{mutualText1, mutualText2}[i];
            if (!exclusive && string.IsNullOrEmpty(mutualText.text) && mutual < 0)
            {
                continue;
            }
            foreach (MonoBehaviour m in behaviours) {
                m.enabled = e;
            }
        }
        
        float newT = t;
        // In mutual mode the fade starts from the far end instead of the shared t, and t is never
        // written.
        if (mutual >= 0)
        {
            newT = e ? 1 : 0;
        }
        // With time 1 and frames of 1/30 s, each frame moves t by 1/30, so a full fade takes about
        // one second. fast sets the end value in one pass without yielding.
        while (e ? newT > 0 : newT < 1) {
            float initTime = Time.time;
            if (!fast)
            {
                yield return null;
            }
            float delta = (Time.time - initTime) / time;
            if (fast) {
                if (e) {
                    newT = 0;
                } else {
                    newT = 1;
                }
            } else if (e) {
                newT -= delta;
            } else {
                newT += delta;
            }
            newT = Mathf.Clamp(newT, 0, 1);
            if (mutual < 0)
            {
                t = newT;
            }
            // t 0 gives activatedColor and t 1 gives deactivatedColor.
            setColor(Color.Lerp(activatedColor, deactivatedColor, newT), activating, mutual);
        }
    }
}
