/*
 * Represents one burning board cell that goes to ash after a random lifetime and may spread fire
 * to its four neighbours. Alight must be called first, because it fetches the Board, subscribes
 * HandleOnFullStep to TimeKeeper.OnFullStep and stores the owning FireStarter that the later
 * checks and spreads go through. On each full step the cell may extinguish itself and report back
 * to that FireStarter. While it is still on the edge, it re-checks its neighbours and rolls to
 * spread.
 */
using UnityEngine;

public class FireCell : MonoBehaviour 
{
	/// <summary>
	/// ALIGHT_EDGE means at least one neighbour could still catch fire, ALIGHT_CENTER means none
	/// can, and ASH is set by Extinguish.
	/// </summary>
	public enum State
	{
		UNDEFINED,
		ALIGHT_CENTER,
		ALIGHT_EDGE,
		ASH
	}

	public State currentState;
	public SpriteRenderer bgSprite;
	public GameObject disableOnBecomeAsh;

	protected Board board;
	protected FireStarter fireStarter;
	protected int stepsAlight;
	protected int stepsAlightSoFar;

	public Cell cell;

	public int minStepsALight = 5;
	public int maxStepsALight = 10;
	public float chanceOfSpreadPerStep = 0.1f;

	public void Alight(Cell alightOnCell, FireStarter fireStarterParent)
	{
		board = SingletonMonoBehaviour<Board>.Instance;

		TimeKeeper.OnFullStep += HandleOnFullStep;

		this.cell = alightOnCell;
		// Random.Range with ints excludes the maximum, so the defaults give a lifetime of 5 to 9
		// steps.
		stepsAlight = Random.Range(minStepsALight, maxStepsALight);
		currentState = State.ALIGHT_EDGE;
		fireStarter = fireStarterParent;

		this.transform.parent = fireStarterParent.transform;
		this.transform.position = SingletonMonoBehaviour<Board>.Instance.CellPositionToBoardPosition(alightOnCell);
	}

	void HandleOnFullStep ()
	{
		stepsAlightSoFar++;
		// The cell burns for stepsAlight full steps and goes out on the next one, so with
		// stepsAlight 5 it extinguishes on the sixth step.
		if (stepsAlightSoFar > stepsAlight)
			Extinguish ();

		// After Extinguish the state is ASH, so a cell that has just gone out neither re-checks
		// nor spreads.
		if (currentState == State.ALIGHT_EDGE)
		{
			CheckEdgeState();
			
			if (currentState == State.ALIGHT_EDGE)
				RollChanceOfSpread();
		}
	}

	/// <summary>
	/// Tries top, bottom, right and left in turn and stops at the first neighbour that is on the
	/// board, unoccupied and not ash. One such neighbour keeps the cell on the edge with a red
	/// tint, and if there are none it becomes an orange centre cell.
	/// </summary>
	public void CheckEdgeState()
	{
		Cell testCell = new Cell(cell.x, cell.y);
		bool validfireCheck = false;
		testCell.y = cell.y + 1; // top
		if (board.IsCellOnBoard(testCell) && 
		    !board.IsCellOccupiedByAnything(testCell) && 
		    !fireStarter.AshExistAt(testCell))
			validfireCheck = true;
		else
		{
			testCell.y = cell.y - 1; // bottom
			if (board.IsCellOnBoard(testCell) && 
			    !board.IsCellOccupiedByAnything(testCell) && 
			    !fireStarter.AshExistAt(testCell))
				validfireCheck = true;
			else
			{
				testCell.y = cell.y;
				testCell.x = cell.x + 1; // right
				if (board.IsCellOnBoard(testCell) && 
				    !board.IsCellOccupiedByAnything(testCell) && 
				    !fireStarter.AshExistAt(testCell))
					validfireCheck = true;
				else
				{
					testCell.x = cell.x - 1; // left
					if (board.IsCellOnBoard(testCell) && 
					    !board.IsCellOccupiedByAnything(testCell) && 
					    !fireStarter.AshExistAt(testCell))
						validfireCheck = true;
				}
			}		
		}

		if (!validfireCheck)
		{
			currentState = State.ALIGHT_CENTER;
			bgSprite.color = new Color(0.99f,0.4f,0.1f);
		}
		else
		{
			currentState = State.ALIGHT_EDGE;
			bgSprite.color = new Color(0.99f,0.1f,0.1f);
		}
	}

	public void Extinguish()
	{
		fireStarter.CellHasExtinguished(this);
		currentState = State.ASH;

		if (disableOnBecomeAsh != null)
			disableOnBecomeAsh.SetActive(false);

		bgSprite.color = new Color(0.25f,0.15f,0.15f);
		TimeKeeper.OnFullStep -= HandleOnFullStep;
	}

	public void CleanCellOfAsh()
	{
	}

	public void RollChanceOfSpread()
	{
		Cell testCell;

		// Each direction rolls on its own, so one step can spread to several neighbours. With the
		// default chance of 0.1, each roll succeeds about one time in ten.
		if (Random.value <= chanceOfSpreadPerStep)
		{
			testCell = new Cell(cell.x, cell.y + 1); // top
			if (board.IsCellOnBoard(testCell) && 
				!board.IsCellOccupiedByAnything(testCell) && 
				!fireStarter.AshExistAt(testCell))
				fireStarter.SpreadFireTo(testCell);
		}

		if (Random.value <= chanceOfSpreadPerStep)
		{
			testCell = new Cell(cell.x, cell.y - 1); // bottom
			if (board.IsCellOnBoard(testCell) && 
				!board.IsCellOccupiedByAnything(testCell) && 
				!fireStarter.AshExistAt(testCell))
				fireStarter.SpreadFireTo(testCell);
		}

		if (Random.value <= chanceOfSpreadPerStep)
		{
			testCell = new Cell(cell.x + 1, cell.y); // right
			if (board.IsCellOnBoard(testCell) && 
				!board.IsCellOccupiedByAnything(testCell) && 
				!fireStarter.AshExistAt(testCell))
				fireStarter.SpreadFireTo(testCell);
		}

		if (Random.value <= chanceOfSpreadPerStep)
		{
			testCell = new Cell(cell.x - 1, cell.y); // left
			if (board.IsCellOnBoard(testCell) && 
				!board.IsCellOccupiedByAnything(testCell) && 
				!fireStarter.AshExistAt(testCell))
				fireStarter.SpreadFireTo(testCell);
		}
	}

	void OnDestroy()
	{
		// Extinguish has already removed the handler once the cell is ash.
		if (currentState != State.ASH)
			TimeKeeper.OnFullStep -= HandleOnFullStep;
	}
}
