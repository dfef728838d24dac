using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: the engine's part and no more. It builds the first scene, runs the frame loop at a
/// fixed step until the loader has swapped to its next scene, and prints what happens.
/// Usage: Host &lt;data folder&gt;
/// </summary>
public static class Program {
	const float FrameTime = 1f / 30f;
	const int MaxFrames = 3000;

	public static int Main(string[] args) {
		if (args.Length != 1) {
			Console.Error.WriteLine("usage: dotnet run --project host -- <data folder>");
			return 2;
		}
		Directory.CreateDirectory(args[0]);
		Application.persistentDataPath = Path.GetFullPath(args[0]);
		Debug.echo = true;
		string save = Path.Combine(Application.persistentDataPath, "save0");
		Console.WriteLine(File.Exists(save) ? "save found: " + save : "no save yet in " + Application.persistentDataPath);

		Scenes.Register();
		EngineLoop.Build(Scenes.BuildFirst);
		SwapScene shown = null;
		int loads = 0;
		for (int frame = 1; frame <= MaxFrames; ++frame) {
			EngineLoop.Step(FrameTime);
			for (; loads < SceneManager.loaded.Count; ++loads)
				Console.WriteLine("frame " + frame + ": scene " + SceneManager.loaded[loads] + " loaded");
			var current = MySceneManager.getCurrent();
			if (current != null && current != shown) {
				shown = current;
				Console.WriteLine("frame " + frame + ": scene " + current.sceneName + " is current");
			}
			// The manager enables the next scene under itself just before its fade-in.
			if (current != null && current.sceneName != Scenes.Loader && current.enabled) {
				Console.WriteLine("frame " + frame + ": scene " + current.sceneName + " swapped in");
				var status = current.data["babyStatus"].data as BabyStatusData;
				Console.WriteLine("baby created " + status.creationTime.ToString("u") + "; save written: " + File.Exists(save));
				return Debug.errors.Count == 0 ? 0 : 1;
			}
		}
		Console.Error.WriteLine("the loader did not swap to its next scene in " + MaxFrames + " frames");
		return 1;
	}
}
