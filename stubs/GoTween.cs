// Stand-in for the GoKit tween library (Go, GoTween, GoTweenConfig, GoEaseType, GoLoopType): tweens a transform's localScale over game time, driven by Engine.RunFrame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType {
	Linear,
	ExpoInOut,
	CircIn
}

public enum GoLoopType {
	RestartFromBeginning,
	PingPong
}

public class GoTweenConfig {
	internal bool m_HasScale;
	internal Vector3 m_Scale;
	internal GoEaseType m_EaseType = GoEaseType.Linear;
	internal int m_Iterations = 1;
	internal GoLoopType m_LoopType = GoLoopType.RestartFromBeginning;

	public GoTweenConfig scale(float endValue) {
		return scale(new Vector3(endValue, endValue, endValue));
	}

	public GoTweenConfig scale(Vector3 endValue) {
		m_HasScale = true;
		m_Scale = endValue;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) {
		m_EaseType = easeType;
		return this;
	}

	/// <summary>A negative count loops for ever.</summary>
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType) {
		m_Iterations = iterations;
		m_LoopType = loopType;
		return this;
	}
}

/// <summary>
/// One running tween: each iteration lasts the given duration; with PingPong every other
/// iteration runs backwards.
/// </summary>
public class GoTween {
	internal Transform m_Target;
	internal float m_Duration;
	internal GoTweenConfig m_Config;
	internal Vector3 m_From;
	internal float m_Elapsed;
	internal bool m_Complete;

	internal void Update(float deltaTime) {
		m_Elapsed += deltaTime;
		int iterations = m_Config.m_Iterations;
		bool forever = iterations < 0;
		if (!forever && (m_Duration <= 0f || m_Elapsed >= m_Duration * iterations)) {
			// Ends on the end value, or back at the start after an even number of ping-pongs.
			bool backAtStart = m_Config.m_LoopType == GoLoopType.PingPong && iterations % 2 == 0 && iterations > 0;
			Apply(backAtStart ? 0f : 1f);
			m_Complete = true;
			return;
		}
		if (m_Duration <= 0f) {
			Apply(1f);
			return;
		}
		int iteration = (int)Math.Floor(m_Elapsed / m_Duration);
		float t = (m_Elapsed - iteration * m_Duration) / m_Duration;
		if (m_Config.m_LoopType == GoLoopType.PingPong && iteration % 2 == 1) t = 1f - t;
		Apply(Ease(m_Config.m_EaseType, t));
	}

	void Apply(float eased) {
		if (m_Config.m_HasScale) {
			m_Target.localScale = m_From + (m_Config.m_Scale - m_From) * eased;
		}
	}

	static float Ease(GoEaseType ease, float t) {
		switch (ease) {
		case GoEaseType.CircIn:
			return -((float)Math.Sqrt(1f - t * t) - 1f);
		case GoEaseType.ExpoInOut:
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			if (t < 0.5f) return 0.5f * (float)Math.Pow(2, 10 * (2 * t - 1));
			return 0.5f * (2f - (float)Math.Pow(2, -10 * (2 * t - 1)));
		default:
			return t;
		}
	}
}

public static class Go {
	static readonly List<GoTween> s_Tweens = new List<GoTween>();

	/// <summary>Tweens target.localScale from its current value to the config's scale.</summary>
	public static GoTween to(Transform target, float duration, GoTweenConfig config) {
		GoTween tween = new GoTween();
		tween.m_Target = target;
		tween.m_Duration = duration;
		tween.m_Config = config;
		tween.m_From = target.localScale;
		s_Tweens.Add(tween);
		return tween;
	}

	/// <summary>Called by Engine.RunFrame after the Updates; a destroyed target ends its tween.</summary>
	internal static void UpdateTweens(float deltaTime) {
		List<GoTween> running = new List<GoTween>(s_Tweens);
		foreach (GoTween tween in running) {
			if (tween.m_Target == null) {
				tween.m_Complete = true;
			}
			else {
				tween.Update(deltaTime);
			}
		}
		s_Tweens.RemoveAll(delegate(GoTween t) { return t.m_Complete; });
	}

	internal static void ClearTweens() {
		s_Tweens.Clear();
	}
}
