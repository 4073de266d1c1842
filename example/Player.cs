/*
 * Drives the game from text commands, with no real player at the input. Run splits each line into
 * words and dispatches on the first. Mouse commands turn board coordinates into a screen position
 * through the scene's camera, set the fake Input state, then run one frame so the game sees it.
 * "press" finds a live component by type name and calls one of its public methods through
 * reflection. Show and CellChar read the Scene's stored references to print labels, menu state and
 * the board grid as text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the engine's part for a player at a console: runs frames of 1/30 s and turns typed
/// commands into mouse input and button presses.
/// </summary>
public class Player {
	/// <summary>
	/// The fixed step passed to each Engine.RunFrame; Frames and every mouse command count time in
	/// units of it.
	/// </summary>
	public const float FrameTime = 1f / 30f;

	Scene scene;
	TextWriter output;

	public Player(Scene scene, TextWriter output) {
		this.scene = scene;
		this.output = output;
	}

	public void Frames(float seconds) {
		// Example: 0.5 s gives 0.5 / (1/30) = 15 frames; 0.01 s rounds to 0 and Max lifts it to 1,
		// so every call runs at least one frame.
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
		// Checked before each frame, so once a frame requests quit the remaining frames are
		// skipped.
		for (int i = 0; i < frames && !Application.QuitRequested; i++) {
			Engine.RunFrame(FrameTime);
		}
	}

	/// <summary>
	/// Runs one command line; false once the game should stop.
	/// </summary>
	public bool Run(string line) {
		// RemoveEmptyEntries keeps runs of spaces or tabs from producing empty words; a blank line
		// yields zero words and keeps the loop reading.
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		switch (words[0]) {
		case "press":
			// The second word is "Type.Method"; a third word, when present, names the type of a
			// live component passed as the single argument.
			Press(words[1], words.Length > 2 ? words[2] : null);
			break;
		case "down":
		case "move":
			// "down" and "move" are the same command: both place the pointer on board cell (x, y)
			// and hold the button, so a drag is "down", any number of "move", then "up".
			PointAt(int.Parse(words[1]), int.Parse(words[2]));
			Input.SetMouseButton(true);
			// One frame after each pointer change lets the game read the new position before the
			// next command arrives.
			Frames(FrameTime);
			break;
		case "up":
			Input.SetMouseButton(false);
			Frames(FrameTime);
			break;
		case "wait":
			// InvariantCulture makes "0.5" parse with a dot whatever the machine's locale.
			Frames(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "show":
			output.Write(Show());
			break;
		case "quit":
			// Stops at once, without running a frame.
			return false;
		default:
			output.WriteLine("Commands: press Type.Method [Type], down X Y, move X Y, up, wait S, show, quit");
			break;
		}
		// Also stops the loop when the command itself made the game request quit.
		return !Application.QuitRequested;
	}

	void PointAt(int x, int y) {
		// Board cell (x, y) sits at board position (x, y), so adding the board's transform gives
		// its world point; the camera then maps it to the screen coordinates Input.mousePosition
		// holds.
		Vector3 world = scene.board.transform.position + new Vector3(x, y, 0);
		Input.mousePosition = scene.camera.WorldToScreenPoint(world);
	}

	static Type FindType(string name) {
		// Searches the assembly holding Board first, then the one holding dfControl; null when
		// neither knows the full name.
		Type type = typeof(Board).Assembly.GetType(name);
		return type != null ? type : typeof(dfControl).Assembly.GetType(name);
	}

	/// <summary>
	/// A GUI button: calls the live component's public method, optionally handing it another live
	/// component.
	/// </summary>
	void Press(string target, string argumentType) {
		// LastIndexOf keeps dots of a namespaced type: "A.B.Go" gives type "A.B" and method "Go".
		// No dot, or a leading dot, leaves type null and reports "No live".
		int dot = target.LastIndexOf('.');
		Type type = dot > 0 ? FindType(target.Substring(0, dot)) : null;
		UnityEngine.Object component = type != null ? UnityEngine.Object.FindObjectOfType(type) : null;
		if (component == null) {
			output.WriteLine("No live " + target);
			return;
		}
		object[] arguments = new object[0];
		if (argumentType != null) {
			Type argType = FindType(argumentType);
			UnityEngine.Object argument = argType != null ? UnityEngine.Object.FindObjectOfType(argType) : null;
			if (argument == null) {
				output.WriteLine("No live " + argumentType);
				return;
			}
			arguments = new object[] { argument };
		}
		// Parameter types come from the argument's runtime type, so the method is matched by exact
		// signature; with no argument the empty type array matches only a parameterless overload.
		MethodInfo method = type.GetMethod(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance, null, Array.ConvertAll(arguments, a => a.GetType()), null);
		if (method == null) {
			output.WriteLine("No public method " + target);
			return;
		}
		method.Invoke(component, arguments);
	}

	/// <summary>
	/// The screen as text: labels and texts, the menu's state, then the board from the top row
	/// down.
	/// </summary>
	public string Show() {
		StringBuilder text = new StringBuilder();
		foreach (dfLabel label in scene.labels) {
			text.AppendLine(label.name + ": " + (label.IsVisible ? "\"" + label.Text + "\"" : "(hidden)"));
		}
		foreach (TextMesh mesh in scene.texts) {
			text.AppendLine(mesh.name + ": \"" + mesh.text + "\"");
		}
		MenuTweens tweens = scene.menuTweens;
		// Whichever tween played later decides the state. On a tie the menu reads "in" but the
		// help panel "out", so with neither tween played the menu shows in and the panel out.
		text.AppendLine("Menu: " + (tweens.menuTweenIn.PlayedOrder >= tweens.menuTweenOut.PlayedOrder ? "in" : "out") +
			", help panel: " + (tweens.infoPanelTweenIn.PlayedOrder > tweens.infoPanelTweenOut.PlayedOrder ? "in" : "out"));
		text.AppendLine("Menu tween out ends at " + tweens.menuTweenOut.EndValue.y + ", HeadHunter at " +
			scene.headHunter.transform.position.x + "," + scene.headHunter.transform.position.y);
		Vector3 warning = scene.warning.transform.position;
		// A warning x at or beyond int.MaxValue is read as no warning, so the line is left out.
		if (warning.x < int.MaxValue) {
			text.AppendLine("Path ending! (warning at " + warning.x + "," + warning.y + ")");
		}
		if (scene.rowMarker.activeSelf) {
			text.AppendLine("Guide lines: row " + scene.rowMarker.transform.position.y + ", column " + scene.columnMarker.transform.position.x);
		}
		Board board = scene.board;
		// With no level loaded the text ends after the menu and marker lines.
		if (board.GetLoadedLevel == null) {
			return text.ToString();
		}
		text.AppendLine("Board " + board.loadedLevelID + " (# wall, H head, o body, + path, E exit, A arrow, F fire, * ash, pellets c x m s t):");
		// Rows go from height - 1 down to 0 so y grows upward, as UP is y + 1; each row starts
		// with its y padded to three characters, e.g. "  9 " on a 10-high board.
		for (int y = board.height - 1; y >= 0; y--) {
			text.Append(y.ToString().PadLeft(3) + " ");
			for (int x = 0; x < board.width; x++) {
				text.Append(CellChar(new Cell(x, y)));
			}
			text.AppendLine();
		}
		// Four spaces line up with the row prefix; the footer prints x % 10, so on a 14-wide board
		// the digits read 01234567890123.
		text.Append("    ");
		for (int x = 0; x < board.width; x++) {
			text.Append(x % 10);
		}
		text.AppendLine();
		return text.ToString();
	}

	/// <summary>
	/// The first test that matches wins, so a wall hides anything on its cell, a head shows over
	/// its own body, and path, exit and empty marks appear only on cells with nothing else. Enemies
	/// other than SpikeArrow get no letter and fall through to the later tests.
	/// </summary>
	char CellChar(Cell cell) {
		Board board = scene.board;
		if (board.IsCellOccupiedByWall(cell)) return '#';
		if (board.GetSnakeHeadOnCell(cell) != null) return 'H';
		if (board.IsCellOccupiedBySnakes(cell)) return 'o';
		Pellet pellet = board.GetPelletOnCell(cell);
		if (pellet != null) {
			if (pellet is PelletColoured) return 'c';
			if (pellet is PelletExtraSnake) return 'x';
			if (pellet is PelletMultiplier) return 'm';
			if (pellet is PelletSpeedBoost) return 's';
			// Any other Pellet subtype, such as PelletTimed, prints as 't'.
			return 't';
		}
		Enemy enemy = board.GetEnemyOnCell(cell);
		if (enemy is SpikeArrow) return 'A';
		if (scene.fireStarter.FireExistAt(cell)) return 'F';
		if (scene.fireStarter.AshExistAt(cell)) return '*';
		if (board.GetSnakePathOnCell(cell) != null) return '+';
		BoardExits exits = SingletonMonoBehaviour<BoardExitsControl>.Instance.boardExits;
		// boardExits is null except after a premade board loads, so generated levels never show
		// 'E'.
		if (exits != null && Array.IndexOf(exits.cells, cell) >= 0) return 'E';
		return '.';
	}
}
