using UnityEngine;

/// <summary>
/// A curve kept as an asset so several generators can share it.
/// </summary>
public class AnimationCurveData : ScriptableObject {
	public AnimationCurve animationCurve;

	public float Evaluate(float time) {
		return animationCurve.Evaluate(time);
	}
}
