/*
 * Moves one snake across a wrapping grid, one cell per timed step, and keeps its body as an array
 * ordered tail first and head last. Update adds TimeKeeper's deltaTime to a timer. Once the timer
 * passes currentSpeed, a live snake steps through MoveSnake and a dead one raises OnDied and is
 * handed to the board. Each step takes its heading from the cell under the head in the paired
 * SnakeLineDrawer path, or else from the current heading or a one-shot override. ExtendSnake then
 * appends a head cell or handles walls, exits and enemies, and the tail is popped unless a pellet
 * was eaten. As an InputListener it pauses movement while the player draws a new path from the
 * head.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

public class SnakeController : MonoBehaviour, InputListener {
	/// <summary>
	/// MoveSnake raises OnAboutToFinishPath only when the painted path has exactly this many cells,
	/// not at any smaller count.
	/// </summary>
	public const int LINE_ALMOST_COMPLETE = 4;

	public SnakeRender snakeRenderer;
	public SnakeLineDrawer lineDrawer;
	public SnakeColour snakeColour;
	public SnakeColour tongueColour;


	public float scoreMultiplier = 1f;

	/// <summary>
	/// Holds the seconds since the last step. Update subtracts currentSpeed rather than zeroing it,
	/// so leftover time carries into the next step. KillSnake and SnakeExitted reset it to 0.
	/// </summary>
	private float time;

	public bool canGrabSnakeAtEndOfPath = true;
	/// <summary>
	/// Seconds between steps, so a smaller value is faster. ExtendSnake divides it by 1.1 for each
	/// exited segment, for example 0.5 becomes about 0.4545.
	/// </summary>
	public float currentSpeed = 0.5f;

	/// <summary>
	/// Index 0 is the tail and the last element is the head. New heads are appended and tails are
	/// dropped from the front.
	/// </summary>
	private Cell[] posArray = new Cell[0];
	/// <summary>
	/// Head() caches the last head here, so it still returns a cell after the array has been
	/// emptied by exiting.
	/// </summary>
	private Cell headCell;

	public bool isAlive = true;
	public Snake.Direction headDirection = Snake.Direction.INVALID;
	/// <summary>
	/// This one-shot heading from SetNewDirection is used only when the line drawer has no path,
	/// and MoveSnake resets it to INVALID once it is consumed.
	/// </summary>
	private Snake.Direction newOverrideDirection = Snake.Direction.INVALID;

	protected bool _exittingBoard = false;

	/// <summary>
	/// While this is true MoveSnake skips the step, but it still checks for an empty path.
	/// </summary>
	private bool waitingForInput = false;
	private int boardWidth;
	private int boardHeight;

	/// <summary>
	/// With the default of -1, the length checks in CutSnake and MoveSnake can never kill the
	/// snake.
	/// </summary>
	public int minSnakeLength = -1;
	public static event Action<SnakeController> OnSpawned;
	public static event Action<SnakeController> OnAboutToDie;
	public static event Action<SnakeController> OnDied;
	public static event Action<SnakeController> OnGrew;
	public static event Action<SnakeController> OnMoved;
	public static event Action<SnakeController> OnAboutToFinishPath;
	public static event Action<SnakeController> OnFinishPath;
	public static event Action<SnakeController> OnStartedExitting;
	public static event Action<SnakeController> OnSegmentExited;
	public static event Action<SnakeController> OnExitted;

	public bool exittingBoard { get { return _exittingBoard; } }

	public int snakeLength { get { return ListUtils.CountSize(posArray); } }

	private Board board;

	private BoardExitsControl boardExitsInstance;


	/// <summary>
	/// The tongue colour and the parent link are set only when the line drawer is found here, not
	/// when one is assigned beforehand.
	/// </summary>
	void Awake() {
		if (snakeRenderer == null) {
			snakeRenderer = GetComponent<SnakeRender>();
		}

		if (lineDrawer == null) {
			lineDrawer = GetComponentInChildren<SnakeLineDrawer>();
			lineDrawer.lineColour = tongueColour;
			lineDrawer.RegisterParent(this);
		}
	}

	/// <summary>
	/// Caches the board size that MoveSnake uses for wrapping, and starts auto-extending the path
	/// ahead of the head.
	/// </summary>
	void Start () {
		board = SingletonMonoBehaviour<Board>.Instance;
		boardExitsInstance = SingletonMonoBehaviour<BoardExitsControl>.Instance;

		boardWidth = board.width;
		boardHeight = board.height;

		lineDrawer.DrawRestOfPath();
	}

	/// <summary>
	/// An empty array is replaced by a single cell at (0,0). OnSpawned is raised one frame later
	/// through the coroutine.
	/// </summary>
	public void SetSnakeCells(Cell[] cells) {
		if (cells.Length == 0) {
			cells = new Cell[] { new Cell(0, 0) }; // just to be safe
		}
		posArray = cells;
		RedrawSnake();
		StartCoroutine(Spawned());
	}

	IEnumerator Spawned() {
		yield return new WaitForEndOfFrame();
		if (OnSpawned != null) {
			OnSpawned(this);
		}
	}

	/// <summary>
	/// Indexes the array directly, so it throws when the body is empty.
	/// </summary>
	public Cell Tail() {
		return posArray[0];
	}

	public Cell Head() {
		if (posArray.Length > 0) {
			headCell = posArray[posArray.Length - 1];
		}
		return headCell;
	}

	/// <summary>
	/// Returns the second-last body cell. With fewer than two cells it logs a warning and returns
	/// (0,0).
	/// </summary>
	public Cell Neck() {
		if (posArray.Length > 1) {
			return posArray[posArray.Length - 2];
		} else {
			Debug.LogWarning("Can not find Neck cell! Unknown behaviour incoming!");
			return new Cell(0, 0);
		}
	}

	/// <summary>
	/// Gives the wrapped direction from the neck to the head, or INVALID when the body has fewer
	/// than two cells.
	/// </summary>
	public Snake.Direction GetDirectionHeaded() {
		if (posArray.Length < 2) {
			return Snake.Direction.INVALID;
		} else {
			return posArray[posArray.Length-2].DirectionToCellWrapped(Head());
		}
	}

	public void SetNewDirection(Snake.Direction dir) {
		newOverrideDirection = dir;
	}

	/// <summary>
	/// Compares cells with wrapping, using the size of the board passed in rather than the cached
	/// size.
	/// </summary>
	public bool IsSnakeOnCell(Cell cell, Board board) {
		foreach (Cell snakeCell in posArray) {
			if (snakeCell.CompareWrapped(cell, board.width, board.height)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Unlike Neck(), this steps back from the head against the head's directionOverride without
	/// wrapping, so the result can lie off the board.
	/// </summary>
	public Cell GetNeckCell() {
		Cell head = Head();
		return head.NextInDirection(Cell.GetOppositeDirection(Head().directionOverride));
	}

	/// <summary>
	/// Takes the cells surrounding the head. When disallowNeckLynch is set and the head has a
	/// heading, it drops the neck and the two cells beside the neck across the line of travel. For
	/// example, for a head moving UP the cells at neck.x-1 and neck.x+1 are removed, so cell must
	/// be approached from the front or sides.
	/// </summary>
	public bool IsSnakeHeadNear(Cell cell, bool disallowNeckLynch = true) {
		Cell head = Head();
		List<Cell> surroundingCells = board.GetCellsSurrounding(head);
		if (disallowNeckLynch && head.directionOverride != Snake.Direction.INVALID) {
			Cell neck = GetNeckCell();
			// this assumes the neck cell is surrounding the head

			// remove reference to neck cell, can still revive cell but by stepping sideways or back not goring snake
			if (board.IsCellOnBoard(neck)) {
				surroundingCells.Remove(neck);
			}

			Cell checkSideCellA;
			Cell checkSideCellB;
			if (head.directionOverride == Snake.Direction.DOWN ||
			    head.directionOverride == Snake.Direction.UP) {
				checkSideCellA = new Cell(neck.x - 1, neck.y);
				checkSideCellB = new Cell(neck.x + 1, neck.y);
			} else {
				checkSideCellA = new Cell(neck.x, neck.y - 1);
				checkSideCellB = new Cell(neck.x, neck.y + 1);
			}

			if (board.IsCellOnBoard(checkSideCellA)) {
				surroundingCells.Remove(checkSideCellA);
			}
			if (board.IsCellOnBoard(checkSideCellB)) {
				surroundingCells.Remove(checkSideCellB);
			}
		}

		return surroundingCells.Contains(cell);
	}

	public void AttackSnakeHead() {
		KillSnake();
	}

	/// <summary>
	/// Keeps the body from the tail up to, but not including, the first cell equal to atCell. For
	/// example, a 5-cell snake cut at index 3 keeps 3 cells. If atCell is not on the body, nothing
	/// is removed.
	/// </summary>
	public void CutSnake(Cell atCell) {
		List<Cell> newCells = new List<Cell>();


		for (int i = 0; i < ListUtils.CountSize(posArray); i++) {
			if (!posArray[i].Equals(atCell)) {
				newCells.Add(posArray[i]);
			}
			else {
				break;
			}
		}

		posArray = newCells.ToArray();

		RedrawSnake();

		if (newCells.Count < minSnakeLength) {
			KillSnake();
		}
	}

	/// <summary>
	/// Only marks the snake dead and shows the dead colour. Update raises OnDied and calls
	/// board.KillSnake once the timer next passes currentSpeed.
	/// </summary>
	public void KillSnake() {
		isAlive = false;
		time = 0;
		lineDrawer.StopRestOfPath();
		lineDrawer.Clear();

		snakeRenderer.ForceSnakeColour(snakeColour.deadColour);
	}

	void SnakeExitted() {
		lineDrawer.Clear();
		snakeRenderer.Clear();
		isAlive = false;
		time = 0;

		if (OnExitted != null) {
			OnExitted(this);
		}
	}

	/// <summary>
	/// Returns the enemy only when that enemy kills the snake. With ENEMY_DIES the enemy is
	/// destroyed and null is returned, so the move goes ahead.
	/// </summary>
	Enemy ChallengeEnemiesInNextCell(Cell nextCell) {
		Enemy enemy = board.GetEnemyOnCell(nextCell);
		if (enemy != null) {
			Enemy.EnemyResponseOnSnakeEnterCell response = enemy.ResponseIfSnakeEntersCell(Head(), nextCell);
			if (response == Enemy.EnemyResponseOnSnakeEnterCell.SNAKE_DIES) {
				return enemy;
			} else if (response == Enemy.EnemyResponseOnSnakeEnterCell.ENEMY_DIES) {
				enemy.Die();
			}
		}

		return null;
	}

	/// <summary>
	/// The checks run in a fixed order: blocked cell, exit, enemy, then append. It returns true
	/// only when a head cell was added, and MoveSnake then decides whether to pop the tail.
	/// </summary>
	bool ExtendSnake(Cell newCell, Snake.Direction dir) {
		if (board.IsCellOccupiedBySnakes(newCell) || board.IsCellOccupiedByWall(newCell)) {
			// For a snake already leaving the board, hitting a blocked cell finishes the exit
			// instead of killing it.
			if (exittingBoard) {
				SnakeExitted();
			} else {
				Debug.Log("!!DEAD!! next cell contains another snake or wall. Head()=" + Head().ToString() + " next=" + newCell.ToString());
				KillSnake();
			}
			return false;
		}

		if (boardExitsInstance.IsExitOnCellWithDirection(newCell, dir)) {
			// Checked before _exittingBoard is set, so OnStartedExitting fires only for the first
			// exit step.
			if (!exittingBoard && OnStartedExitting != null) {
				OnStartedExitting(this);
			}
			_exittingBoard = true;
			snakeRenderer.StartedExittingBoard();
			// The speed-up happens only when OnSegmentExited has a subscriber.
			if (OnSegmentExited != null) {
				currentSpeed /= 1.1f; // increase snake speed!
				OnSegmentExited(this);
			}

			// An exit cell never joins the body: the snake loses one segment a step until none is
			// left.
			PopTail();
			RedrawSnake();
			if (posArray.Length < 1) {
				SnakeExitted();
			}

			return false;
		}

		// if exsiting board still can have enemies in the way.
		Enemy enemy = ChallengeEnemiesInNextCell(newCell);
		if (enemy != null) {
			Debug.Log("dying due to enemy in next cell " + newCell.ToString() + " enemy is " + enemy.name);
			KillSnake();
			return false;
		}

		// Copies into a new array one cell longer. The new head stores its heading, which
		// GetNeckCell and IsSnakeHeadNear read.
		Cell[] oldPosArray = posArray;
		posArray = new Cell[oldPosArray.Length+1];
		for (int i = 0; i < oldPosArray.Length; i++) {
			posArray[i] = oldPosArray[i];
		}
		newCell.directionOverride = dir;
		posArray[posArray.Length - 1] = newCell;
		return true;
	}

	/// <summary>
	/// Shifts every cell down by one to drop index 0, and does nothing on an empty body.
	/// </summary>
	void PopTail() {
		Cell[] oldPosArray = posArray;
		if (posArray.Length > 0) {
			posArray = new Cell[posArray.Length - 1];
			for (int i = 0; i < posArray.Length; i++) {
				posArray[i] = oldPosArray[i + 1];
			}
		}
	}

	private void RedrawSnake() {
		snakeRenderer.Clear();
		if (posArray.Length > 0) {
			snakeRenderer.CreateSnake(transform, posArray, headDirection, snakeColour);
		}
	}

	void Update() {
		time += SingletonMonoBehaviour<TimeKeeper>.Instance.deltaTime;

		// For example, with currentSpeed 0.5 and time 0.52, one step runs and 0.02 carries over.
		if (time > currentSpeed) {
			if (isAlive) {
				time -= currentSpeed;

				MoveSnake();
			} else {
				if (OnDied != null) {
					OnDied(this);
				}
				board.KillSnake(this);
			}
		}
	}

	private void MoveSnake() {
		if (!waitingForInput) {
			// While the path itself is being dragged and has at most one cell, the snake waits.
			if (lineDrawer.IsHandlingInput) {
				if (lineDrawer.PaintedCells.Count <= 1) {
					return;
				}
			}
			// dynamic line drawing
			if (lineDrawer.hasPathToFollow) {
				// Uses the painted cell matching the head. If it carries no heading, the
				// neck-to-head direction is used.
				headDirection = lineDrawer.GetPaintedCell(Head()).directionOverride;
				if (headDirection == Snake.Direction.INVALID) {
					headDirection = GetDirectionHeaded();
				}

				if (lineDrawer.PaintedCells.Count == LINE_ALMOST_COMPLETE) {
					// about to finish
					if (OnAboutToFinishPath != null) {
						OnAboutToFinishPath(this);

						// keep drawing the line in case they hit a corner
						if (!lineDrawer.IsHandlingInput) {
							// Auto-drawing is restarted only when OnAboutToFinishPath has a
							// subscriber and nobody is dragging the path.
							lineDrawer.DrawRestOfPath();
						}
					}
				}
			} else {
				headDirection = GetDirectionHeaded();

				if (newOverrideDirection != Snake.Direction.INVALID) {
					headDirection = newOverrideDirection;
					newOverrideDirection = Snake.Direction.INVALID;
				}
			}

			Cell newCell = Head().NextInDirectionWrapped(headDirection, boardWidth, boardHeight);

			if (ExtendSnake(newCell, headDirection)) {
				// trim off front of line
				lineDrawer.PopTail();
				lineDrawer.Redraw();

				if (OnMoved != null) {
					OnMoved(this);
				}

				Pellet pellet = SingletonMonoBehaviour<Board>.Instance.GetPelletOnCell(Head());

				if (pellet != null) {
					// An edible pellet skips the tail pop, so the snake grows by one. An inedible
					// one is still consumed but pops two cells, for example 5 cells, then 6 after
					// ExtendSnake, then 4.
					if (pellet.CanBeEatenBy(this)) {
						if (OnGrew != null) {
							OnGrew(this);
						}
						pellet.BecomeEaten(this);
					} else {
						pellet.BecomeEaten(this);
						PopTail();
						PopTail();

						if (snakeLength < minSnakeLength) {
							KillSnake();
						}
					}
				} else {
					// An ordinary step pops one tail cell, keeping the length unchanged.
					PopTail();
				}
				RedrawSnake();
			}
		}

		// This check runs even when no step was taken, so OnFinishPath fires on every step while
		// the path is empty.
		if (lineDrawer.PaintedCells.Count == 0) {
			if (OnFinishPath != null) {
				OnFinishPath(this);
			}
		}
	}

	// Input related
	public bool BeginHandlingInput() {
		lineDrawer.ResetTouchFiltering();
		lineDrawer.SetStartPoint(Head());
		lineDrawer.StopRestOfPath();
		waitingForInput = true;
		return true;
	}

	public bool FinishHandlingInput() {
		lineDrawer.DrawRestOfPath();
		lineDrawer.CacheHeadDirection();
		waitingForInput = false;
		return true;
	}

	/// <summary>
	/// Returns true only while the snake is alive, not exiting, the pointer is down and DrawTo
	/// succeeds. Any false result lets the snake move again, and SnakeInputManager then calls
	/// FinishHandlingInput.
	/// </summary>
	public bool HandleInput() {
		if (isAlive && !exittingBoard) {
			if (InputController.GetInput) {
				if (!lineDrawer.DrawTo(lineDrawer.FilterTouchCellBasedOnTouchHistory())) {
					waitingForInput = false;
					return false; // small event!
				} else {
					return true;
				}
			}
		}

		waitingForInput = false;
		return false;
	}
}
