using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine, fresh plug-in stand-ins and an empty save folder for each
/// test, and the device input a player would give.
/// </summary>
public abstract class GameTest : IDisposable {
	protected const float Frame = 1f / 30f;
	protected readonly string folder;

	protected GameTest() {
		EngineLoop.Reset();
		Prime31.IAP.ResetForTests();
		Prime31.PlayGameServices.ResetForTests();
		Facebook.Unity.FB.ResetForTests();
		UTNotifications.Manager.ResetForTests();
		folder = Path.Combine(Path.GetTempPath(), "scripts-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Application.persistentDataPath = folder;
	}

	public virtual void Dispose() {
		EngineLoop.Reset();
		Directory.Delete(folder, true);
	}

	protected static void Step(int frames = 1) { EngineLoop.Run(frames, Frame); }

	/// <summary>Frames until the condition holds; fails after the bound.</summary>
	protected static void StepUntil(Func<bool> condition, int maxFrames = 3000) {
		for (int i = 0; i < maxFrames && !condition(); ++i)
			EngineLoop.Step(Frame);
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	/// <summary>The loader scene of the start, woken; MySceneManager.Start runs on the next frame.</summary>
	protected static MySceneManager Loader() {
		Scenes.Register();
		EngineLoop.Build(Scenes.BuildLoader);
		Step();
		return GameObject.Find("SceneManager").GetComponent<MySceneManager>();
	}

	static Touch Finger(Vector2 position, Vector2 delta, TouchPhase phase) {
		return new Touch { fingerId = 0, position = position, deltaPosition = delta, deltaTime = Frame, tapCount = 1, phase = phase };
	}

	/// <summary>A finger down and up at position.</summary>
	protected static void Tap(Vector2 position) {
		Input.SetTouches(Finger(position, Vector2.zero, TouchPhase.Began));
		Step();
		Input.SetTouches(Finger(position, Vector2.zero, TouchPhase.Ended));
		Step();
		Input.SetTouches();
		Step();
	}

	/// <summary>A finger dragged from one point to another over frames, then lifted.</summary>
	protected static void Drag(Vector2 from, Vector2 to, int frames = 10) {
		Input.SetTouches(Finger(from, Vector2.zero, TouchPhase.Began));
		Step();
		Vector2 last = from;
		for (int i = 1; i <= frames; ++i) {
			Vector2 p = Vector2.Lerp(from, to, i / (float)frames);
			Input.SetTouches(Finger(p, p - last, TouchPhase.Moved));
			last = p;
			Step();
		}
		Input.SetTouches(Finger(to, Vector2.zero, TouchPhase.Ended));
		Step();
		Input.SetTouches();
		Step();
	}
}
