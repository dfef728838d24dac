/*
 * Keeps a copy of the top texture in which a band starting at the left or bottom edge is replaced
 * by the bottom texture. The band's size follows factor. Setting factor recomputes the band and
 * rewrites pixels only when its line count changes. After a rewrite it applies the texture,
 * optionally pushes it to a GUITexture, and raises changed.
 */
using UnityEngine;

public class ProgressiveTexture : MonoBehaviour {
	
	public Texture2D top;
	public Texture2D bottom;
	public float realFactor = 0;
	public bool horizzontal;
	public GUITexture updateGUITexture;

	public float factor{
		get{
			return realFactor;
		}
		set{
			realFactor = value;
    		update();    	
    	}
	}
	protected int baseLines = 0;
	
	protected Texture2D baseTexture = null;
	
	public Texture2D texture{
		 get{
		 	// Reading texture before Awake has run creates the copy on demand.
		 	if(baseTexture == null)
		 		Awake();
		 	return baseTexture;
		 }
	}
	
	
	[HideInInspector]
    public bool changed = true;
    
	
	protected void Awake(){
		// This guard lets texture and update call Awake lazily without duplicating the copy.
		if(baseTexture != null) return;
		
		baseTexture = Instantiate(top);
    	update();    	
    }
	
	protected int currentBaseLines {
		get{
			int lines = horizzontal ? top.width : top.height;
    		// Factor maps to whole lines, floored and clamped. Factor 0.5 on a 64-line texture
    		// gives 32, and 1.5 gives 64.
    		return (int) Mathf.Clamp(Mathf.Floor (realFactor * lines ), 0, lines);
		}
	}
	
	public bool ended{
		 get{
		 	// True only once the whole texture shows bottom, which any factor of 1 or more
		 	// reaches.
		 	return baseLines == (horizzontal ? top.width : top.height);
		 }
	}
	
	protected void update(){
		if(baseTexture == null) Awake();
    	int currLines = currentBaseLines;
    	// baseLines starts at 0, so a factor of 0 on the first update leaves the copy untouched,
    	// already identical to top.
    	if(baseLines != currLines){
    		baseLines = currLines;
    		if(horizzontal){
    			// Columns 0..baseLines-1 come from bottom and the rest from top. Both textures
    			// need readable pixels, and bottom must be at least as large as top.
    			baseTexture.SetPixels(0,0,baseLines,top.height,bottom.GetPixels(0,0,baseLines,top.height));
    			baseTexture.SetPixels(baseLines,0,top.width-baseLines,top.height,top.GetPixels(baseLines,0,top.width-baseLines,top.height));
    		}
    		else{
	    		baseTexture.SetPixels(0,0,top.width,baseLines,bottom.GetPixels(0,0,top.width,baseLines));
    			baseTexture.SetPixels(0,baseLines,top.width,top.height-baseLines,top.GetPixels(0,baseLines,top.width,top.height-baseLines));
    		}
    		baseTexture.Apply(true);
    		if(updateGUITexture){
    			updateGUITexture.texture = texture;
    		}
    		changed = true;
    	}
	}
    
}
