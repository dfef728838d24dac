using UnityEngine;

/// <summary>
/// class de textura que controla o tamanho da textura com base no formato do texto gerado por ela.
/// </summary>
/// 
[RequireComponent(typeof(Renderer))]
public class TextResizer : MonoBehaviour {
	
	/// <summary>
	/// setar o tamanho de textura no textmesh.
	/// </summary>
	/// 
	public void setupSubStringMessage() {
		// Scale is reset first so the renderer bounds below are measured at scale 1.
		transform.localScale = Vector3.one;

        float width = GetComponent<Renderer>().bounds.size.x;
        // Shrinks evenly so the width fits maxHeight. Example: width 20 with maxHeight 10 gives
        // scale 0.5 on x and y.
        if (width > maxHeight) {
			Vector3 s = transform.localScale;
			s.x *= maxHeight / width;
			s.y *= maxHeight / width;
			transform.localScale = s;
		}
    }

    public float maxHeight = 10;
}
