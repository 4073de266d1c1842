/*
 * Spawns whole lines of SpikeArrow enemies from one edge of the board, timed by characters 16 to
 * 23 of the loaded level ID. Game start reads the ID and rolls the first countdown and direction.
 * Each full step counts down, and when the count hits zero a line spawns and the next countdown
 * and direction are rolled. Player death pushes the countdown to int.MaxValue.
 */
using System;
using UnityEngine;
using VoxelCollections;

public class LineEnemySpawner : IGenerator
{
	protected int directionIndex;
	protected int stepsBetweenIndex;
	protected char[] ids;

	public AnimationCurveData stepsBetweenDistribution;

	protected Snake.Direction nextDirection;

	protected int stepsUntilNextSpawn = -1;

	// Use this for initialization
	void Start () 
	{
		board = SingletonMonoBehaviour<Board>.Instance;
		TimeKeeper.OnFullStep += HandleOnFullStep;
		TimeKeeper.OnStartGame += HandleOnStartGame;
		TimeKeeper.OnPlayerDied += HandleOnTimeUp;
	}

	void HandleOnStartGame ()
	{
		GenerateFromID(board.loadedLevelID);
	}

	void HandleOnTimeUp()
	{
		stepsUntilNextSpawn = int.MaxValue;
	}

	void OnDestroy()
	{
		TimeKeeper.OnFullStep -= HandleOnFullStep;
		TimeKeeper.OnStartGame -= HandleOnStartGame;
		TimeKeeper.OnPlayerDied -= HandleOnTimeUp;
	}

	void ReRoll()
	{
		stepsUntilNextSpawn = Mathf.RoundToInt(stepsBetweenDistribution.Evaluate(ToIndexFloat(ids[stepsBetweenIndex])));
		nextDirection = DirectionFromInt(ToIndexInt(ids[directionIndex]));

		// The step index reads positions 0, 3, 6, 1, 4, 7, 2, 5, while the direction index
		// advances by 2 and so reads only positions 0, 2, 4 and 6. GenerateFromID resets neither
		// index.
		stepsBetweenIndex = (stepsBetweenIndex + 3) % idStringLength;
		directionIndex = (directionIndex + 2) % idStringLength;
	}

	public override int GetGeneratorVersion()
	{
		return 0;
	}

	public override void GenerateFromID(string ID)
	{
		stepsUntilNextSpawn = -1;
		nextDirection = Snake.Direction.INVALID;
		ids = ID.Substring(16, idStringLength).ToCharArray();
		ReRoll ();
	}

	void HandleOnFullStep()
	{
		stepsUntilNextSpawn -= 1;

		// A spawn needs the counter to land exactly on 0. A rolled count of 0 or less, or the -1
		// set before an ID is read, takes it below zero, so no line spawns.
		if (stepsUntilNextSpawn == 0)
		{
			SpawnLineWithDirection(GetFirstCellFromDirection(nextDirection), nextDirection, GetTotalToSpawnFromDirection(nextDirection));
			ReRoll();
		}
	}



	void SpawnRandomLineDirection()
	{
		ShuffleBagCollection<Snake.Direction> directionBag = new ShuffleBagCollection<Snake.Direction>();

		// Random.Range with ints excludes the maximum, so every weight is 1.
		directionBag.Add(Snake.Direction.DOWN, UnityEngine.Random.Range(1,2));
		directionBag.Add(Snake.Direction.UP, UnityEngine.Random.Range(1,2));
		directionBag.Add(Snake.Direction.LEFT, UnityEngine.Random.Range(1,2));
		directionBag.Add(Snake.Direction.RIGHT, UnityEngine.Random.Range(1,2));
		
		Snake.Direction direction = directionBag.Next();
		SpawnLineWithDirection(GetFirstCellFromDirection(direction), direction, GetTotalToSpawnFromDirection(direction));

	}

	int GetTotalToSpawnFromDirection(Snake.Direction direction)
	{
		switch(direction)
		{
			case Snake.Direction.UP: case Snake.Direction.DOWN: 
			return board.width;
			case Snake.Direction.LEFT: case Snake.Direction.RIGHT:
			return board.height;
		}

		return -1;
	}

	Cell GetFirstCellFromDirection(Snake.Direction direction)
	{
		switch(direction)
		{
		// Each line starts one cell outside the board on the side opposite its heading; for
		// example, UP starts at row -1.
		case Snake.Direction.UP: return new Cell(0,  -1);
		case Snake.Direction.DOWN: return new Cell(0, board.height);
		case Snake.Direction.LEFT: return new Cell(board.width, 0);
		default: return new Cell(-1, 0);
		}	
	}

	void SpawnLineWithDirection(Cell first, Snake.Direction direction, int totalToSpawn)
	{
		for (int i = 0; i < totalToSpawn; i += 1)
		{
				SpawnEnemy(direction, prefab, first);

			// Lines moving left or right stack along y, and lines moving up or down stack along x.
			// With a width of 10, an UP line fills (0,-1) to (9,-1).
			if (direction == Snake.Direction.RIGHT ||
			    direction == Snake.Direction.LEFT)
				first = new Cell(first.x, first.y + 1);
			else
				first = new Cell(first.x + 1, first.y);

		}
	}

	void SpawnEnemy(Snake.Direction direction, GameObject prefab, Cell cell)
	{
		GameObject spawnedEnemy = Instantiate(prefab) as GameObject;
		SpikeArrow enemy = spawnedEnemy.GetComponent<SpikeArrow>();
		enemy.transform.parent = this.transform;
		enemy.BecomeActive(cell, direction);
		board.AddEnemy(enemy);
	}
}
