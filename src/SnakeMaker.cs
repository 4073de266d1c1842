/*
 * Turns held input into a snake. Each input frame maps the pointer to a board cell, extends a cell
 * list along a board path from its tail, and redraws the list. When input ends, the list becomes a
 * snake if it is long enough and is discarded otherwise. If premade snakes are assigned, they are
 * spawned instead of drawing, and a finished drawing is saved into the premade slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnakeMaker : MonoBehaviour, InputListener {

	/// <summary>
	/// Null while no drawing is in progress. KillChildren sets it back to null, which ends a failed
	/// or finished drawing.
	/// </summary>
	List<Cell> paintingCells;
	Board board;
	SnakeController snakeTemplate;
	SnakeRender snakeRenderer;

	public int minimumSnakeLength;
	public SnakeColour snakeColourDuringDrawing;
	public PremadeSnake[] loadPremadeSnakes;
	public PremadeSnake savePremadeSnakeSlot;
	
	void Start () {
		board = FindObjectOfType(typeof(Board)) as Board;
		snakeRenderer = GetComponent<SnakeRender>();
	}

	public bool BeginHandlingInput () {
		return true;
	}

	public bool FinishHandlingInput () {
		return true;
	}

	public bool HandleInput () {
		if (InputController.GetInput && board.CanCreateMoreSnakesManually ()) {
			// If any premade snakes are set, the first input spawns all of them and returns false
			// without starting a drawing.
			if (loadPremadeSnakes.CountSize() > 0) {
				LoadPremadeSnakesInstead ();
				return false;
			}
			Cell cellPosition = board.ConvertScreenPositionToCell (InputController.GetInputPosition);
			// The first touched cell starts the path if it is on the board; later cells are joined
			// by a board path from the current tail.
			if (paintingCells == null) {
				paintingCells = new List<Cell>();
			}
			AddSnakeCell (cellPosition);
			// AddSnakeCell nulls the list through KillChildren when the first cell is off the
			// board or no path is found, so the redraw is skipped then.
			if (paintingCells != null) {
				snakeRenderer.Clear ();
				snakeRenderer.CreateSnake(transform, paintingCells.ToArray(), Snake.Direction.INVALID, snakeColourDuringDrawing);
			}
			return true;
		}
		else if (paintingCells != null) {
			if (paintingCells.Count >= minimumSnakeLength) {
				SaveSnakeToPrefab ();
				BringSnakeAlive (paintingCells.ToArray ());
			} else {
				CancelSnakeCreation ();
			}
		}
		return false;
	}

	private void LoadPremadeSnakesInstead() {
		foreach (PremadeSnake snake in loadPremadeSnakes) {
			Cell[] cells = new Cell[snake.cellsOfSnake.CountSize()];
			int i = 0;
			foreach (Vector2 pos in snake.cellsOfSnake) {
				cells[i++] = new Cell(pos);
			}
			BringSnakeAlive(cells);
		}
	}

	private void SaveSnakeToPrefab() {
		if (savePremadeSnakeSlot != null) {
			Vector2[] positions = new Vector2[paintingCells.Count];
			int index = 0;
			foreach (Cell cell in paintingCells) {
				positions[index++] = cell.AsVector2();
			}
			savePremadeSnakeSlot.cellsOfSnake = positions;
		}
	}
	
	private void AddSnakeCell(Cell cell) {
		if (paintingCells.Count > 0) {
			// Every cell of the returned path is appended to the list. If no path exists, the
			// whole drawing is discarded.
			Cell[] pathway = SingletonMonoBehaviour<Board>.Instance.GetPathFromCellToCell(paintingCells[paintingCells.Count-1], cell, null, true);
			if (pathway != null) {
				foreach (Cell c in pathway) {
					paintingCells.Add (c);
				}
			}
			else {
				KillChildren ();
			}
		} else {
			if (!board.IsCellOnBoard(cell)) {
				KillChildren ();
			}
			else {
				paintingCells.Add (cell);
			}
		}
	}
	
	/// <summary>
	/// Destroys the children in reverse index order. The tiles drawn during painting are parented
	/// to this transform, so they are removed here.
	/// </summary>
	private void KillChildren() {
		for (int i = transform.childCount-1; i >= 0; i--) {
			Destroy(transform.GetChild(i).gameObject);
		}
		paintingCells = null;
	}
	
	void OnDrawGizmos () {
		
		if (paintingCells != null) {
			Gizmos.color = Color.yellow;
			foreach (Cell a in paintingCells) {
				Gizmos.DrawCube(board.CellPositionToBoardPosition(a), new Vector3(1f, 1f, 1f));
			}
		}
	}
	
	private void BringSnakeAlive(Cell[] cellsToMakeSnakeFrom) {
		board.CreateSnake (cellsToMakeSnakeFrom);
		KillChildren ();
	}

	private void CancelSnakeCreation() {
		KillChildren ();
	}

}
