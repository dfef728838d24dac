/*
 * Stretches a line renderer across the combined bounds of this object's renderer and extra
 * renderers, with the extra set chosen by actived. Start measures the line's width once through
 * setup. Then each LateUpdate merges the bounds, centres the line on them and sets its x scale.
 * getBounds reads TextMeshPro text from its mesh bounds and plain renderers from their bounds.
 */
using UnityEngine;

using TMPro;

public class FontStroke : MonoBehaviour
{
	public Renderer line;
	public float pad = 0.1f;
	public float pivot;
	public Renderer[] extraDraws;

	public bool actived = true;
	public Renderer[] extraActiveDraws;
	public Renderer[] extraInactiveDraws;

	protected float baseW;
	
	protected Bounds bounds;

	public bool debug;

	protected void OnEnable()
	{
		line.enabled = true;
	}
	
	protected void OnDisable()
	{
		line.enabled = false;
	}

	protected void setup()
	{
		bool wasEnabled = line.enabled;
		line.enabled = true;

		baseW = (1 + pad) / line.bounds.size.x;

		line.enabled = wasEnabled;
	}
	
	protected void Start()
	{
		setup();
	}

	protected Bounds getBounds(Renderer r)
	{
		var pro = r.GetComponent<TextMeshPro>();

		if(pro == null)
			return r.bounds;

		pro.ForceMeshUpdate();

		// pro.bounds is in the text's local space, so its centre and size are converted to world
		// space.
		var center = r.transform.TransformPoint(pro.bounds.center);
		var size = r.transform.TransformVector(pro.bounds.size);

		return new Bounds(center, size);
	}
	
	protected void LateUpdate()
	{
		bounds = getBounds(GetComponent<Renderer>());

		foreach(var d in extraDraws)
		{	
			bounds.Encapsulate(getBounds(d));
		}

		if(actived)
		{
			foreach(var dd in extraActiveDraws)
			{
				bounds.Encapsulate(getBounds(dd));
			}
		}
		else
		{
			foreach(var dd in extraInactiveDraws)
			{
				bounds.Encapsulate(getBounds(dd));
			}
		}

		bool wasEnabled = GetComponent<Renderer>().enabled;
		GetComponent<Renderer>().enabled = true;
		GetComponent<Renderer>().enabled = wasEnabled;

		var position = bounds.center;
		position.x = bounds.center.x;

		// The line takes the full bounds centre, including y and z.
		line.transform.position = position;

		var scale = line.transform.localScale;
		scale.x = bounds.size.x * baseW;	
		line.transform.localScale = scale;
	}
}
