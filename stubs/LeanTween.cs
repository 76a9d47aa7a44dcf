// Stand-in for the LeanTween tweening library: LeanTween.init, LeanTween.value for Vector3 and
// float with setEase (linear, easeOutBounce). Tweens run each frame on a runner object in the
// scene until their time is up or their object is gone.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutBounce }

public class LTDescr {
	internal GameObject owner;
	internal Action<float> apply;
	internal float duration, elapsed;
	internal LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setEase(LeanTweenType easeType) {
		ease = easeType;
		return this;
	}

	/// <summary>Moves the tween on by dt; false once it has finished.</summary>
	internal bool Step(float dt) {
		if (!owner) return false;
		elapsed += dt;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
		apply(ease == LeanTweenType.easeOutBounce ? Bounce(t) : t);
		return t < 1;
	}

	static float Bounce(float t) {
		const float n = 7.5625f, d = 2.75f;
		if (t < 1 / d) return n * t * t;
		if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}

public static class LeanTween {
	static int maxTweens = 400;
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static Runner runner;

	public static void init(int maxSimultaneousTweens) {
		maxTweens = maxSimultaneousTweens;
	}

	public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time) {
		return Add(gameObject, t => callOnUpdate(from + (to - from) * t), time);
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) {
		return Add(gameObject, t => callOnUpdate(from + (to - from) * t), time);
	}

	static LTDescr Add(GameObject gameObject, Action<float> apply, float time) {
		if (!runner) {
			tweens.Clear();
			runner = new GameObject("~LeanTween").AddComponent<Runner>();
		}
		var tween = new LTDescr { owner = gameObject, apply = apply, duration = time };
		if (tweens.Count < maxTweens) tweens.Add(tween);
		return tween;
	}

	class Runner : MonoBehaviour {
		void Update() {
			tweens.RemoveAll(t => !t.Step(Time.deltaTime));
		}
	}
}
