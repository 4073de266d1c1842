/*
 * Creates the player snake on the Board, either by copying a premade level's cells or by deriving
 * a start cell, length and direction from characters 0 to 7 of a level ID. For ID placement it
 * walks from the start cell in one direction and retries from shifted starts until the first cells
 * are free, then hands the cells to Board.CreateSnake.
 */
using UnityEngine;

public class SnakeGenerator : IGenerator
{
	protected char[] ids;

	// Use this for initialization
	void Start ()
	{
		board = SingletonMonoBehaviour<Board>.Instance;
		Board.OnLoadLevel += HandleOnLoadLevel;
		Board.OnLoadPremadeLevel += HandleOnLoadPremadeLevel;
	}

	void OnDestroy()
	{
		Board.OnLoadLevel -= HandleOnLoadLevel;
		Board.OnLoadPremadeLevel -= HandleOnLoadPremadeLevel;
	}

	void HandleOnLoadPremadeLevel(PremadeBoard level)
	{
		Cell[] array = new Cell[level.snakeCells.Length];
		for (int i = 0; i < level.snakeCells.Length; i++)
		{
			array[i] = level.snakeCells[i];
		}
		board.CreateSnake(array);
	}

	void HandleOnLoadLevel (string levelID, Level lvl)
	{
		GenerateFromID(levelID);
	}

	public override int GetGeneratorVersion()
	{
		return 0;
	}

	public override void GenerateFromID(string ID)
	{
		// All snakes
		string s = ID.Substring(0, idStringLength);
		ids = s.ToCharArray();
		// ToIndexInt of the first character gives the length, while ToInt of the same character
		// picks the direction. For example, 'A' gives 17, and 17 % 4 = 1 is DOWN.
		int totalToMake = ToIndexInt(ids[0]);
		
		Cell[] newArray = new Cell[totalToMake];
		int boardW = board.width;
		int boardH = board.height;
		Cell currCell = new Cell(ToIndexInt(ids[0]) % boardW, ToIndexInt(ids[1]) % boardH);
		int madeToMake = 0;
		bool goodPlacement = false;
		bool stillGoodPlacement = true;
		int tries = 0;
		Snake.Direction growDirection = DirectionFromInt(ToInt(ids[0]));
		while(!goodPlacement && tries < 500)
		{
			madeToMake = 0;
			// Each try starts one cell further on, row by row, from the start the ID gives.
			currCell = new Cell((ToIndexInt(ids[0]) + tries) % boardW, (ToIndexInt(ids[1]) + tries / boardW) % boardH);
			stillGoodPlacement = true;
			newArray = new Cell[totalToMake];
			// At most 4 cells are checked for occupancy, and they fill the array from its end, so
			// the first cell lands in the last slot.
			while(madeToMake < 4 && madeToMake < totalToMake && stillGoodPlacement)
			{
				if (!board.IsCellOccupiedByAnything(currCell))
				{
					newArray[totalToMake - madeToMake - 1] = currCell;
					madeToMake += 1;
					currCell = currCell.NextInDirectionWrapped(growDirection, boardW, boardH);
				}
				else
				{
					// This try fails, and the next one starts from the following cell.
					stillGoodPlacement = false;
					Debug.Log("failed!");
				}
			}

			if (stillGoodPlacement)
				goodPlacement = true;

			tries += 1;
		}

		// Every remaining slot is filled with the last cell.
		for (; madeToMake < totalToMake; madeToMake++)
		{
			// currCell has already moved past the last placed cell, so with a length of 6, slots 5
			// to 2 hold placed cells and slots 1 and 0 both hold that following cell. If all 500
			// tries fail, the partial last try is used.
			newArray[totalToMake - madeToMake - 1] = currCell;
		}
				
		board.CreateSnake(newArray);
	}
	



	int MakeAWallLine(char[] startingPoint, int length, char[] directions)
	{
		Cell p = new Cell(ToIndexInt(startingPoint[0]) % board.width, ToIndexInt(startingPoint[1]) % board.height);
		int totalWalls = 0;
		
		for (int i = 0; i < length; i++)
		{
			// make a wall here.
			CreateWall(p, prefab);
			totalWalls += 1;
			// move to the next spot
			Snake.Direction dir = DirectionFromInt(directions[i % ListUtils.CountSize(directions)]);
			
			p = p.NextInDirection(dir);
			// Each wall is made before this check, so every counted wall is on the board and the
			// walk stops at the first step off it.
			if (!board.IsCellOnBoard(p))
			{
				// we are off the map.
				return totalWalls;
			}
			
		}

		return totalWalls;
	}

	Wall CreateWall(Cell cell, GameObject prefab)
	{
		GameObject spawnedWall = Instantiate(prefab) as GameObject;
		Wall wall = spawnedWall.GetComponent<Wall>();
		wall.cell = cell;
		wall.transform.position = board.CellPositionToBoardPosition(cell);
		wall.transform.parent = this.transform;
		board.AddWall(wall);
		return wall;
	}
}
