/*
 * A spike enemy that moves one cell along its heading every stepsPerMove full steps. It attacks a
 * snake head in its way and dies when anything else blocks it.
 */
using UnityEngine;

public class SpikeArrow : Enemy
{
	protected int stepsSinceLastMove = 0;
	public int stepsPerMove = 5;

	// Use this for initialization
	void Start () 
	{
		TimeKeeper.OnFullStep += HandleOnFullStep;
	}

	void OnDestroy()
	{
		TimeKeeper.OnFullStep -= HandleOnFullStep;
	}

	public override void BecomeActive (Cell fromCell, Snake.Direction direction)
	{
		base.BecomeActive (fromCell, direction);

		if (Move(fromCell))
			ShowDirection();
	}

	public override EnemyResponseOnSnakeEnterCell ResponseIfSnakeEntersCell(Cell from, Cell to)
	{
		// A snake moving into the arrow in the arrow's own heading kills the arrow, and entering
		// from any other direction kills the snake.
		if (from.NextInDirectionWrapped(heading, board.width, board.height).Equals(to))
			return EnemyResponseOnSnakeEnterCell.ENEMY_DIES;

		return EnemyResponseOnSnakeEnterCell.SNAKE_DIES;
	}

	bool Move(Cell moveToCell)
	{
		bool clearOfAll = !board.IsCellOccupiedByAnything(moveToCell);
		bool clearOfSnake = board.GetSnakeHeadOnCell(moveToCell) == null;

		if (clearOfAll && clearOfSnake)
		{
			cell = moveToCell;
			// The unwrapped position lets an arrow sit on its spawn cell outside the board.
			this.transform.position = board.CellPositionToBoardPositionNotWrapped(moveToCell);
			return true;
		}
		else if (!clearOfSnake)
		{
			SnakeController headHit = board.GetSnakeHeadOnCell(moveToCell);
			headHit.AttackSnakeHead();
			return true;
		}
		else
		{
			Die();
			return false;
		}
	}

	void ShowDirection()
	{
		switch(heading)
		{
			case Snake.Direction.RIGHT: 
				// Rotate adds to the current rotation, and it is applied once from BecomeActive.
				this.transform.Rotate (0,0,0);
				break;
			case Snake.Direction.DOWN:  
				this.transform.Rotate (0,0,270);
				break;
			case Snake.Direction.LEFT:  
				this.transform.Rotate (0,0,180);
				break;
			case Snake.Direction.UP:    
				this.transform.Rotate (0,0,90);
				break;
		}
	}

	void HandleOnFullStep()
	{
		this.stepsSinceLastMove += 1;

		if (this.stepsSinceLastMove >= this.stepsPerMove)
		{
			this.stepsSinceLastMove = 0;

			Move(this.cell.NextInDirection(heading));
		}
	}
}
