using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// classe de botao que troca o sprite com base no personagem atual
/// </summary>
/// 
[RequireComponent(typeof(Image))]
public class UIImageSex : MonoBehaviour {
    /// <summary>
    /// sprite masculino
    /// </summary>
    /// 
	public Sprite maleSprite;
    /// <summary>
    /// sprite feminino
    /// </summary>
    /// 
	public Sprite femaleSprite;

    /// <summary>
    /// string de fun??o da bridge de baby of char
    /// </summary>
	public string babyDataString = "baby";

    /// <summary>
    /// setar o sprite enquanto inicializa a simula??o.
    /// </summary>
	void Start () {
		Image image = GetComponent<Image> ();

		SwapScene scene = SwapScene.GetScene (transform);
		// Reads the gender once at Start; a later change to the baby data does not swap the
		// sprite.
		BabyData babyData = scene.data [babyDataString].data as BabyData;

		image.sprite = babyData.male ? maleSprite : femaleSprite;
	}
}
