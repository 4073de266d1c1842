// Stand-in for the Unity engine's value types and maths (UnityEngine): Vector2, Vector3, Color, Mathf, Random, AnimationCurve, Keyframe.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals(object other) {
			if (!(other is Vector3)) return false;
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f) {
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		// Unity rounds halves to even (Math.Round), so RoundToInt(2.5f) is 2.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
	}

	/// <summary>
	/// Backed by one System.Random; InitState gives a repeatable sequence for tests.
	/// </summary>
	public static class Random {
		static System.Random s_Random = new System.Random();

		/// <summary>
		/// System.Random gives a different sequence from Unity's generator for the same seed.
		/// </summary>
		public static void InitState(int seed) {
			s_Random = new System.Random(seed);
		}

		/// <summary>In [0, 1].</summary>
		public static float value {
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		/// <summary>The max is excluded; a max not above min gives min.</summary>
		public static int Range(int min, int max) {
			if (max <= min) return min;
			return s_Random.Next(min, max);
		}
	}

	public struct Keyframe {
		public float time { get; set; }
		public float value { get; set; }

		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>
	/// Linear between keys, clamped to the first and last key outside them (no tangents).
	/// </summary>
	[Serializable]
	public class AnimationCurve {
		Keyframe[] m_Keys = new Keyframe[0];

		public AnimationCurve(params Keyframe[] keys) {
			this.keys = keys;
		}

		public Keyframe[] keys {
			set {
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, delegate(Keyframe p, Keyframe q) { return p.time.CompareTo(q.time); });
			}
		}

		public float Evaluate(float time) {
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 1; i < m_Keys.Length; i++) {
				Keyframe b = m_Keys[i];
				if (time <= b.time) {
					Keyframe a = m_Keys[i - 1];
					float span = b.time - a.time;
					if (span <= 0f) return b.value;
					return a.value + (b.value - a.value) * ((time - a.time) / span);
				}
			}
			return last.value;
		}
	}
}
