using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene, cleared PlayerPrefs and a set random seed; the console is
/// captured (logs print there).
/// </summary>
public abstract class SceneTest : IDisposable {
	static readonly string prefsPath = Path.Combine(Path.GetTempPath(), "snake-tests.prefs");
	TextWriter stdout = Console.Out;
	protected StringWriter console = new StringWriter();
	protected Scene scene;
	protected Player player;
	protected Board board;

	protected SceneTest() {
		Console.SetOut(console);
		PlayerPrefs.FilePath = prefsPath;
		PlayerPrefs.DeleteAll();
		Restart(false);
	}

	public void Dispose() {
		Console.SetOut(stdout);
	}

	/// <summary>
	/// Starts the game again on the saved prefs, as a player does.
	/// </summary>
	protected void Restart(bool manualBoost) {
		Engine.Reset();
		foreach (Type type in typeof(Board).Assembly.GetTypes()) {
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!type.ContainsGenericParameters && typeof(Delegate).IsAssignableFrom(field.FieldType)) {
					field.SetValue(null, null);
				}
			}
		}
		PlayerPrefs.FilePath = prefsPath;
		UnityEngine.Random.InitState(7);
		scene = Scene.Build(manualBoost);
		board = scene.board;
		player = new Player(scene, console);
		player.Frames(Player.FrameTime);
	}

	protected void Run(params string[] lines) {
		foreach (string line in lines) {
			player.Run(line);
		}
	}

	/// <summary>
	/// The label's text as shown, null while hidden.
	/// </summary>
	protected string Label(string name) {
		dfLabel label = scene.labels.Find(l => l.name == name);
		return label.IsVisible ? label.Text : null;
	}

	protected string Text(string name) {
		return scene.texts.Find(t => t.name == name).text;
	}

	/// <summary>
	/// The board cells showing c on the screen (player.Show()).
	/// </summary>
	protected List<Cell> Find(char c) {
		List<Cell> cells = new List<Cell>();
		foreach (string line in player.Show().Split('\n')) {
			string row = line.TrimEnd('\r');
			int y;
			if (row.Length > 4 && row[3] == ' ' && int.TryParse(row.Substring(0, 3), out y)) {
				for (int x = 4; x < row.Length; x++) {
					if (row[x] == c) cells.Add(new Cell(x - 4, y));
				}
			}
		}
		return cells;
	}

	/// <summary>
	/// The game time the TimeKeeper's text shows.
	/// </summary>
	protected float Seconds() {
		return float.Parse(Text("TimeKeeper").Substring(6), System.Globalization.CultureInfo.InvariantCulture);
	}

	protected SnakeController Snake { get { return board.snakes[0]; } }

	/// <summary>
	/// Starts the next level of a difficulty past the tutorial, without random pellets, and waits
	/// out the countdown.
	/// </summary>
	protected void StartLevel(string difficulty) {
		PlayerPrefs.SetInt(Tutorial.COMPLETED_SAVE_KEY, 1);
		NoPellets();
		Run("press MainMenuControl.StartNext" + difficulty + "Level", "wait 4.1");
	}

	protected void NoPellets() {
		foreach (PelletMaker maker in UnityEngine.Object.FindObjectsOfType<PelletMaker>()) {
			maker.maxSpawned = 0;
		}
	}

	/// <summary>
	/// Places a pellet the way PelletMaker.SpawnPellet does.
	/// </summary>
	protected T Place<T>(int x, int y) where T : Pellet {
		foreach (PelletMaker maker in UnityEngine.Object.FindObjectsOfType<PelletMaker>()) {
			if (maker.prefab.GetComponent<Pellet>().GetType() == typeof(T)) {
				T pellet = (UnityEngine.Object.Instantiate(maker.prefab) as GameObject).GetComponent<T>();
				pellet.transform.parent = maker.transform;
				pellet.BecomeActive(new Cell(x, y));
				board.AddPellet(pellet);
				return pellet;
			}
		}
		return null;
	}

	/// <summary>
	/// Sends a spike arrow the way LineEnemySpawner does.
	/// </summary>
	protected SpikeArrow Arrow(int x, int y, Snake.Direction heading) {
		GameObject prefab = UnityEngine.Object.FindObjectOfType<LineEnemySpawner>().prefab;
		SpikeArrow arrow = (UnityEngine.Object.Instantiate(prefab) as GameObject).GetComponent<SpikeArrow>();
		arrow.BecomeActive(new Cell(x, y), heading);
		board.AddEnemy(arrow);
		return arrow;
	}
}
