using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's grid, one unit a cell with cell (x, y) at board position (x, y). Holds the snakes,
/// walls, pellets and enemies and answers what stands where; generators build the level content
/// from the load events.
/// </summary>
public class Board : SingletonMonoBehaviour<Board> {
	public static event System.Action OnAboutToLoadLevel;
	public static event System.Action<int, int> OnBoardSizeChanged;
	public static event System.Action<string, Level> OnLoadLevel;
	public static event System.Action<PremadeBoard> OnLoadPremadeLevel;

	public int width = 20;
	public int height = 20;
	public GameObject snakePrefab;
	public int maxSnakes = 3;

	public CountedGridStorage<Wall> walls;
	public List<SnakeController> snakes;
	public List<Pellet> pellets;
	public List<Enemy> enemies;

	public string loadedLevelID;
	private Level loadedLevel;

	public Level GetLoadedLevel { get { return loadedLevel; } }

	protected override void Awake() {
		base.Awake();
		walls = new CountedGridStorage<Wall>(width, height);
	}

	public void LoadLevel(string id, Level level) {
		LoadBoard(id, level);
		if (OnLoadLevel != null) {
			OnLoadLevel(id, level);
		}
	}

	public void LoadPremadeLevel(PremadeBoard premade) {
		Level level = ScriptableObject.CreateInstance<Level>();
		level.levelWidth = Mathf.RoundToInt(premade.boardSize.x);
		level.levelHeight = Mathf.RoundToInt(premade.boardSize.y);
		LoadBoard(level.ID, level);
		if (OnLoadPremadeLevel != null) {
			OnLoadPremadeLevel(premade);
		}
	}

	void LoadBoard(string id, Level level) {
		if (OnAboutToLoadLevel != null) {
			OnAboutToLoadLevel();
		}
		width = level.levelWidth;
		height = level.levelHeight;
		UnloadLevel();
		loadedLevelID = id;
		loadedLevel = level;
		if (OnBoardSizeChanged != null) {
			OnBoardSizeChanged(width, height);
		}
	}

	public void UnloadLevel() {
		foreach (SnakeController snake in snakes) {
			Destroy(snake.gameObject);
		}
		snakes.Clear();
		foreach (Pellet pellet in pellets) {
			Destroy(pellet.gameObject);
		}
		pellets.Clear();
		foreach (Enemy enemy in enemies.ToArray()) {
			enemy.Die();
		}
		enemies.Clear();
		foreach (Wall wall in walls) {
			if (wall != null) {
				Destroy(wall.gameObject);
			}
		}
		walls = new CountedGridStorage<Wall>(width, height);
	}

	/// <summary>
	/// Clears the board after a game: snakes are gone after t seconds, pellets perish and enemies
	/// die.
	/// </summary>
	public void Reset(float t) {
		foreach (SnakeController snake in snakes) {
			Destroy(snake.gameObject, t);
		}
		snakes.Clear();
		foreach (Pellet pellet in pellets.ToArray()) {
			pellet.BecomePerished();
		}
		foreach (Enemy enemy in enemies.ToArray()) {
			enemy.Die();
		}
	}

	public SnakeController CreateSnake(Cell[] cells) {
		GameObject go = Instantiate(snakePrefab) as GameObject;
		SnakeController snake = go.GetComponent<SnakeController>();
		snake.SetSnakeCells(cells);
		snakes.Add(snake);
		return snake;
	}

	/// <summary>
	/// Lays up to length cells from a random empty cell, the head last; INVALID picks a direction.
	/// </summary>
	public SnakeController CreateNewSnakeOnRandomCell(int length, Snake.Direction dir) {
		if (dir == Snake.Direction.INVALID) {
			dir = (Snake.Direction)Random.Range(0, 4);
		}
		List<Cell> cells = new List<Cell>() { GetRandomEmptyCell() };
		while (cells.Count < length) {
			Cell next = cells[cells.Count - 1].NextInDirectionWrapped(dir, width, height);
			if (IsCellOccupiedByAnything(next) || cells.Contains(next)) {
				break;
			}
			cells.Add(next);
		}
		return CreateSnake(cells.ToArray());
	}

	/// <summary>
	/// The game is over when the last snake goes while it runs.
	/// </summary>
	public void KillSnake(SnakeController snake) {
		snakes.Remove(snake);
		Destroy(snake.gameObject);
		if (snakes.Count == 0 && TimeKeeper.Instance.gameRunning) {
			TimeKeeper.Instance.GameOver();
		}
	}

	public bool CanCreateMoreSnakesManually() {
		return snakes.Count < maxSnakes;
	}

	public void AddWall(Wall wall) {
		walls.Set(wall.cell.x, wall.cell.y, wall);
	}

	public void AddPellet(Pellet pellet) {
		pellets.Add(pellet);
	}

	public void KillPellet(Pellet pellet, float t) {
		pellets.Remove(pellet);
		Destroy(pellet.gameObject, t);
	}

	public void AddEnemy(Enemy enemy) {
		if (!enemies.Contains(enemy)) {
			enemies.Add(enemy);
		}
	}

	public void KillEnemy(Enemy enemy) {
		enemies.Remove(enemy);
	}

	public bool IsCellOnBoard(Cell cell) {
		return cell.x >= 0 && cell.y >= 0 && cell.x < width && cell.y < height;
	}

