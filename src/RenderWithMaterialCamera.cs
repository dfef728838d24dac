/*
 * Renders this camera once with a replacement shader into a temporary render texture of the
 * camera's pixel size, and returns it. The texture stays held here until the next getTexture or
 * cleanUp releases it.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class RenderWithMaterialCamera : MonoBehaviour {

	public Shader baseShader;
	public bool depth = false;
	protected RenderTexture renderTexture;

	public RenderTexture getTexture(){
		// The previous texture is released first, so a returned texture is only valid until the
		// next call.
		cleanUp();
		// depth switches to a depth-only format.
		var format = depth ? RenderTextureFormat.Depth : RenderTextureFormat.Default; 
		renderTexture = RenderTexture.GetTemporary(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight, 16, format);
		GetComponent<Camera>().targetTexture = renderTexture;
		GetComponent<Camera>().RenderWithShader(baseShader, null);
		return renderTexture;
	} 
	
	public void cleanUp(){
		if(renderTexture != null){
			RenderTexture.ReleaseTemporary(renderTexture);		
		}
		renderTexture = null;
	}

}
