using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class DropSpoon : MonoBehaviour {

    /// <summary>
    /// Min texture size (value between 0 and 1)
    /// </summary>
    public float minSize = 0.02f;
    /// <summary>
    /// Max texture size (value between 0 and 1)
    /// </summary>
    public float maxSize = 0.05f;

    /// <summary>
    /// The minimum life.
    /// </summary>
    public float minLife = 2 ;
    /// <summary>
    /// The max life.
    /// </summary>
    public float maxLife = 4;
    /// <summary>
    /// minimum falling speed
    /// </summary>
    public float minSpeed = 0.01f;
    /// <summary>
    /// max falling speed
    /// </summary>
    public float maxSpeed = 0.03f;
    /// <summary>
    /// The z.
    /// </summary>
    public float z;

    /// <summary>
    /// The life.
    /// </summary>
    protected float life;
    /// <summary>
    /// The start time.
    /// </summary>
    protected float startTime;
    /// <summary>
    /// The speed.
    /// </summary>
    protected float speed;
    /// <summary>
    /// The position.
    /// </summary>
    protected Vector3 pos;

    /// <summary>
    /// Gets or sets the generator.
    /// </summary>
    /// <value>The generator.</value>
    public ChildAnimationOnDragSpoon generator { protected get; set; }


    /// <summary>
    /// Initialization of the class.
    /// </summary>
	public void Start () {
	    System.Random rand = new System.Random();
        startTime = Time.time;
        // Life is uniform in [minLife, maxLife); with the defaults a drop lasts between 2 and 4
        // seconds.
        life = ((float)rand.NextDouble()) * (maxLife - minLife) + minLife;
        Vector3 scale = transform.localScale;
        // Scale is a fraction of the screen, since GUITexture positions and sizes are in viewport
        // units.
        scale.x = scale.y = ((float)rand.NextDouble()) * (maxSize - minSize) + minSize;
        scale.z = 1;
        transform.localScale = scale;
        speed = ((float)rand.NextDouble()) * (maxSpeed - minSpeed) + minSpeed;
	}

    public void setupPosition(Vector2 position)
    {
        // Converts pixel coordinates into the 0..1 viewport space used by GUITexture transforms.
        pos.x = position.x / Screen.width;
        pos.y = position.y / Screen.height;
        pos.z = z;
        enabled = true;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        // t is the fraction of life elapsed; at 1 or more the drop is removed through its
        // generator.
        float t = (Time.time - startTime)/life;
        GetComponent<GUITexture>().enabled = true;
        if (t>= 1)
        {
            destroyDrop();
        }
        else
        {
            Color c = GetComponent<GUITexture>().color;
            // Alpha fades from 0.5 at birth to 0 at the end of life, e.g. t = 0.5 gives 0.25.
            c.a = (1 - t) / 2;
            GetComponent<GUITexture>().color = c;
            // Speed is in screen fractions per second, so with 0.03 a drop falls about a third of
            // the screen in 10 seconds.
            pos.y -= Time.deltaTime * speed;
            transform.position = pos;
        }
    }

    /// <summary>
    /// Destroys the drop.
    /// </summary>
    public void destroyDrop()
    {
        // Removal is delegated to the generator, so generator must be set before the drop reaches
        // the end of its life.
        generator.removeDrop(this);
    }
}
