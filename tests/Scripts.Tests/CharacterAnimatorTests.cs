/*
 * Tests the generated character animator and the animation sets. Model builds an asset holding
 * idle, walk, eye and ear clips plus a hip bone. GeneratedPlayer lets DefaultPlayerGenerator make
 * a player from it when the scene starts. Queued clips should play in order, with deformation
 * poses applied as additive states. For the sets, clips are registered as resources under
 * "animations/<name>". The tests check that every registered model gets its own copies, and that a
 * later set replaces them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The generic animated character and the animation sets.</summary>
public class CharacterAnimatorTests : PlayTest {
	/// <summary>
	/// Built through EngineLoop.Asset, so it is an asset, not part of the scene. The hip bone sits
	/// at local (0.2, 1, 0); the test expects only its sideways 0.2 on the translator, with the
	/// height dropped.
	/// </summary>
	static GameObject Model() {
		return EngineLoop.Asset(() => {
			var go = new GameObject("Model");
			var anim = go.AddComponent<Animation>();
			foreach (var (name, length) in new[] { ("idle", 1f), ("walk", 0.5f), ("eye", 1f), ("ear", 1f) })
				anim.AddClip(new AnimationClip(name, length), name);
			anim.clip = anim["idle"].clip;
			Add<Transform>(go.transform, "Bn_Hips").localPosition = new Vector3(0.2f, 1, 0);
			return go;
		});
	}

	/// <summary>A scene whose player is generated from Model() at its start; returns its animator.</summary>
	CharacterAnimator GeneratedPlayer() {
		// Assigned inside the Play callback, so it holds the animator only after Play has run the
		// builder.
		CharacterAnimator animator = null;
		Play(root => {
			var player = Add<DefaultPlayerGenerator>(root, "Player");
			player.model = Model();
			player.gameObject.AddComponent<StartPlayerGeneration>();
			animator = player.GetComponent<CharacterAnimator>();
		});
		return animator;
	}

	[Fact]
	public void TheGeneratedPlayerPlaysItsStepsInTurnAtEachClipEndWithTheDeformationPosesFrozen() {
		CharacterAnimator animator = GeneratedPlayer();
		// Only idle and walk become step clips. Eye and ear are left out, and eye is instead
		// driven through deformations[0].
		Assert.Equal(new[] { "idle", "walk" }, animator.clips.Keys.OrderBy(k => k));
		var model = animator.animations.Single();
		Assert.Equal(animator.mainJoint, model.transform.parent);
		Assert.Equal("Bn_Hips", animator.refBone.name);
		// The root stays on the hips: the Translator follows the hip bone sideways.
		Assert.Equal(new Vector3(0.2f, 0, 0), animator.translate.localPosition);
		Assert.False(model["eye"].enabled);
		// The pose is applied on the next frame, not on assignment. So the eye state is still off
		// until Step runs, and then reads normalizedTime 0.75 for a value of 0.5.
		animator.deformations[0] = 0.5f;
		Step();
		Assert.True(model["eye"].enabled);
		Assert.Equal(0.75f, model["eye"].normalizedTime, 3);
		Assert.Equal(AnimationBlendMode.Additive, model["eye"].blendMode);

		// Queues idle, then walk, then idle. Each clip ends the one before it.
		animator.clips["idle"].Step().Play();
		animator.clips["walk"].Step().PlayQueued();
		animator.clips["idle"].Step().PlayQueued();
		Step();
		Assert.True(model["idle"].enabled);
		// Idle lasts 1 s (30 frames), so walk should start within 40 frames. With walk playing,
		// one queued entry is left.
		StepUntil(() => animator.currentAnimation.name == "walk", 40);
		Assert.True(model["walk"].enabled);
		Assert.Single(animator.animationList);
		// Walk lasts 0.5 s (15 frames), so the final idle should start within 20 frames.
		StepUntil(() => animator.currentAnimation.name == "idle", 20);
		Assert.Empty(Debug.errors);
	}

	/// <summary>
	/// An asset whose Animation has a single default clip of the given length. It is registered
	/// below under the path the set loads.
	/// </summary>
	static GameObject ClipAsset(string name, float length) {
		return EngineLoop.Asset(() => {
			var go = new GameObject(name);
			go.AddComponent<Animation>().clip = new AnimationClip(name, length);
			return go;
		});
	}

	[Fact]
	public void EveryModelRegisteringWithTheSetGetsItsOwnCopiesOfTheSetsClips() {
		AnimationSetManager manager = null;
		// Registered before Play so that the set's clip names resolve when it is applied.
		Resources.Register("animations/crawl", ClipAsset("crawl", 2));
		Resources.Register("animations/wave", ClipAsset("wave", 1));
		Play(root => {
			manager = Add<AnimationSetManager>(root, "Baby");
			manager.scene = root.GetComponent<SwapScene>();
		});
		var set = manager.gameObject.AddComponent<AnimationSet>();
		set.clips = new[] { "crawl", "wave" };
		manager.animationSet = set;
		// Models added to the baby register from their Start.
		var parts = new[] { "Body", "Hat" }.Select(n => Add<AnimationSetObject>(manager.transform, n).GetComponent<Animation>()).ToArray();
		// Two frames let the new models run Start and register with the manager before the lengths
		// are read.
		Step(2);
		foreach (var anim in parts) {
			Assert.Equal(2f, anim["crawl"].length);
			Assert.Equal(1f, anim["wave"].length);
		}
		// Each model holds a separate clip object, not a shared one.
		Assert.NotSame(parts[0]["crawl"].clip, parts[1]["crawl"].clip);
		// A second set replaces the clips; a model joining in a later frame gets it too.
		set = manager.gameObject.AddComponent<AnimationSet>();
		set.clips = new[] { "wave" };
		manager.animationSet = set;
		Step();
		var late = Add<AnimationSetObject>(manager.transform, "Shoe").GetComponent<Animation>();
		Step(2);
		// The replacing set has only wave, so crawl is gone from the models registered earlier.
		Assert.Null(parts[0]["crawl"]);
		Assert.Equal(1f, late["wave"].length);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AModelLackingAClipJoinsAndThatClipStillBlendsInOnTheOthers() {
		CharacterAnimator animator = GeneratedPlayer();
		var hat = new GameObject("Hat").AddComponent<Animation>();
		hat.AddClip(new AnimationClip("idle", 1), "idle");
		// The hat has idle but no walk. It joins under the main joint beside the generated model.
		animator.addAnimation(animator.mainJoint, hat);
		animator.clips["idle"].Step().Play();
		Step();
		// Walk fades in over 0.2 s (6 frames); the 10 steps after it pass that fade. The main
		// model still reaches full walk weight even though the hat lacks the clip.
		animator.clips["walk"].Step().Play(0.2f);
		Step(10);
		Assert.Equal(1f, animator.animations[0]["walk"].weight);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AModelUnderTheSetAtItsAwakeIsListedOnceAndLeavesWhenDestroyed() {
		AnimationSetManager manager = null;
		Animation body = null;
		Resources.Register("animations/wave", ClipAsset("wave", 1));
		Resources.Register("animations/crawl", ClipAsset("crawl", 2));
		Play(root => {
			var baby = new GameObject("Baby");
			baby.transform.parent = root;
			// Kept inactive so that no Awake or Start runs on the baby or its body until
			// SetActive(true) below.
			baby.SetActive(false);
			body = Add<AnimationSetObject>(baby.transform, "Body").GetComponent<Animation>();
			manager = baby.AddComponent<AnimationSetManager>();
			manager.scene = root.GetComponent<SwapScene>();
			baby.AddComponent<AnimationSet>().clips = new[] { "wave" };
		});
		// The baby comes in with its model: the manager lists it at Awake, the set comes before its Start.
		manager.gameObject.SetActive(true);
		// The set is assigned after activation but before the next frame, so it is already in
		// place when Start runs.
		manager.animationSet = manager.GetComponent<AnimationSet>();
		Step();
		Assert.Equal(1f, body["wave"].length);
		// Unity destroys the object at the end of the frame, so a Step follows before the next set
		// is applied.
		Object.Destroy(body.gameObject);
		Step();
		// A later set goes to the models still there only.
		manager.GetComponent<AnimationSet>().clips = new[] { "crawl" };
		manager.animationSet = manager.GetComponent<AnimationSet>();
		Assert.Null(body["crawl"]);
		Assert.Empty(Debug.errors);
	}
}
