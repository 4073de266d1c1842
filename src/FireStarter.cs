/*
 * Runs the fire hazard as a board Enemy, using one grid of burning FireCells and one grid of ash
 * cells. It starts new fires on a countdown and sweeps ash off the board column by column. Game
 * start registers it with the Board and subscribes the per-step rolls, which act only on Hard
 * difficulty. Game over stops those rolls and turns every burning cell to ash. FireCells report
 * back through CellHasExtinguished, and the static events let FireGenerator re-roll the countdowns
 * these rolls compare against.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireStarter : Enemy 
{
	ProgressionKeeper progressionKeeper;

	protected CountedGridStorage <FireCell> cellsAlight;
	protected GridStorage<FireCell> cellsInAsh;

	public GameObject fireCellPrefab;

	/// <summary>
	/// Both countdowns start at -1, so if nothing sets them, the first counted step already reaches
	/// them.
	/// </summary>
	public int stepsUntilNextCleanSweep = -1;
	public int stepsUntilNextFireStarts = -1;

	int stepsSinceLastCleanSweep = 0;
	int stepsSinceLastFireStarted = 0;

	int cleanSweepCol = -1;

	public static event System.Action<FireStarter> OnFireCellAdded;
	public static event System.Action<FireStarter> OnFireStarted;
	public static event System.Action<FireStarter> OnAllFiresExtinguised;
	public static event System.Action<FireStarter> OnCleanSweepAshStarted;
	public static event System.Action<FireStarter> OnCleanSweepAshFinished;

	// Use this for initialization
	void Start () 
	{
		board = SingletonMonoBehaviour<Board>.Instance;
		progressionKeeper = SingletonMonoBehaviour<ProgressionKeeper>.Instance;

		Board.OnBoardSizeChanged += HandleOnBoardSizeChanged;
		TimeKeeper.OnStartGame += HandleOnStartGame;
		TimeKeeper.OnGameOver += HandleOnGameOver;
		SnakeController.OnMoved += HandleOnMoved;
	}

	void OnDestroy()
	{
		Board.OnBoardSizeChanged -= HandleOnBoardSizeChanged;
		TimeKeeper.OnStartGame -= HandleOnStartGame;
		TimeKeeper.OnGameOver -= HandleOnGameOver;
		SnakeController.OnMoved -= HandleOnMoved;
	}

	void OnFullStepChanceRolls()
	{
		if (progressionKeeper.CurrentDifficultyLevel != DifficultyLevel.Hard)
			return;

		stepsSinceLastFireStarted += 1;
		// Fires started here go through StartFireAt and raise OnFireStarted, while fire that
		// spreads uses SpreadFireTo instead.
		if (stepsSinceLastFireStarted >= stepsUntilNextFireStarts)
		{
			StartFireAt(board.GetRandomEmptyCell());
			stepsSinceLastFireStarted = 0;
		}

		// A new sweep is only counted down while no sweep is running; cleanSweepCol stays at 0 or
		// above for the whole sweep.
		if (cleanSweepCol < 0)
		{
			stepsSinceLastCleanSweep += 1;
			if (stepsSinceLastCleanSweep >= stepsUntilNextCleanSweep)
			{
				TimeKeeper.OnHalfStep += OnHalfStepCleanSweep;
				// The sweep starts at board.width, one past the last column. With a width of 10 it
				// covers columns 10 down to 0 over eleven half steps.
				cleanSweepCol = board.width;
				if (OnCleanSweepAshStarted != null)
					OnCleanSweepAshStarted(this);
				// The counter starts again, so the next sweep waits for the interval FireGenerator
				// rolls on OnCleanSweepAshStarted.
				stepsSinceLastCleanSweep = 0;
			}
		}
	}

	int GetNextCleanSweepSteps()
	{
		return stepsUntilNextCleanSweep;
	}

	void OnHalfStepCleanSweep()
	{
		for (int y = 0; y < board.height; y++)
		{
			FireCell ashCell = cellsInAsh.GetInBoundsOrNull(cleanSweepCol, y);
			
			bool shouldClearCell = false;
			if (ashCell != null)
			{
				shouldClearCell = true;
				// Ash stays when the cell one column to its right is occupied, and this sweep does
				// not return to it.
				if (board.IsCellOccupiedByAnything(new Cell(cleanSweepCol + 1, y)))
				{
					shouldClearCell = false;
				}
				if (shouldClearCell)
				{
					ashCell.CleanCellOfAsh();
					cellsInAsh.Set(cleanSweepCol, y, null);
					Destroy(ashCell.gameObject);
				}
			}
		}

		cleanSweepCol -= 1;
		// After column 0 the sweep ends: listeners are told and the half-step handler is removed.
		if (cleanSweepCol < 0)
		{
			if (OnCleanSweepAshFinished != null)
				OnCleanSweepAshFinished(this);
			TimeKeeper.OnHalfStep -= OnHalfStepCleanSweep;
		}
	}

	void HandleOnMoved (SnakeController snake)
	{
		Cell head = snake.Head();
		
		// A snake head entering an ash cell clears that ash at once.
		FireCell ashCell = cellsInAsh.GetInBoundsOrNull(head.x, head.y);
		if (ashCell != null)
		{
			ashCell.CleanCellOfAsh();
			cellsInAsh.Set(head.x, head.y, null);
			Destroy(ashCell.gameObject);
		}
	}

	public override bool OccupiesCell(Cell cell)
	{
		return cellsAlight.GetInBoundsOrNull(cell.x, cell.y) != null;
	}

	public override EnemyResponseOnSnakeEnterCell ResponseIfSnakeEntersCell(Cell from, Cell to)
	{
		if (cellsAlight.GetInBoundsOrNull(to.x, to.y) != null)
			return EnemyResponseOnSnakeEnterCell.SNAKE_DIES;

		return EnemyResponseOnSnakeEnterCell.NO_RESPONSE;
	}

	public override void Die()
	{
		isActiveOnBoard = false;
		FireOnDied();
		board.KillEnemy(this);
	}

	void HandleOnGameOver ()
	{
		// A sweep still running is stopped, and the next game counts down to a new one.
		if (cleanSweepCol >= 0)
			TimeKeeper.OnHalfStep -= OnHalfStepCleanSweep;
		cleanSweepCol = -1;

		TimeKeeper.OnFullStep -= OnFullStepChanceRolls;
		// Extinguish calls back into CellHasExtinguished, which changes cellsAlight, so the cells
		// are copied to a list before the loop.
		List<FireCell> cellsToExtinguish = ListUtils.ToList<FireCell>(cellsAlight);
		foreach(FireCell cell in cellsToExtinguish)
		{
			if (cell != null)
				cell.Extinguish();
		}

		stepsSinceLastFireStarted = 0;
	}

	void HandleOnStartGame ()
	{
		SingletonMonoBehaviour<Board>.Instance.AddEnemy(this);
		stepsSinceLastFireStarted = 0;
		TimeKeeper.OnFullStep += OnFullStepChanceRolls;
	}

	void HandleOnBoardSizeChanged (int w, int h)
	{
		if (cellsAlight != null)
		{
			foreach(FireCell cell in cellsAlight)
			{
				if (cell != null && cell.gameObject != null)
					Destroy(cell.gameObject);
			}
		}

		if (cellsInAsh != null)
		{
			foreach(FireCell cell in cellsInAsh)
			{
				if (cell != null && cell.gameObject != null)
					Destroy(cell.gameObject);
			}
		}

		// The old objects were destroyed above, so both grids start empty at the new size.
		cellsAlight = new CountedGridStorage<FireCell>(w,h);
		cellsInAsh = new GridStorage<FireCell>(w,h);
	}

	public void StartFireAt(Cell addFireIn)
	{
		// Does nothing on a cell that is already burning or already ash.
		if (FireOrAshExistAt(addFireIn))
			return;

		// add a new fire
		GameObject newFire = Instantiate(fireCellPrefab) as GameObject;
		FireCell fireCell = newFire.GetComponent<FireCell>();
		fireCell.Alight(addFireIn, this);
		cellsAlight.Set(addFireIn.x, addFireIn.y, fireCell);
		// FireGenerator listens to this event to roll the next fire countdown.
		if (OnFireStarted != null)
			OnFireStarted(this);
	}

	/// <summary>
	/// Works like StartFireAt but raises OnFireCellAdded, so spreading fire does not re-roll the
	/// next-fire countdown.
	/// </summary>
	public void SpreadFireTo(Cell addFireIn)
	{
		if (FireOrAshExistAt(addFireIn))
			return;

		// add a new fire
		GameObject newFire = Instantiate(fireCellPrefab) as GameObject;
		FireCell fireCell = newFire.GetComponent<FireCell>();
		fireCell.Alight(addFireIn, this);
		cellsAlight.Set(addFireIn.x, addFireIn.y, fireCell);
		if (OnFireCellAdded != null)
			OnFireCellAdded(this);
	}

	public FireCell GetFireAt(Cell cell)
	{
		return cellsAlight.GetInBoundsOrNull(cell.x, cell.y);
	}

	public bool AshExistAt(Cell cell)
	{
		return cellsInAsh.GetInBoundsOrNull(cell.x, cell.y) != null;
	}

	public bool FireOrAshExistAt(Cell cell)
	{
		bool fireCheck = (cellsAlight.GetInBoundsOrNull(cell.x, cell.y) != null);
		bool ashCheck = (cellsInAsh.GetInBoundsOrNull(cell.x, cell.y) != null);

		return (fireCheck || ashCheck);
	}

	public bool FireExistAt(Cell cell)
	{
		return (cellsAlight.GetInBoundsOrNull(cell.x, cell.y) != null);
	}

	public void CellHasExtinguished(FireCell extinguishedFireCell)
	{
		// The same FireCell object moves from the alight grid to the ash grid at its cell.
		cellsAlight.Set(extinguishedFireCell.cell.x, extinguishedFireCell.cell.y, null);
		cellsInAsh.Set(extinguishedFireCell.cell.x, extinguishedFireCell.cell.y, extinguishedFireCell);
		// The event is raised each time the last burning cell goes out.
		if (cellsAlight.nonDefaultCount == 0 && OnAllFiresExtinguised != null)
			OnAllFiresExtinguised(this);
	}
}
