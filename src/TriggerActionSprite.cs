using UnityEngine;

/// <summary>
/// componente que chama uma a??o quando um sprite ? tocado. usado com TouchGesture.
/// </summary>
/// 
[RequireComponent(typeof(ManageSpriteInScene))]
public class TriggerActionSprite : MonoBehaviour, TouchGesture.ITouchGesture {
    /// <summary>
    /// objeto que tem o conte?do da a??o
    /// </summary>
    /// 
	public GameObject obj;

    /// <summary>
    /// a??o conte?do final que ? requisitado
    /// </summary>
    /// 
    protected Act act;
    /// <summary>
    /// referencia do sprite que manipula a textura que dispara a fun??o
    /// </summary>
    /// 
    protected ManageSpriteInScene sprite;

    /// <summary>
    /// referencia a quem controla os sprites tocaveis.
    /// </summary>
    /// 
    protected TouchSpriteManager manager;

    /// <summary>
    /// pegar do objeto o conte?do da a??o.
    /// </summary>
    /// 
	protected void Start() {
		act = obj.GetComponent<Act> ();
		sprite = GetComponent<ManageSpriteInScene>();
        manager = GetComponentInParent<TouchSpriteManager>();
	}

    /// <summary>
    /// chamar a funcao de acao caso o sprite esteja ativo.
    /// </summary>
    /// 
    void TouchGesture.ITouchGesture.act()
    {
        // The manager is set up on every touch, before the active check.
        if (manager != null)
        {
            manager.setup();
        }
        // Touches on an inactive sprite are ignored. act is only found in Start, so obj needs a
        // component that implements Act.
        if (sprite.actived())
        {
            act.act();
        }
    }

    /// <summary>
    /// interface de como que se faz a a??o que deve acontecer quando se clica num sprite.
    /// </summary>
    /// 
	public interface Act {
		void act();
	}
}
