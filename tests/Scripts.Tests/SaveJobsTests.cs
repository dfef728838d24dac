using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Save and load, backups: the Data of the loader scene and its files.</summary>
public class SaveJobsTests : GameTest {
	string FilePath(string name) { return Path.Combine(folder, name); }

	/// <summary>A fresh Data reading the same files, as a later start's would.</summary>
	static GameData ReadBack(out Data data) {
		data = Scenes.BuildData(new GameObject("Other").transform, "Data", "save");
		return data["game"].data as GameData;
	}

	static GameData Game(SwapScene scene) { return scene.data["game"].data as GameData; }

	[Fact]
	public void AChangeWritesTheHashedSaveWhichANewDataLoadsBack() {
		Loader();
		var game = Game(MySceneManager.getCurrent());
		game.withMusic = false;
		game.change();

		string[] lines = File.ReadAllText(FilePath("save0")).Split('\n', 2);
		Assert.Equal(Data.md5(lines[1]), lines[0]);
		var json = new JSONObject(lines[1]);
		Assert.False(json["game"]["withMusic"].b);
		Assert.Equal(1, (int)json["version"].n);
		Assert.False(File.Exists(FilePath("save1")) || File.Exists(FilePath("save2")));

		Data other;
		Assert.False(ReadBack(out other).withMusic);
		Assert.False(other.isEmpty);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ABadHashIsRefusedAndTheTemporaryFileRepairsAnInterruptedSave() {
		Loader();
		var game = Game(MySceneManager.getCurrent());
		game.withMusic = false;
		game.change();
		string good = File.ReadAllText(FilePath("save0"));
		Data other;

		// Same hash line, other JSON: refused, the defaults stay.
		string tampered = good.Replace("\"withTutorial\":true", "\"withTutorial\":false");
		Assert.NotEqual(good, tampered);
		File.WriteAllText(FilePath("save0"), tampered);
		var refused = ReadBack(out other);
		Assert.True(refused.withTutorial && refused.withMusic);
		Assert.True(other.isEmpty);
		EngineLoop.Reset();

		// save1 written in full (no marker) but save0 not yet: save1 is promoted to save0.
		File.Delete(FilePath("save0"));
		File.WriteAllText(FilePath("save1"), good);
		Assert.False(ReadBack(out other).withMusic);
		Assert.True(File.Exists(FilePath("save0")));
		Assert.False(File.Exists(FilePath("save1")));
		EngineLoop.Reset();

		// The marker save2 means save1 is partial: save0 is kept, save1 and save2 are dropped.
		File.WriteAllText(FilePath("save2"), "");
		File.WriteAllText(FilePath("save1"), good.Substring(0, 40));
		Assert.False(ReadBack(out other).withMusic);
		Assert.False(File.Exists(FilePath("save1")) || File.Exists(FilePath("save2")));
	}

	[Fact]
	public void AFailedSaveIsRetriedFromUpdate() {
		Loader();
		var game = Game(MySceneManager.getCurrent());
		Directory.CreateDirectory(FilePath("save2"));
		game.withMusic = false;
		game.change();
		Data other;
		Assert.True(ReadBack(out other).withMusic);

		Directory.Delete(FilePath("save2"));
		Step(2);
		Assert.False(ReadBack(out other).withMusic);
	}

	/// <summary>A save tied to an account, written by a first start; the loader of a second start.</summary>
	Data SecondStartWithAccount() {
		Loader();
		var game = Game(MySceneManager.getCurrent());
		game.withAccount = true;
		game.change();
		EngineLoop.Reset();
		Loader();
		var data = MySceneManager.getCurrent().data;
		data.secondsForEachBackup = 1;
		return data;
	}

	[Fact]
	public void AnAccountSaveIsClonedToBackup1AndABrokenSaveLoadsFromIt() {
		var data = SecondStartWithAccount();
		Step(2);
		string backup = File.ReadAllText(FilePath("backup10"));
		Assert.True(new JSONObject(Data.getData(backup))["game"]["withAccount"].b);
		Assert.False(File.Exists(FilePath("backup20")));

		// Once the backup is old enough, the next round moves backup1 to backup2.
		data.minimumSecondsForBackup = 0;
		var game = Game(MySceneManager.getCurrent());
		game.withMusic = false;
		game.change();
		StepUntil(() => File.Exists(FilePath("backup20")), 40);
		Assert.True(new JSONObject(Data.getData(File.ReadAllText(FilePath("backup20"))))["game"]["withMusic"].b);
		Assert.False(new JSONObject(Data.getData(File.ReadAllText(FilePath("backup10"))))["game"]["withMusic"].b);
		EngineLoop.Reset();

		File.WriteAllText(FilePath("save0"), "0\n{}");
		Loader();
		Assert.True(Game(MySceneManager.getCurrent()).withAccount);
		Assert.True(new JSONObject(Data.getData(File.ReadAllText(FilePath("save0"))))["game"]["withAccount"].b);
		Assert.Empty(Debug.errors);
	}
}
