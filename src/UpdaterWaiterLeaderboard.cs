using UnityEngine;
using System.Collections;

/// <summary>
/// espera a atualiza??o do placar
/// </summary>
/// 
public class UpdaterWaiterLeaderboard : UpdaterWaiter {
    /// <summary>
    /// bridge da cena atual
    /// </summary>
    /// 
    public SwapScene scene;

    /// <summary>
    /// livro que est? usando este componente como atualizador
    /// </summary>
    /// 
    public BookText bookText;
    /// <summary>
    /// componentes atualizadores a serem esperados
    /// </summary>
    /// 
    public Updater[] updaters;
    /// <summary>
    /// estados que mudam pra quando est? atualizando
    /// </summary>
    /// 
    public GameObject[] updatingObjects;

    /// <summary>
    /// servi?o do google pra lidar com atualiza??o do placar
    /// </summary>
    /// 
	public PlayGames playGames {
		get {
			return scene.playGames;
		}
	}

    /// <summary>
    /// boolean que controla se deu erro na atualiza??o
    /// </summary>
    /// 
    public bool error {
        get;
        protected set;
    }

    /// <summary>
    /// boolean que controla se ja come?ou a atualiza??o.
    /// </summary>
    /// 
    protected bool updating;

    public float updateTime = 60;

    /// <summary>
    /// rotina da base que implementa o espera ate que carregue as info do placar
    /// </summary>
    /// 
    protected override IEnumerator doWaiter() {
        // start() has already stopped any earlier refresh, so only one leaderboard request runs at a
        // time.
        CancelInvoke();
        foreach (var s in GetComponentsInChildren<SyncronizeTextWithLeaderboard>(true)) {
            s.updating();
        }
        // Frames are reset and the book redrawn so the updating state shows before the request
        // starts.
        bookText.resetFrames();
        bookText.update();
        foreach (GameObject o in updatingObjects) {
            o.SetActive(true);
        }

        yield return StartCoroutine(update());
    }

    /// <summary>
    /// chamar a fun??o de atualiza??o caso n?o esteja atualizando
    /// </summary>
    /// 
    protected void doUpdate() {
        // Keeps a second refresh from starting while one is running.
        if (!updating) {
            StartCoroutine(update());
        }
    }

    /// <summary>
    /// atualizar o placar e p?s mandar mensagem pra todos cancelando updating
    /// </summary>
    /// 
    /// <returns></returns>
    protected IEnumerator update() {
        updating = true;
        yield return StartCoroutine(playGames.refreshLeaderboard((err) => {
            // An error is only recorded while connected; failing while offline is not treated as
            // an error.
            error = err != null && playGames.isConnected();
        }));
        foreach (GameObject o in updatingObjects) {
            o.SetActive(false);
        }

        foreach (var s in GetComponentsInChildren<SyncronizeTextWithLeaderboard>(true)) {
            s.waiterCompleted();
        }

        // Waits one frame after hiding the updating objects so the book redraws with the final
        // state.
        yield return null;
        bookText.resetFrames();
        bookText.update();
        updating = false;
    }
}
