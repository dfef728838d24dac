using System.IO;
using System.Text;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Cloud sync: the loader's DataSync with the Play Games stand-in, and the conflict box.</summary>
public class SyncJobsTests : GameTest {
	TextBoxShowerSync box;
	SyncBoxAction keepRemote, keepLocal;

	static T Make<T>(Transform parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	SyncBoxAction Choice(TextBoxShowerSyncronizer syncronizer, string name, bool remote) {
		var go = new GameObject(name);
		go.transform.parent = box.transform;
		go.AddComponent<MeshRenderer>().enabled = false;
		go.AddComponent<InputObject>().enabled = false;
		go.AddComponent<SelectableText>();
		var action = go.AddComponent<SyncBoxAction>();
		action.syncronizer = syncronizer;
		action.remote = remote;
		action.box = box;
		return action;
	}

	/// <summary>The scene the loader goes on to, holding the conflict prompt.</summary>
	void BuildSceneWithSyncBox() {
		var scene = Scenes.SceneRoot(Scenes.NewGame);
		Make<InputStack>(scene.transform, "Input");
		var syncronizer = Make<TextBoxShowerSyncronizer>(scene.transform, "Syncronizer");
		box = syncronizer.box = Make<TextBoxShowerSync>(scene.transform, "SyncBox");
		// Hidden until shown, as the scene holds it.
		box.gui = box.gameObject.AddComponent<GUITexture>();
		box.text = box.gameObject.AddComponent<MeshRenderer>();
		box.input = box.gameObject.AddComponent<InputObject>();
		box.gui.enabled = box.text.enabled = box.input.enabled = false;
		keepRemote = Choice(syncronizer, "Remote", true);
		keepLocal = Choice(syncronizer, "Local", false);
		box.texts = new[] { keepRemote.GetComponent<SelectableText>(), keepLocal.GetComponent<SelectableText>() };
	}

	/// <summary>The loader with a 5 s poll, gone on to the scene with the box, after its first upload.</summary>
	DataSync StartSynced() {
		var sync = Loader().dataSync;
		sync.pollingSeconds = 5;
		SceneManager.Register(Scenes.NewGame, BuildSceneWithSyncBox);
		StepUntil(() => box != null && MySceneManager.getCurrent() == SwapScene.GetScene(box.transform) && Local().sync >= 0);
		return sync;
	}

	static DataSync.DataSyncData Local() { return MySceneManager.getCurrent().data["sync"].data as DataSync.DataSyncData; }

	static BabyStatusData Status() { return MySceneManager.getCurrent().data["babyStatus"].data as BabyStatusData; }

	/// <summary>Another device's save in the cloud: its sync counter and seed, its parent points, and
	/// music on there.</summary>
	static void OtherDeviceUploads(long counter, int seed, int points) {
		string json = "{\"sync\":{\"sync\":\"" + counter + "\",\"seed\":\"" + seed + "\"},\"babyStatus\":{\"parentPoints\":\"" + points + "\"},\"game\":{\"withMusic\":true}}";
		PlayGameServices.saveSnapshot("default", true, Encoding.Unicode.GetBytes(Data.composeData(json)), "other device");
	}

	/// <summary>Frames until the box is shown and, after its delay, its choices can be taken.</summary>
	void ConflictShown(DataSync sync) {
		StepUntil(() => box.gui.enabled);
		Assert.True(sync.conflicting);
		Step(70);
		Assert.True(keepRemote.GetComponent<InputObject>().enabled && keepLocal.GetComponent<InputObject>().enabled);
	}

	[Fact]
	public void ACloudSaveFromAnotherHistoryIsAConflictSettledByKeepingTheLocalOrTheRemoteCopy() {
		var sync = StartSynced();
		var remote = sync.syncData["sync"].data as DataSync.DataSyncData;
		Assert.NotEqual(0, Local().seed);
		Assert.Equal(Local().seed, remote.seed);

		OtherDeviceUploads(3, 12345, 77);
		ConflictShown(sync);
		int uploads = 0;
		sync.saved += ok => uploads += ok ? 1 : 0;
		keepLocal.SendMessage("ActionSelected");
		Step();
		Assert.False(sync.conflicting);
		Assert.Equal(4, Local().sync);
		Assert.NotEqual(12345, Local().seed);
		Assert.Equal(Local().seed, remote.seed);
		Assert.Equal(0, Status().parentPoints);
		Assert.Equal(1, uploads);
		Step(70);
		Assert.False(box.gui.enabled);
		Assert.False(MySceneManager.getCurrent().backStack.blockForSync);
		Assert.False(MySceneManager.getCurrent().inputStack.exclusiveMode);

		var game = MySceneManager.getCurrent().data["game"].data as GameData;
		game.withMusic = false;
		game.change();
		OtherDeviceUploads(9, 54321, 88);
		ConflictShown(sync);
		var shown = box;
		keepRemote.SendMessage("ActionSelected");
		StepUntil(() => box != shown && MySceneManager.getCurrent() == SwapScene.GetScene(box.transform) && MySceneManager.getCurrent().enabled);
		Assert.False(sync.conflicting);
		Assert.Equal(88, Status().parentPoints);
		Assert.Equal(9, Local().sync);
		Assert.Equal(54321, Local().seed);
		Assert.False((MySceneManager.getCurrent().data["game"].data as GameData).withMusic);
		Assert.Contains("\"parentPoints\":\"88\"", File.ReadAllText(Path.Combine(folder, "save0")));
		Assert.False(box.gui.enabled);
		Assert.Empty(Debug.errors);
	}

	/// <summary>The options' load entry reads the cloud at once, with auto-sync off or on, and gives the input back.</summary>
	[Fact]
	public void TheOptionsLoadEntryReadsTheCloudAtOnce() {
		StartSynced();
		var scene = MySceneManager.getCurrent();
		var load = new GameObject("Load").AddComponent<ChangeOptions>();
		load.transform.parent = scene.transform;
		load.scene = scene;
		load.load = true;
		Step();
		foreach (bool auto in new[] { false, true }) {
			(scene.data["game"].data as GameData).autoSync = auto;
			OtherDeviceUploads(Local().sync + 1, Local().seed, auto ? 2 : 1);
			load.SendMessage("ActionSelected");
			Assert.True(scene.inputStack.exclusiveMode);
			Step(3);
			Assert.Equal(auto ? 2 : 1, Status().parentPoints);
			Assert.False(scene.inputStack.exclusiveMode);
		}
		Assert.Empty(Debug.errors);
	}

	/// <summary>How a newer cloud save with the same history is met: taken when nothing changed
	/// here since the last sync, a conflict when something did, refused when its hash is wrong.</summary>
	[Theory]
	[InlineData(false, true, 77, false)]
	[InlineData(true, true, 5, true)]
	[InlineData(false, false, 0, false)]
	public void ANewerCloudSaveIsTakenOnlyWhenTheLocalOneIsUnchanged(bool changedHere, bool goodHash, int points, bool conflict) {
		var sync = StartSynced();
		long counter = Local().sync;
		if (changedHere) {
			Status().parentPoints = 5;
			Status().change();
		}
		string json = "{\"sync\":{\"sync\":\"" + (counter + 5) + "\",\"seed\":\"" + Local().seed + "\"},\"babyStatus\":{\"parentPoints\":\"77\"}}";
		string text = goodHash ? Data.composeData(json) : Data.composeData(json).Replace("77", "78");
		PlayGameServices.saveSnapshot("default", true, Encoding.Unicode.GetBytes(text), "other device");
		bool done = false;
		sync.loaded += ok => done = true;
		StepUntil(() => done);

		Assert.Equal(conflict, sync.conflicting);
		Assert.Equal(points, Status().parentPoints);
		Assert.Equal(conflict ? counter : goodHash ? counter + 5 : counter + 1, Local().sync);
		Assert.Empty(Debug.errors);
	}
}
