/*
 * Holds one carpet object's targets, game id, coin and timing, which CarpetAction uses to play it
 * and to decide whether it can still be placed.
 */
using System.Linq;
using UnityEngine;

public class CarpetObject : MonoBehaviour
{
	public Transform gameTarget;
	public Transform defaultBabyTarget;
	public Transform parentBabyTarget;
	public Transform animBabyTarget;

	public string babyTargetName;
	public int gameId;
	public float distanceRatio;

	public float animationTimes = 3.0f;
	public float animationCorrection = -1.05f;

	public AnimationClip animationClip;

	public CollectCoin referenceCoin;
	public ObjectViewerInfo info;

	public bool isPositionable {
		get {
			// Positionable only while the info is owned, parentBabyTarget is active and the coin's
			// setup objective is current.
			return info.owned && parentBabyTarget.gameObject.activeSelf && referenceCoin.setupObjective.current;
		}
	}

	public Transform babyTarget {
		get {
			if (defaultBabyTarget == null) {
				// Without a default, it searches every descendant, including inactive ones, for
				// the first named babyTargetName. First throws if none matches.
				return parentBabyTarget.GetComponentsInChildren<Transform>(true).Where(t => t.name == babyTargetName).First();
			}
			return defaultBabyTarget;
		}
	}

	public float animationTime {
		get {
			if (animationClip == null) {
				// With a clip 2 s long, animationTimes 3 and correction -1.05, the result is 4.95
				// s; without a clip it is 3 - 1.05 = 1.95 s.
				return animationTimes + animationCorrection;
			}
			return animationClip.length * animationTimes + animationCorrection;
		}
	}
}
