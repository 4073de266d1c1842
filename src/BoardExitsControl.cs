/*
 * Tracks exit cells for the board now loaded, driven by Board's static load events subscribed in
 * Start and dropped in OnDestroy. A normal level load clears exits to null; a premade load copies
 * the premade board's exit cells and directions into a new BoardExits.
 */
using UnityEngine;

/// <summary>
/// Knows the loaded board's exits: a premade board brings its own, a generated level has none.
/// </summary>
public class BoardExitsControl : SingletonMonoBehaviour<BoardExitsControl> {
	public BoardExits boardExits;

	void Start() {
		Board.OnLoadLevel += HandleOnLoadLevel;
		Board.OnLoadPremadeLevel += HandleOnLoadPremadeLevel;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Board.OnLoadLevel -= HandleOnLoadLevel;
		Board.OnLoadPremadeLevel -= HandleOnLoadPremadeLevel;
	}

	void HandleOnLoadLevel(string id, Level level) {
		boardExits = null;
	}

	void HandleOnLoadPremadeLevel(PremadeBoard premade) {
		boardExits = ScriptableObject.CreateInstance<BoardExits>();
		boardExits.cells = premade.exitCells;
		boardExits.exitDirections = premade.exitDirections;
	}

	public bool IsExitOnCellWithDirection(Cell cell, Snake.Direction dir) {
		if (boardExits == null) {
			return false;
		}
		// cells and exitDirections are parallel: index i pairs a cell with its direction, so a
		// matching cell with another direction still gives false.
		for (int i = 0; i < boardExits.cells.CountSize(); i++) {
			if (boardExits.cells[i].Equals(cell) && boardExits.exitDirections[i] == dir) {
				return true;
			}
		}
		return false;
	}
}
