/*
 * Provides the base for GUITexture icons: pixel sizing, normalized positions, alpha fades, and
 * active and selected flags. Actions are message objects sent upward to the first IAction
 * component found on the parent transform in Awake. Sizes are stored in pixels in w and h and
 * converted to a local scale that cancels the ancestors' scale. Update advances any fade set by
 * setTransparency. Enable and isEnabled forward to base_evt, which a subclass has to assign.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Icon : MonoBehaviour {

    /// <summary>
    /// A message that names the icon raising it; subclasses add their own data.
    /// </summary>
    public class Action
    {
        public Icon icon;
        public Action(Icon i)
        {
            icon = i;
        }
    }
    public class ActiveAction : Action
    {
        public bool active;
        public ActiveAction(Icon i, bool a) : base(i) { active = a; }
    }
    public class FirstSelectionAction : Action
    {
        
        public FirstSelectionAction(Icon i) : base(i) { }
    }

    /// <summary>
    /// Implemented by the components that receive actions from child icons.
    /// </summary>
    public interface IAction
    {
        void doAction(Action action);
    }



    public Texture normal, touched;

    /// <summary>
    /// The start x.
    /// </summary>
    [HideInInspector]
    public float startX;
    /// <summary>
    /// The start y.
    /// </summary>
    [HideInInspector]
    public float startY;

    [HideInInspector]
    public bool partiallyActive;

    /// <summary>
    /// The texture.
    /// </summary>
    protected GUITexture texture;
    /// <summary>
    /// The width.
    /// </summary>
    protected float w;
    /// <summary>
    /// The height.
    /// </summary>
    protected float h;
    /// <summary>
    /// if the texture is pressed.
    /// </summary>
    protected bool pressed;

    /// <summary>
    /// The first component on the parent transform that implements IAction, or null if none does.
    /// </summary>
    protected IAction parent;

    protected MultitouchEvent base_evt;

    protected bool bactive;

    /// <summary>
    /// Seconds left in the current fade; zero or below means no fade is running.
    /// </summary>
    protected float fadeTime;
    protected float fadeTarget;

    protected bool selected;

    public virtual void setSize(float x, float y)
    {
        w = x; h = y;
        transform.localScale = new Vector3(1, 1, 1);
        // Scale is reset to 1 first so that lossyScale reflects only the ancestors. Example: w 64,
        // width 1280, parent lossy x 0.5 gives local x 64/1280/0.5 = 0.1, so the world scale is
        // 0.05, which is 64 pixels.
        transform.localScale = new Vector3(w / Screen.width / transform.lossyScale.x, h / Screen.height / transform.lossyScale.y , 1);        
        foreach (object child in transform)
        {
            Icon icon = child as Icon;
            if (icon != null)
            {
                icon.setSize(x, y);
            }
        }
    }

    public virtual void setSize(Vector2 vector)
    {
        transform.localScale = new Vector3(1, 1, 1);
        // This overload does not use the vector's values for this icon: it resets the scale to 1
        // and reads the resulting world size back into w and h as pixels.
        w = transform.lossyScale.x * Screen.width;
        h = transform.lossyScale.y * Screen.height;
        foreach(object child in transform)
        {
            Icon icon = child as Icon;
            if(icon != null)
            {
                icon.setSize(vector);
            }
        }
    }

    public void resetSize()
    {
        // Reapplies the stored pixel size, for example after the screen size has changed.
        setSize(w, h);
    }

    public float getWidth()
    {
        return w;
    }
    
    public float getHeight()
    {
        return h;
    }

    public void setOrder(float o)
    {
        // The z coordinate serves as the draw order; children with SetupOrder get the same value.
        transform.position = new Vector3(transform.position.x, transform.position.y, o);
        foreach(Transform child in transform)
        {
            SetupOrder so = child.GetComponent<SetupOrder>();
            if(so != null)
            {
                so.setOrder(o);
            }
        }
    }

    public float getOrder()
    {
        return transform.position.z;
    }

    protected void Awake()
    {
        texture = GetComponent<GUITexture>();
        pressed = false;
        bactive = false;
        transform.localScale = new Vector3(1, 1, 1);
        partiallyActive = false;
        selected = false;
        
        // Needs a parent transform; parent stays null if none of its components implement IAction.
        foreach(Component p in transform.parent.GetComponents<Component>())
        {
            parent = p as IAction;
            if(parent != null)
            {
                break;
            }
        }
    }

    protected virtual void updateTransparency()
    {
        if(fadeTime <= 0)
        {
            return;
        }
        float startTransparency = transparency();
        // Moves the fraction deltaTime/fadeTime of the remaining distance. Example: alpha 1 to 0
        // over 0.5 s at 0.1 s frames gives 0.8, 0.6, 0.4, 0.2, and then the step clamps to 1 and
        // the alpha is set to 0.
        float step = Mathf.Clamp(Time.deltaTime / fadeTime, 0, 1);
        if (step == 1)
        {
            setTransparency(fadeTarget);
            fadeTime = 0;
            return;
        }
        float delta = fadeTarget - startTransparency;
        setTransparency(startTransparency + delta * step);
        fadeTime -= Time.deltaTime;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected void Update()
    {        
        updateTransparency();        
    }

    /// <summary>
    /// Reposition this icon.
    /// </summary>
    public void reposition()
    {
        setPosition(startX, startY);
    }

    public void setPosition(Vector2 v)
    {
        // Takes pixels and converts them to the normalized units that the other overload stores.
        setPosition(v.x / Screen.width, v.y / Screen.height);
    }

    public void setPosition(float x, float y)
    {
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
    }

    public Vector2 getPosition()
    {
        return new Vector2(transform.localPosition.x, transform.localPosition.y);
    }

    public float getX()
    {
        return transform.localPosition.x * Screen.width;
    }

    public float getY()
    {
        return transform.localPosition.y * Screen.height;
    }

    /// <summary>
    /// Show or hide the texture.
    /// </summary>
    /// <param name="s">If set to <c>true</c> s.</param>
    public virtual void show(bool s=true)
    {
        texture.enabled = s;
    }

    /// <summary>
    /// Hide the texture.
    /// </summary>
    public void hide()
    {
        show(false);
    }

    public bool isShowed()
    {
        return texture.enabled;
    }

    public void enable(bool e=true)
    {
        base_evt.enable(e);
    }

    public void disable()
    {
        base_evt.disable();
    }

    public bool isEnabled()
    {
        return base_evt.isEnabled();
    }
    /// <summary>
    /// Redraw and eventually press the icon.
    /// </summary>
    public void redraw()
    {
        if (pressed)
        {
            texture.texture = touched;
        }
        else
        {
            texture.texture = normal;
        }
    }

    public MultitouchEvent getEvent()
    {
        return base_evt;
    }
        
    public virtual void doAction(Action action)
    {

    }

    public bool isActive()
    {
        return bactive;
    }

    public virtual void activate(bool b=true)
    {
        // The parent is notified only on a real change, so repeated calls with the same value send
        // nothing.
        if(b != bactive)
        {
            bactive = b;
            parent.doAction(new ActiveAction(this, b));
        }
    }

    public void deactivate()
    {
        activate(false);
    }

    public float transparency()
    {
        return texture.color.a;
    }
    public void setTransparency(float tr, float time=0, bool force = false)
    {
        // The texture is fetched again, so this can be called before Awake has run.
        texture = GetComponent<GUITexture>();
        if(time <= 0)
        {
            Color color = texture.color;
            color.a = tr;
            texture.color = color;
            // With force and no time, the target is also recorded with fadeTime 0, which cancels
            // any pending fade; with a positive time, the alpha is left unchanged for now and
            // Update fades toward the target.
            if(!force)
            {
                return;
            }
        }
        fadeTarget = tr;
        fadeTime = time;
    }

    public bool isSelected()
    {
        return selected;
    }

    public virtual void selectIcon(bool sel = true)
    {
        selected = sel;
    }

    public void deselectIcon()
    {
        selectIcon(false);
    }

    public virtual void exitAction()
    {

    }

    public virtual void close()
    {

    }
}
