// Stand-in for the Unity engine's static services (UnityEngine): Time, Input and Touch, Screen, Camera, PlayerPrefs, Application, Debug, Gizmos.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	/// <summary>Game time: set only by Engine.RunFrame, never read from the wall clock.</summary>
	public static class Time {
		public static float deltaTime { get { return Engine.s_DeltaTime; } }
		public static int frameCount { get { return Engine.s_FrameCount; } }
	}

	public enum TouchPhase {
		Began,
		Ended
	}

	public struct Touch {
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	/// <summary>
	/// Mouse button 0 only. The host sets the held state with SetMouseButton and the pointer with
	/// mousePosition; down/up are true only in the frame where the held state changed.
	/// </summary>
	public static class Input {
		static readonly Touch[] s_NoTouches = new Touch[0];
		static bool s_Held;
		static bool s_HeldLastFrame;
		static bool s_Down;
		static bool s_Up;

		public static Vector3 mousePosition { get; set; }

		public static Touch[] touches { get { return s_NoTouches; } }

		/// <summary>Host: whether mouse button 0 is held from the next frame on.</summary>
		public static void SetMouseButton(bool held) {
			s_Held = held;
		}

		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }

		internal static void UpdateEdges() {
			s_Down = s_Held && !s_HeldLastFrame;
			s_Up = !s_Held && s_HeldLastFrame;
			s_HeldLastFrame = s_Held;
		}

		internal static void ResetState() {
			s_Held = false;
			s_HeldLastFrame = false;
			s_Down = false;
			s_Up = false;
			mousePosition = new Vector3(0f, 0f, 0f);
		}
	}

	/// <summary>Pixels; the host may set them (default 1280 x 720).</summary>
	public static class Screen {
		static int s_Width = 1280;
		static int s_Height = 720;

		public static int width {
			get { return s_Width; }
			set { s_Width = value; }
		}

		public static int height {
			get { return s_Height; }
			set { s_Height = value; }
		}
	}

	/// <summary>
	/// Orthographic, centred on its transform.position: 2 * orthographicSize world units span
	/// Screen.height pixels, the same units per pixel across.
	/// </summary>
	public class Camera : Behaviour {
		[SerializeField] float m_OrthographicSize = 5f;

		/// <summary>Set by the host.</summary>
		public static Camera main { get; set; }

		public float orthographicSize {
			set { m_OrthographicSize = value; }
		}

		float UnitsPerPixel { get { return 2f * m_OrthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector3 centre = transform.position;
			float upp = UnitsPerPixel;
			return new Vector3(
				centre.x + (position.x - Screen.width / 2f) * upp,
				centre.y + (position.y - Screen.height / 2f) * upp,
				centre.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 centre = transform.position;
			float upp = UnitsPerPixel;
			return new Vector3(
				(position.x - centre.x) / upp + Screen.width / 2f,
				(position.y - centre.y) / upp + Screen.height / 2f,
				position.z - centre.z);
		}
	}

	/// <summary>
	/// Ints kept in a text file (one "key TAB value" a line) at FilePath, read on first use after
	/// FilePath is set; Save and DeleteAll write it.
	/// </summary>
	public static class PlayerPrefs {
		static string s_FilePath = "playerprefs.prefs";
		static Dictionary<string, int> s_Values;

		/// <summary>Host: where the prefs live (default "playerprefs.prefs" in the current directory).</summary>
		public static string FilePath {
			set {
				s_FilePath = value;
				s_Values = null;
			}
		}

		static Dictionary<string, int> Values {
			get {
				if (s_Values == null) {
					s_Values = new Dictionary<string, int>();
					if (File.Exists(s_FilePath)) {
						foreach (string line in File.ReadAllLines(s_FilePath)) {
							int tab = line.LastIndexOf('\t');
							int value;
							if (tab > 0 && int.TryParse(line.Substring(tab + 1), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value)) {
								s_Values[line.Substring(0, tab)] = value;
							}
						}
					}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			Values[key] = value;
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}

		public static void DeleteAll() {
			Values.Clear();
			Save();
		}

		public static void Save() {
			List<string> keys = new List<string>(Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			List<string> lines = new List<string>();
			foreach (string key in keys) {
				lines.Add(key + "\t" + Values[key].ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_FilePath));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllLines(s_FilePath, lines);
		}

		/// <summary>Unity writes the prefs when the application quits.</summary>
		internal static void SaveIfLoaded() {
			if (s_Values != null) Save();
		}
	}

	public static class Application {
		/// <summary>Host: set by Quit; the frame loop should end when it is true.</summary>
		public static bool QuitRequested { get; set; }

		public static void OpenURL(string url) {
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit() {
			Console.WriteLine("Application.Quit");
			PlayerPrefs.SaveIfLoaded();
			QuitRequested = true;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogError(object message) {
			Console.WriteLine("Error: " + (message == null ? "Null" : message.ToString()));
		}
	}

	/// <summary>Editor drawing: nothing is drawn.</summary>
	public static class Gizmos {
		public static Color color { set { } }

		public static void DrawCube(Vector3 center, Vector3 size) {
		}
	}
}
