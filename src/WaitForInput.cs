using UnityEngine;

/// <summary>
/// espera pela entrada do jogador
/// </summary>
public abstract class WaitForInput : MonoBehaviour, TouchGesture.ITouchGesture, DragGesture.IDragGesture {
    /// <summary>
    /// indica se ? a fun??o de espera ? a primeira do ciclo ou n?o.
    /// </summary>
    /// 
    [HideInInspector]
    public bool activatedWait = false;
    /// <summary>
    /// pr?ximo estado de espero na m?od elist
    /// </summary>
    /// 
    public WaitForInput successiveWait;

    /// <summary>
    /// script que tem as entradas explicitas
    /// </summary>
    /// 
    protected InputObject input = null;

    /// <summary>
    /// flag que controla se ja atendeu o input
    /// </summary>
    /// 
    protected bool canStop = false;

    /// <summary>
    /// fun??o que executa a a??o definitiva do wait.
    /// faz a virada no caso dos livros.
    /// </summary>
    /// 
    protected abstract void action();

    /// <summary>
    /// alerta que deve trocar de estado para ler esse caso trocou, 
    /// caso contr?rio o update aqui manda aqui mesmo.
    /// </summary>
    /// 
    public bool skipAnimation = true;
    /// <summary>
    /// auxiliar de skip animation usado em algumas rotinas.
    /// </summary>
    /// 
    public bool autoSkipAnimation = true;
    /// <summary>
    /// acionar a a??o de avan?ar o tempo
    /// </summary>
    /// 
    void TouchGesture.ITouchGesture.act() {
        canStop = true;
    }

    /// <summary>
    /// acionar a a??o de avan?ar o tempo
    /// </summary>
    /// 
    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
        if (info.stop) {
            canStop = true;
        }
    }

    /// <summary>
    /// settar o que acontece com as flags quando ativa esse componente
    /// </summary>
    /// 
    protected void OnEnable()
    {
        canStop = false;
        // The input component is found lazily, so a missing InputObject simply leaves input off.
        if(!input)
        {
            input = GetComponent<InputObject>();
        }
        if (input)
        {
            input.enabled = true;
        }
        // A wait turned on by swapWait already has activatedWait set and calls setWait itself, so
        // it is not set up twice.
        if (!activatedWait)
        {
            setWait();
        }
    }

    /// <summary>
    /// settar o que acontece com as flags quando desativar esse componente
    /// </summary>
    ///
    protected void OnDisable()
    {
        if (!input)
        {
            input = GetComponent<InputObject>();
        }
        if (input)
        {
            input.enabled = false;
        }
    }

    /// <summary>
    /// fun??o que controla se deve checar se deve trocar de pagina.
    /// retornando false, o wait continua perando a virada do livro.
    /// por padr?o implementa o alerta de skipAnimation
    /// </summary>
    /// 
    /// <returns></returns>
    /// 
    protected virtual bool changeWait() {
        return false;
    }

    /// <summary>
    /// ativar o wait
    /// </summary>
    /// 
    protected virtual void setWait() {
        // For the first wait in the chain, autoSkipAnimation decides whether the component stays
        // on; a wait reached through the chain always listens.
        skipAnimation = autoSkipAnimation;
        if (!activatedWait) {
            // Setting enabled to false here disables the component from inside its own OnEnable.
            enabled = skipAnimation;
        }
        else {
            skipAnimation = true;
        }
        activatedWait = false;
    }

    /// <summary>
    /// settar as flags pra virada do livro.
    /// ? chamada tipicamente depois do actionwait
    /// </summary>
    /// 
    protected void swapWait() {
        // The current wait is turned off before the next one is turned on, so only one wait in the
        // chain handles input.
        skipAnimation = false;
        activatedWait = false;

        enabled = false;
        if (successiveWait) {
            successiveWait.activatedWait = true;
            successiveWait.enabled = true;
            successiveWait.setWait ();
        }
    }

    /// <summary>
    /// manipula o estado de troca de p?gina agindo no proximo animation update da unity
    /// </summary>
    /// 
    protected void Update() {
        // Input is ignored until a wait is armed; after action runs this goes false, so one input
        // triggers one action.
        if (!skipAnimation)
            return;

        if (changeWait() && successiveWait != null) {
            //change page state
            swapWait ();
        }
        else if (canStop) {
            action();
            skipAnimation = false;
        }
    }
}