	public bool IsCellOccupiedBySnakes(Cell cell) {
		return IsCellOnBoard(cell) && GetSnakeOnCell(cell) != null;
	}

	public bool IsCellOccupiedByWall(Cell cell) {
		return walls.GetInBoundsOrNull(cell.x, cell.y) != null;
	}

	public bool IsCellOccupiedByAnything(Cell cell) {
		if (!IsCellOnBoard(cell)) {
			return false;
		}
		return IsCellOccupiedBySnakes(cell) || IsCellOccupiedByWall(cell) ||
			GetEnemyOnCell(cell) != null || GetPelletOnCell(cell) != null;
	}

	public SnakeController GetSnakeHeadOnCell(Cell cell) {
		foreach (SnakeController snake in snakes) {
			if (snake.Head().Equals(cell)) {
				return snake;
			}
		}
		return null;
	}

	public SnakeController GetSnakeOnCell(Cell cell) {
		foreach (SnakeController snake in snakes) {
			if (snake.IsSnakeOnCell(cell, this)) {
				return snake;
			}
		}
		return null;
	}

	public SnakeLineDrawer GetSnakePathOnCell(Cell cell) {
		foreach (SnakeController snake in snakes) {
			if (snake.lineDrawer.PaintedCells != null && snake.lineDrawer.PaintedCells.Contains(cell)) {
				return snake.lineDrawer;
			}
		}
		return null;
	}

	public Enemy GetEnemyOnCell(Cell cell) {
		foreach (Enemy enemy in enemies) {
			if (enemy.OccupiesCell(cell)) {
				return enemy;
			}
		}
		return null;
	}

	public Pellet GetPelletOnCell(Cell cell) {
		foreach (Pellet pellet in pellets) {
			if (pellet.cell.Equals(cell)) {
				return pellet;
			}
		}
		return null;
	}

	public Cell GetRandomEmptyCell() {
		List<Cell> empty = new List<Cell>();
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				if (!IsCellOccupiedByAnything(new Cell(x, y))) {
					empty.Add(new Cell(x, y));
				}
			}
		}
		return empty.RandomItem();
	}

	/// <summary>
	/// The up to eight neighbours of a cell that lie on the board.
	/// </summary>
	public List<Cell> GetCellsSurrounding(Cell cell) {
		List<Cell> cells = new List<Cell>();
		for (int dx = -1; dx <= 1; dx++) {
			for (int dy = -1; dy <= 1; dy++) {
				Cell c = new Cell(cell.x + dx, cell.y + dy);
				if ((dx != 0 || dy != 0) && IsCellOnBoard(c)) {
					cells.Add(c);
				}
			}
		}
		return cells;
	}

	public SnakeController GetNearestSnakeHeadAroundInput() {
		Cell cell = ConvertScreenPositionToCell(InputController.GetInputPosition);
		foreach (SnakeController snake in snakes) {
			if (snake.IsSnakeHeadNear(cell)) {
				return snake;
			}
		}
		return null;
	}

	public Vector3 CellPositionToBoardPosition(Cell cell) {
		return new Vector3(MathUtils.Mod(cell.x, width), MathUtils.Mod(cell.y, height), 0);
	}

	public Vector3 CellPositionToBoardPositionNotWrapped(Cell cell) {
		return new Vector3(cell.x, cell.y, 0);
	}

	public Vector3 CellPositionToWorldPosition(Cell cell) {
		return transform.position + CellPositionToBoardPosition(cell);
	}

	public Vector3 ConvertScreenPositionToWorldPoint(Vector3 screenPosition) {
		return Camera.main.ScreenToWorldPoint(screenPosition);
	}

	/// <summary>
	/// Rounds to the nearest cell, which may lie off the board.
	/// </summary>
	public Cell ConvertScreenPositionToCell(Vector3 screenPosition) {
		Vector3 local = ConvertScreenPositionToWorldPoint(screenPosition) - transform.position;
		return new Cell(Mathf.RoundToInt(local.x), Mathf.RoundToInt(local.y));
	}

	/// <summary>
	/// The cells stepped from `from` (left out) to `to`, along x then y, each with the direction
	/// of its step. With wrap they are wrapped onto the board; without it an off-board `to` gives
	/// null.
	/// </summary>
	public Cell[] GetPathFromCellToCell(Cell from, Cell to, SnakeController snake, bool wrap) {
		if (!wrap && !IsCellOnBoard(to)) {
			return null;
		}
		List<Cell> path = new List<Cell>();
		Cell cell = new Cell(from.x, from.y);
		while (!cell.Equals(to)) {
			Snake.Direction dir = cell.x != to.x ? cell.DirectionToCell(new Cell(to.x, cell.y)) : cell.DirectionToCell(to);
			cell = cell.NextInDirection(dir);
			Cell step = wrap ? new Cell(MathUtils.Mod(cell.x, width), MathUtils.Mod(cell.y, height)) : cell;
			step.directionOverride = dir;
			path.Add(step);
		}
		return path.ToArray();
	}

	/// <summary>
	/// True when wrapping is allowed and `to` is off the board, so the path has to wrap round.
	/// </summary>
	public bool CheckPathFromCellToCell(Cell from, Cell to, SnakeController snake, bool wrap) {
		return wrap && !IsCellOnBoard(to);
	}
}
