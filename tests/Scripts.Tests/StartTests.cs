/*
 * Checks first launch through the loader into the new-game scene, the writing of save0, and that a
 * later launch reads that save back rather than starting over.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest {
	static SwapScene Start() {
		Scenes.Register();
		EngineLoop.Build(Scenes.BuildFirst);
		StepUntil(() => MySceneManager.getCurrent() != null && MySceneManager.getCurrent().sceneName == Scenes.NewGame && MySceneManager.getCurrent().enabled);
		return MySceneManager.getCurrent();
	}

	static string BabyCreated(SwapScene scene) {
		return (scene.data["babyStatus"].data as BabyStatusData).creationTime.ToString("u");
	}

	[Fact]
	public void FirstSceneLoadsTheLoaderWhichSwapsToTheNewGameSceneAndSaves() {
		Start();

		Assert.Equal(new[] { Scenes.Loader, Scenes.NewGame }, SceneManager.loaded);
		var scene = MySceneManager.getCurrent();
		Assert.Equal(GameObject.Find("SceneManager").transform, scene.transform.parent);
		Assert.True(File.Exists(Path.Combine(folder, "save0")));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ASecondStartLoadsTheSaveTheFirstWrote() {
		var created = BabyCreated(Start());
		EngineLoop.Reset();
		// Waits over a second so that a new baby would get a different second-resolution "u" time
		// string, which means equal strings show the save was loaded.
		System.Threading.Thread.Sleep(1100);
		Assert.Equal(created, BabyCreated(Start()));
	}
}
