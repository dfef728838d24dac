/*
 * Applies scene data to visuals at start. One component picks a male or female texture from the
 * baby data for a mesh or GUITexture. The other renders a camera once into a texture.
 */
using UnityEngine;

public class GUITextureSex : MonoBehaviour {
    public Texture maleTexture;
    public Texture femaleTexture;
    public string babyDataString = "baby";
    public bool applyToMesh;

    void Start() {
        var scene = SwapScene.GetScene(transform);
        var data = scene.data[babyDataString].data as BabyData;
        var texture = data.male ? maleTexture : femaleTexture;
        if (applyToMesh) {
            // Reading material gives this renderer its own material instance, so other renderers
            // that shared it are unaffected.
            var meshRenderer = GetComponent<Renderer>();
            meshRenderer.material.mainTexture = texture;
        }
        else {
            var guiTexture = GetComponent<GUITexture>();
            guiTexture.texture = (data.male) ? maleTexture : femaleTexture;
        }
    }
}
public class GetCameraTexture : MonoBehaviour {
    public Camera referenceCamera;
    public int width;
    public int height;
    protected RenderTexture texture;
    
    void Start() {
        // The camera renders a single frame into a width-by-height texture with a 16-bit depth
        // buffer and is then deactivated, which leaves a still snapshot.
        texture = new RenderTexture(width, height, 16);
        referenceCamera.gameObject.SetActive(true);
        referenceCamera.targetTexture = texture;
        referenceCamera.Render();
        GetComponent<Renderer>().material.mainTexture = texture;
        referenceCamera.gameObject.SetActive(false);
    }
}
