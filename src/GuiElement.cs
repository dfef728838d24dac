using UnityEngine;
using System.Collections;

/// <summary>
/// classe base de bot?es gt
/// </summary>
/// 
public abstract class GuiElement {
    /// <summary>
    /// componente de textura do gt
    /// </summary>
    /// 
	protected GUITexture       guitex;
    /// <summary>
    /// bancos de entrada recebidos na criacao
    /// </summary>
    /// 
	protected System.Collections.ArrayList banks;

    /// <summary>
    /// cria o gameobject com a textura do gt
    /// </summary>
    /// 
	public GuiElement(Transform parent, System.Collections.ArrayList inputBanks, bool visible = true) {
		GameObject g = new GameObject ();
		if (parent != null)
			g.transform.parent = parent;
		guitex = g.AddComponent<GUITexture> ();
		guitex.enabled = visible;
		// Scale is zero on x and y so the texture is drawn only through pixelInset in pixel size.
		g.transform.localScale = new Vector3 (0, 0, 1);
		banks = inputBanks;
	}

    /// <summary>
    /// settar se pode ou n?o ser mostrado
    /// </summary>
    /// 
	public void setVisibility(bool visible) {
		guitex.enabled = visible;
	}
    /// <summary>
    /// settar a textura que codifica ele depois de query
    /// </summary>
    /// 
	public void setTexture(Texture texture) {
		guitex.texture = texture;
		// The element is resized to the texture's pixel size and centered on its position.
		setSize (texture.width, texture.height);
	}
    /// <summary>
    /// settar o tamanho do gt apart da textura
    /// </summary>
    /// 
	public void setSize(float width, float height) {
		guitex.pixelInset = new Rect(- width / 2, - height / 2, width, height);
	}
    /// <summary>
    /// settar a posi??o inclusive com offset de tamanho da textura
    /// </summary>
    /// 
	public void setPosition(Vector2 position) {
		Rect inset = guitex.pixelInset;
		// Re-centers the inset on the transform position, undoing any absolute offset.
		inset.x = -guitex.pixelInset.width / 2;
		inset.y = -guitex.pixelInset.height / 2;
		guitex.pixelInset = inset;
		Vector3 pos = guitex.transform.position;
		pos.x = position.x;
		pos.y = position.y;
		guitex.transform.position = pos;
	}
    /// <summary>
    /// setar a layer do gt
    /// </summary>
    /// 
	public void setLayer(float layer) {
		Vector3 pos = guitex.transform.position;
		// Z sets the draw order between GUITextures.
		pos.z = layer;
		guitex.transform.position = pos;
	}
    /// <summary>
    /// setar a posi??o absoluta do gt
    /// </summary>
    /// 
	public void setAbsolutePosition(Vector2 position) {
		Rect inset = guitex.pixelInset;
		inset.x = position.x;
		inset.y = position.y;
		guitex.pixelInset = inset;
		Vector3 pos = guitex.transform.position;
		// Absolute placement moves the transform to the origin and puts the offset in pixelInset.
		pos.x = 0;
		pos.y = 0;
		guitex.transform.position = pos;
	}
}
