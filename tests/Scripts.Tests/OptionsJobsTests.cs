/*
 * Tests options-menu actions placed in the NewGame scene that the loader reaches: erasing the
 * account, turning music and auto-sync off, turning shadows on, and opening a link. Settled waits
 * for that scene, and Entry and Option add an entry under it. Each test selects entries by sending
 * the ActionSelected message. It then checks the GameData fields, the saved game read back from
 * save0 in the test folder, and the files left there.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Erase the account, options (music, auto-sync, shadows), open a link: entries of an
/// options menu in the scene the loader goes on to.</summary>
public class OptionsJobsTests : GameTest {
	/// <summary>The loader, gone on to its next scene.</summary>
	static SwapScene Settled() {
		Loader();
		StepUntil(() => MySceneManager.getCurrent() != null && MySceneManager.getCurrent().sceneName == Scenes.NewGame && MySceneManager.getCurrent().enabled);
		return MySceneManager.getCurrent();
	}

	/// <summary>A menu entry (a text with its action) under the scene; Start runs on the next frame.</summary>
	static T Entry<T>(SwapScene scene, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = scene.transform;
		go.AddComponent<MeshRenderer>();
		var action = go.AddComponent<T>();
		// A SelectableText is added only when the action component did not already bring one, so
		// an entry never gets two.
		if (go.GetComponent<SelectableText>() == null)
			go.AddComponent<SelectableText>();
		return action;
	}

	static ChangeOptions Option(SwapScene scene, string name) {
		var option = Entry<ChangeOptions>(scene, name);
		option.scene = scene;
		return option;
	}

	JSONObject SavedGame() {
		// Decodes the save file with Data.getData and returns only its game section.
		return new JSONObject(Data.getData(File.ReadAllText(Path.Combine(folder, "save0"))))["game"];
	}

	[Fact]
	public void ErasingTheAccountClearsItsObjectsAndDeletesTheBackups() {
		var scene = Settled();
		var game = scene.data["game"].data as GameData;
		var objects = scene.data["objects"].data as ObjectsData;
		game.withAccount = true;
		game.change();
		// Sixty-one seconds, run in one-second steps with an account set, must leave a backup10
		// file that erasing later removes.
		EngineLoop.RunFor(61, 1f);
		Assert.True(File.Exists(Path.Combine(folder, "backup10")));
		objects.objects.Add(new GameObject("Crib").AddComponent<ObjectViewerInfo>());

		var erase = Option(scene, "Erase");
		erase.eraseAccount = true;
		erase.change = new GameObject("Continue").AddComponent<changeContinue>();
		erase.change.withAccount = new MonoBehaviour[] { erase.change.gameObject.AddComponent<LoadScene>() };
		erase.change.withoutAccount = new MonoBehaviour[] { erase.change.gameObject.AddComponent<LoadScene>() };
		Step();
		// The erase entry becomes activated once its Start has run.
		Assert.True(erase.GetComponent<SelectableText>().activated);

		erase.SendMessage("ActionSelected");
		Step();
		Assert.False(game.withAccount);
		Assert.False(SavedGame()["withAccount"].b);
		Assert.Empty(objects.objects);
		Assert.False(File.Exists(Path.Combine(folder, "backup10")));
		Assert.True(scene.data.backup1IsEmpty && scene.data.backup2IsEmpty);
		Assert.False(erase.change.withAccount[0].enabled);
		Assert.True(erase.change.withoutAccount[0].enabled);
		Assert.False(erase.GetComponent<SelectableText>().activated);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void MusicSyncAndShadowOptionsAreSavedAndShadowsAppliedAgainAtTheNextStart() {
		var scene = Settled();
		var music = Option(scene, "MusicOff");
		music.changeMusic = true;
		var sync = Option(scene, "SyncOff");
		sync.changeSync = true;
		var shadows = Entry<ChangeShadowAction>(scene, "Shadows");
		shadows.shadows = true;
		Step();
		// The shadows entry, in contrast, starts out not activated.
		Assert.False(shadows.GetComponent<SelectableText>().activated);

		music.SendMessage("ActionSelected");
		sync.SendMessage("ActionSelected");
		shadows.SendMessage("ActionSelected");
		var saved = SavedGame();
		Assert.False(saved["withMusic"].b);
		Assert.False(saved["autoSync"].b);
		Assert.True(saved["withShadows"].b);
		// Turning shadows on sets quality level 2.
		Assert.Equal(2, QualitySettings.GetQualityLevel());

		// With auto-sync off the poll asks the cloud for nothing.
		int loads = 0;
		scene.manager.dataSync.loaded += ok => ++loads;
		// This runs 1300 steps of ten seconds each, about 3.6 hours of game time, and no load may
		// be reported.
		EngineLoop.RunFor(1300, 10f);
		Assert.Equal(0, loads);
		Assert.Empty(Debug.errors);

		EngineLoop.Reset();
		// After a reset the loader starts from the saved options, and the quality level is 2
		// again.
		Loader();
		Assert.Equal(2, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void ALinkEntryOpensItsUrl() {
		var scene = Settled();
		var link = Entry<GoToLinkText>(scene, "Link");
		link.url = "https://example.org/privacy";
		Step();
		link.SendMessage("ActionSelected");
		Assert.Equal(new[] { "https://example.org/privacy" }, Application.openedUrls);
	}
}
