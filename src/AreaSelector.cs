/*
 * Turns a material highlight on or off across all renderers under a chosen transform. It sets
 * _HighlightColor and _HighlightFactor on materials that have them and skips renderers carrying
 * SkipMaterialSettings.
 */
using UnityEngine;

public class AreaSelector : MonoBehaviour
{
    public Transform target;
    public InputHighlighterButton.DraggingType[] highlightTypes;
    public bool onParent = false;
    public Color highlightColor = Color.yellow;
    public float highlightFactor = 0.5f;
	
	public int reference = -1;
    protected void Start()
    {
    }
	
	public void selectArea(bool sel, Transform tar = null)
	{
		
		// When target is set, it is replaced by the first Reference in target or its children
		// whose number equals reference. The replacement persists, so later calls search under the
		// new target.
		if (target != null) {
						Reference[] references = target.GetComponentsInChildren<Reference> (true);
						foreach (Reference r in references)
								if (r.reference == reference) {
										target = r.transform;
										break;
								}
				}
								
		
		// An explicit tar wins; otherwise target is used, else this object or its parent depending
		// on onParent.
		if (tar == null)
		{
			if (target == null)
			{
				if (onParent)
					tar = transform.parent;
				else
					tar = transform;
			}
			else
				tar = target;
		}
		
		foreach(Renderer ren in tar.GetComponentsInChildren<Renderer>(true))
		{
			var skip = ren.GetComponent<SkipMaterialSettings>();		
			if(skip==null)
			{
				foreach(Material mat in ren.materials)
				{
					if (mat.HasProperty("_HighlightColor"))
					{
						mat.SetColor("_HighlightColor", highlightColor);
					}
					if (mat.HasProperty("_HighlightFactor"))
					{
						mat.SetFloat("_HighlightFactor", sel?highlightFactor:0);
					}
				}
			}
		}
	}
}
