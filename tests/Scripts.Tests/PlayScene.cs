using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the tests (mini-games, animation and input frameworks): the start's loader
/// goes on to a scene these tests build, under the SceneManager and its services (the
/// TouchManager with EasyTouch included).
/// </summary>
public abstract class PlayTest : GameTest {
	protected SwapScene scene;

	/// <summary>What a place holds around its action: the GUI info, the main camera and the fade.</summary>
	protected static (GUIInfo gui, Camera cam, FullscreenFade fade) Place(Transform root) {
		var gui = root.gameObject.AddComponent<GUIInfo>();
		var cam = Add<Camera>(root, "Camera");
		cam.tag = "MainCamera";
		var fade = Add<FullscreenFade>(root, "Fade");
		fade.plane = Add<MeshRenderer>(fade.transform, "Plane");
		fade.plane.sharedMaterial = new Material("_Color");
		return (gui, cam, fade);
	}

	protected static T Add<T>(Transform parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>The loader, then the new-game scene as build fills it (an InputStack and
	/// InputOptions on its root); returns once it is enabled.</summary>
	protected SwapScene Play(Action<Transform> build) {
		Loader();
		SceneManager.Register(Scenes.NewGame, () => {
			scene = Scenes.SceneRoot(Scenes.NewGame);
			scene.gameObject.AddComponent<InputStack>();
			scene.gameObject.AddComponent<InputOptions>();
			build(scene.transform);
		});
		StepUntil(() => scene != null && MySceneManager.getCurrent() == scene && scene.enabled);
		Step(2);
		return scene;
	}

	protected T Data<T>(string section) where T : BaseData {
		return scene.data[section].data as T;
	}

	/// <summary>A screen button (MyButton) of 100 px square centred at the pixel point, taking
	/// taps and drags through the input stack with the given priority.</summary>
	protected static ButtonInput Button(Transform parent, string name, Vector2 at, float priority) {
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<GUITexture>().pixelInset = new Rect(-50, -50, 100, 100);
		go.transform.position = new Vector3(at.x / Screen.width, at.y / Screen.height, 0);
		go.AddComponent<MyButton>();
		var rect = go.AddComponent<DropAreaRect>();
		go.AddComponent<InputObject>().priority = priority;
		go.AddComponent<TouchGesture>().area = rect;
		go.AddComponent<DragGesture>().area = rect;
		var input = go.AddComponent<ButtonInput>();
		input.clickable = true;
		input.deselectable = true;
		return input;
	}

	protected static void Tilt(float x) {
		Input.acceleration = new Vector3(x, 0, -1);
	}
}
