/*
 * Holds and renders the path a snake follows. Index 0 is the end the snake consumes through
 * PopTail, and Head() is the drawing end. The player extends it through DrawTo, with the touch
 * snapped toward the current line by FilterTouchCellBasedOnTouchHistory. When nobody is drawing,
 * the RestOfPath coroutine extends it straight ahead cell by cell. RecalculatePathDirections
 * stores on each cell the direction to the next one, and SnakeController reads those directions to
 * steer. Tutorial events decide whether drawing into the snake's neck is allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(SnakeRender))]
public class SnakeLineDrawer : MonoBehaviour, InputListener {
	private Board board;
	private	SnakeController parentSnakeController;
	private SnakeRender snakeRenderer;

	// data related
	private List<Cell> paintingCells;

	/// <summary>
	/// Set by CacheHeadDirection and passed to the renderer.
	/// </summary>
	private Snake.Direction headDirection;

	public SnakeColour lineColour;

	public bool breakOnCellOccupiedBySnake = true;

	/// <summary>
	/// DrawTo stops adding cells at this count; RestOfPath does not check it.
	/// </summary>
	public int maxLineLength = 250;

	/// <summary>
	/// RestOfPath checks this at its start and again on every loop pass.
	/// </summary>
	public bool canAutoDrawLine = true;

	/// <summary>
	/// Maps the averaged touch movement to how far the finger may stray from the line before
	/// snapping stops.
	/// </summary>
	public AnimationCurveData cellStickinessByTouchVelocity;

	private bool allowDrawingThroughNeck = false;

	/// <summary>
	/// Running average of touch movement. It is halved on each update and cleared by
	/// ResetTouchFiltering.
	/// </summary>
	private float moveDeltaAvg = 0f;
	private Vector2 lastTouchPos;
	private bool notFirstFrameOfMovement;

	public static event Action<Cell> OnAddedCellToPath;
	public static event Action<Cell> OnFinishedDrawingPath;

	public List<Cell> PaintedCells { get { return paintingCells; } }

	void Start() {
		Tutorial.OnTutorialStarted += HandleOnTutorialStarted;
		Tutorial.OnTutorialEnded += HandleOnTutorialEnded;
		if (SingletonMonoBehaviour<Tutorial>.Instance.TutorialRunning) {
			allowDrawingThroughNeck = true;
		}
	}
	void OnDestroy() {
		Tutorial.OnTutorialStarted -= HandleOnTutorialStarted;
		Tutorial.OnTutorialEnded -= HandleOnTutorialEnded;
	}

	void HandleOnTutorialStarted() {
		allowDrawingThroughNeck = true;
	}
	void HandleOnTutorialEnded() {
		allowDrawingThroughNeck = false;
	}

	public int currentLineLength { get { return paintingCells.Count; } }
	/// <summary>
	/// Null-safe, unlike currentLineLength, which throws when no list exists yet.
	/// </summary>
	public bool hasPathToFollow { get { return paintingCells != null && paintingCells.Count > 0; } }

	void Awake () {
		snakeRenderer = GetComponent<SnakeRender>();
		board = SingletonMonoBehaviour<Board>.Instance;
	}

	public void RegisterParent(SnakeController parent) {
		parentSnakeController = parent;
	}

	public void SetStartPoint(Cell cell) {
		paintingCells = new List<Cell>() { cell };
	}

	/// <summary>
	/// Returns the last N cells in path order, capped at the path length, or null when the path is
	/// empty.
	/// </summary>
	public List<Cell> GetUpToNCellsOnHeadEnd(int N) {
		N = Mathf.Min(paintingCells.Count, N);

		if (N == 0) {
			return null;
		}

		return paintingCells.GetRange(paintingCells.Count-N, N);
	}
	public void ResetTouchFiltering() {
		moveDeltaAvg = 0;
		notFirstFrameOfMovement = false;
	}

	/// <summary>
	/// Converts the touch to a cell. Once the path has more than one cell, it snaps that cell onto
	/// the head's column when the head moves vertically, or onto its row when it moves
	/// horizontally, if the finger is within the allowed distance.
	/// </summary>
	public Cell FilterTouchCellBasedOnTouchHistory() {
		Vector3 inputTouchPos = board.ConvertScreenPositionToWorldPoint(InputController.GetInputPosition);
		int snakeLengthNeededToAllowMovement = 1;

		Cell retVal = board.ConvertScreenPositionToCell(InputController.GetInputPosition);
		if (currentLineLength > snakeLengthNeededToAllowMovement) {
			Cell head = Head();
			Vector3 worldVec = board.CellPositionToWorldPosition(head) - inputTouchPos;

			float minMovementDistanceAllowed = 0.5f;
			float movementAllowedDistance = minMovementDistanceAllowed; // you should not need to move in the straight line more than this distance

			// The allowance starts at 0.5 and is multiplied by 1.15 for each consecutive cell
			// before the head that shares the last cell's direction, up to 7. For example, 3
			// matching cells give 0.5 × 1.15³ ≈ 0.76.
			int N = 8;
			List<Cell> lastNCells = GetUpToNCellsOnHeadEnd(N);
			// When the last two cells are equal, one extra cell is fetched and the duplicate at
			// the end is dropped.
			if (lastNCells[lastNCells.Count - 1].Equals(lastNCells[lastNCells.Count - 2])) {
				lastNCells = GetUpToNCellsOnHeadEnd(N+1);
				lastNCells.RemoveAt(lastNCells.Count - 1);
			}
			if (lastNCells != null) {
				Cell lastCell = lastNCells[lastNCells.Count - 1];
				for (int i = lastNCells.Count - 2; i >= 0; i--) {
					if (lastNCells[i].directionOverride == lastCell.directionOverride) {
						movementAllowedDistance *= 1.15f; // increase how much the finger can go off the line
					} else {
						break;
					}
				}
			}

			// Each frame averages with the previous value, avg = (avg + delta) / 2. The first
			// frame after a reset only records the position.
			if (notFirstFrameOfMovement) {
				Vector2 newTouchPos = new Vector2(inputTouchPos.x, inputTouchPos.y);
				Vector2 moveDelta = newTouchPos - lastTouchPos;
				moveDeltaAvg += moveDelta.magnitude;
				moveDeltaAvg /= 2f;
			}

			float movementDistanceAllowed = cellStickinessByTouchVelocity.animationCurve.Evaluate(moveDeltaAvg);
			// The straight-line allowance is capped by the velocity curve and never falls below
			// 0.5.
			movementAllowedDistance = Mathf.Max(minMovementDistanceAllowed, Mathf.Min(movementAllowedDistance, movementDistanceAllowed));

			if (Mathf.Abs(worldVec.x) < movementAllowedDistance && Cell.IsDirectionVertical(head.directionOverride)) {
				retVal.x = head.x;
			}
			if (Mathf.Abs(worldVec.y) < movementAllowedDistance && Cell.IsDirectionHorizontal(head.directionOverride)) {
				retVal.y = head.y;
			}
		}
		notFirstFrameOfMovement = true;
		lastTouchPos = inputTouchPos;
		return retVal;
	}

	/// <summary>
	/// Fails on the neck cell, or when no parent is registered, unless the tutorial allows it.
	/// Otherwise it asks the board for a path from Head() to target and appends cells until the
	/// length limit or a blocked cell. It returns false when the board returns no path, and also in
	/// the branch where CheckPathFromCellToCell succeeds, where only one wrapping step is added. In
	/// all other cases it returns true, even if nothing was added.
	/// </summary>
	public bool DrawTo(Cell target) {
		if (parentSnakeController == null || target.Equals(parentSnakeController.GetNeckCell())) {
			if (!allowDrawingThroughNeck) {
				Debug.Log("attempting to draw into neck cell!");
				return false;
			}
		}
		if (paintingCells == null) {
			Debug.LogWarning("Why exactly is the paintingCells list empty at this point?");
			paintingCells = new List<Cell>();
		}

		bool pathValid = SingletonMonoBehaviour<Board>.Instance.CheckPathFromCellToCell(Head(), target, parentSnakeController, true);
		Cell[] cells = SingletonMonoBehaviour<Board>.Instance.GetPathFromCellToCell(Head(), target, parentSnakeController, true);
		Snake.Direction prevDirection = Snake.Direction.INVALID;
		if (cells == null) {
			return false;
		}

		foreach (Cell cell in cells) {
			if (paintingCells.Count >= maxLineLength) {
				break;
			}
			// add drawing direction overrides!
			if (pathValid) {
				// wrapping!
				DrawPathWithWrapping(cell);
				Redraw();

				return false;
			}

			// A cell holding a snake or wall, or already on this path, stops the drawing there.
			if (board.IsCellOccupiedBySnakes(cell) || board.GetSnakePathOnCell(cell) == this || board.IsCellOccupiedByWall(cell)) {
				break; // abort command
			}

			paintingCells.Add(cell);
			// Directions are recomputed over the whole list after every added cell.
			prevDirection = RecalculatePathDirections(prevDirection);

			if (OnAddedCellToPath != null) {
				OnAddedCellToPath(Head());
			}
		}

		Redraw();

		return true;
	}

	/// <summary>
	/// Gives the current end cell the incoming cell's heading and steps one cell that way, wrapping
	/// by level size. The new cell is added only if it differs from the end.
	/// </summary>
	void DrawPathWithWrapping (Cell cell) {
		Cell head = paintingCells[paintingCells.Count - 1];
		head.directionOverride = cell.directionOverride;
		paintingCells[paintingCells.Count - 1] = head; // copy struct back into list

		Board board = SingletonMonoBehaviour<Board>.Instance;
		Cell newHeadCell = head.NextInDirectionWrapped(head.directionOverride, board.GetLoadedLevel.levelWidth, board.GetLoadedLevel.levelHeight);
		
		newHeadCell.directionOverride = cell.directionOverride;

		if (!Head().Equals(newHeadCell)) {
			paintingCells.Add(newHeadCell);
		}
	}

	/// <summary>
	/// Sets every cell but the last to the wrapped direction toward its successor, and the last
	/// cell to the latest such direction, or to prevDirection when there is one cell. Interior
	/// cells can only be set as corners here, never cleared. Returns the last direction.
	/// </summary>
	public Snake.Direction RecalculatePathDirections(Snake.Direction prevDirection) {
		for (int i = 0; i < paintingCells.Count; i++) {
			Cell paintedCell = paintingCells[i];
			if (i < paintingCells.Count - 1) {
				paintedCell.directionOverride = paintedCell.DirectionToCellWrapped(paintingCells[i+1]);
				if (i > 0) {
					if (Cell.CellIsCorner(paintedCell.directionOverride, paintedCell.DirectionToCellWrapped(paintingCells[i-1]))) {
						paintedCell.isCorner = true;
					}
				}
				prevDirection = paintedCell.directionOverride;
			} else {
				paintedCell.directionOverride = prevDirection;
			}
			paintingCells[i] = paintedCell; // copy struct back into list
		}

		return prevDirection;
	}

	/// <summary>
	/// Stops any running instance first, so only one auto-draw runs.
	/// </summary>
	public void DrawRestOfPath() {
		StopCoroutine("RestOfPath");
		StartCoroutine("RestOfPath");
	}

	public void StopRestOfPath() {
		StopCoroutine("RestOfPath");
	}

	/// <summary>
	/// Seeds a short path from the snake head when there are fewer than two cells, then keeps
	/// stepping in the end cell's direction. It adds each free cell every 0.053 seconds, and on a
	/// blocked cell waits a frame and retries that same cell.
	/// </summary>
	IEnumerator RestOfPath() {
		if (!canAutoDrawLine) {
			yield break;
		}
		if (paintingCells == null) {
			paintingCells = new List<Cell>();
		}
		if (paintingCells.Count < 2) {
			Snake.Direction headed = parentSnakeController.GetDirectionHeaded();
			paintingCells.Add(parentSnakeController.Head());
			paintingCells.Add(parentSnakeController.Head().NextInDirectionWrapped(headed, board.width, board.height));
			paintingCells.Add(parentSnakeController.Head().NextInDirectionWrapped(headed, board.width, board.height).NextInDirectionWrapped(headed, board.width, board.height));
			RecalculatePathDirections(Snake.Direction.INVALID);
			Redraw();
		}
		Cell prevCell = paintingCells[paintingCells.Count-2];
		Cell cell = paintingCells[paintingCells.Count-1];
		Snake.Direction pathDir = paintingCells[paintingCells.Count-1].directionOverride;

		Board levelBoard = SingletonMonoBehaviour<Board>.Instance;
		int bW = levelBoard.GetLoadedLevel.levelWidth;
		int bH = levelBoard.GetLoadedLevel.levelHeight;

		int i = 0;
		int iMax = Mathf.Min(bW, bH);

		bool canContinue = true;

		// Runs for at least min(width, height) passes, counting waits, and afterwards until the
		// latest step reports HasJustWrapped.
		while (!cell.HasJustWrapped(prevCell, pathDir) || i < iMax) {
			if (!canAutoDrawLine) {
				yield break;
			}
			if (canContinue) {
				prevCell = cell;
				cell = cell.NextInDirectionWrapped(pathDir, bW, bH);
				cell.directionOverride = pathDir;
			}
			// A free cell has no snake, no wall and no path on it.
			if (!levelBoard.IsCellOccupiedBySnakes(cell) && !levelBoard.IsCellOccupiedByWall(cell) && levelBoard.GetSnakePathOnCell(cell) == null) {
				paintingCells.Add(cell);
				canContinue = true;

				if (OnAddedCellToPath != null) {
					OnAddedCellToPath(Head());
				}
				Redraw();
				yield return new WaitForSeconds(0.053f);
			} else {
				canContinue = false;
				yield return new WaitForEndOfFrame();
			}

			i++;
		}
	}

	/// <summary>
	/// On an empty or missing list it logs a warning and returns (0,0).
	/// </summary>
	public Cell Head() {
		if (paintingCells != null && paintingCells.Count > 0) {
			return paintingCells[paintingCells.Count - 1];
		} else {
			Debug.LogWarning("GetPaintedCell is returning a default cell which could break things! Unknown behaviour ahead...");
			return new Cell(0, 0);
		}
	}

	public void AddCell(Cell cell) {
		if (paintingCells != null) {
			paintingCells.Add(cell);
		}
	}

	/// <summary>
	/// Linear search by Equals. On a miss it returns (0,0) with a warning.
	/// </summary>
	public Cell GetPaintedCell(Cell cell) {
		foreach (Cell paintedCell in paintingCells) {
			if (paintedCell.Equals(cell)) {
				return paintedCell;
			}
		}

		Debug.LogWarning("GetPaintedCell is returning a default cell which could break things! Unknown behaviour ahead...");

		return new Cell(0, 0);
	}


	/// <summary>
	/// Uses the non-wrapping DirectionToCell on the last two cells. OnFinishedDrawingPath is raised
	/// whichever branch runs.
	/// </summary>
	public Snake.Direction CacheHeadDirection() {
		if (paintingCells.Count >= 2) {
			int count = paintingCells.Count;
			headDirection = paintingCells[count-2].DirectionToCell(paintingCells[count-1]);
		} else {
			headDirection = Snake.Direction.INVALID;
		}

		if (OnFinishedDrawingPath != null) {
			OnFinishedDrawingPath(Head());
		}
		return headDirection;
	}

	/// <summary>
	/// index must be below Count - 1, or the lookup of index + 1 throws.
	/// </summary>
	public Snake.Direction GetDirectionToNextCell(int index) {
		if (paintingCells.Count < 2) { return Snake.Direction.INVALID; }

		return paintingCells[index].DirectionToCell(paintingCells[index + 1]);
	}

	public Cell Tail() {
		if (paintingCells != null && paintingCells.Count > 0) {
			return paintingCells[0];
		} else {
			Debug.LogWarning("GetPaintedCell is returning a default cell which could break things! Unknown behaviour ahead...");
			return new Cell(0, 0);
		}
	}

	public Cell PopTail() {
		Cell tail = Tail();
		if (paintingCells != null && paintingCells.Count > 0) {
			paintingCells.RemoveAt(0);
		}
		return tail;
	}

	/// <summary>
	/// Removes every cell after the first match. With withWrapping the match is kept, without it
	/// the match is removed too. For example, with 5 cells, a match at 2 and wrapping, 3 cells are
	/// kept. A match at index 0 without wrapping, or no match, leaves the path unchanged.
	/// </summary>
	public void Trim(Cell cell, bool withWrapping = false) {
		int index = -1;
		for (int i = 0; i < paintingCells.Count; i++) {
			if (paintingCells[i].Equals(cell)) {
				index = i + (withWrapping ? 1 : 0);
				break;
			}
		}

		if (index <= 0) {
			return;
		}

		paintingCells.RemoveRange(index, paintingCells.Count - index);

	}
	/// <summary>
	/// Searches from the drawing end and never matches index 0. It keeps the match and everything
	/// before it.
	/// </summary>
	public void TrimFromHead(Cell cell) {
		int index = -1;
		for (int i = paintingCells.Count-1; i > 0; i--) {
			if (paintingCells[i].Equals(cell)) {
				index = i + 1;
				break;
			}
		}

		if (index <= 0) {
			return;
		}

		paintingCells.RemoveRange(index, paintingCells.Count - index);

	}

	/// <summary>
	/// Empties the list rather than nulling it, so hasPathToFollow becomes false.
	/// </summary>
	public void Clear() {
		paintingCells.Clear();
		snakeRenderer.Clear();
	}

	public void Redraw() {
		snakeRenderer.Clear();

		if (paintingCells != null) {
			snakeRenderer.CreateSnake(transform, paintingCells.ToArray(), headDirection, lineColour);
		}
	}

	private bool handlingInput = false;

	public bool IsHandlingInput { get { return handlingInput; } }

	// Input related
	public bool BeginHandlingInput() {
		ResetTouchFiltering();
		Cell cell = SingletonMonoBehaviour<Board>.Instance.ConvertScreenPositionToCell(InputController.GetInputPosition);
		Trim(cell, true);
		StopRestOfPath();
		handlingInput = true;

		return true;
	}

	public bool FinishHandlingInput() {
		DrawRestOfPath();
		CacheHeadDirection();
		handlingInput = false;
		return true;
	}

	/// <summary>
	/// A lifted pointer returns false without clearing handlingInput. FinishHandlingInput clears
	/// it.
	/// </summary>
	public bool HandleInput() {
		if (InputController.GetInput) {
			if (!DrawTo(FilterTouchCellBasedOnTouchHistory())) {
				handlingInput = false;
				return false; // small event!
			} else {
				handlingInput = true;
				return true;
			}
		}
		return false;
	}
}
