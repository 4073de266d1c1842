using System;
using UnityEngine;

public abstract class Enemy : MonoBehaviour {
  protected bool isActiveOnBoard;
  protected Cell cell;
  protected Board board;
  protected Snake.Direction heading;

  public enum EnemyResponseOnSnakeEnterCell {
    ENEMY_DIES = 1,
    SNAKE_DIES = 2,
    NO_RESPONSE = 3
  };

  public static event Action<Enemy> OnSpawned;
  public static event Action<Enemy> OnDied;

  void Awake() {
    board = SingletonMonoBehaviour<Board>.Instance;
  }

  // Check if the cell is occupying any part of the enemy. Used to check whether the enemy blocks a snake's next move.
  // May not always just be [this.cell], as the enemy can have multiple cells it occupy.
  public virtual bool OccupiesCell(Cell cell) {
    // Compares against the cell set in BecomeActive, so this must not be called before the enemy
    // is placed.
    return this.cell.Equals(cell);
  }

  // Called when the board wants to activate this enemy at a desired cell and direction
  public virtual void BecomeActive(Cell cell, Snake.Direction direction) {
    isActiveOnBoard = true;
    this.cell = cell;
    heading = direction;
    transform.position = board.CellPositionToBoardPosition(cell);

    // Subscribers are told only after position and heading are set, so they see the enemy already
    // placed.
    if (OnSpawned != null) {
      OnSpawned(this);
    }
  }

  // Called by the board to check the response the enemy wishes to take (if any)
  public virtual EnemyResponseOnSnakeEnterCell ResponseIfSnakeEntersCell(Cell from, Cell to) {
    // By default, enemies will kill the snake if it moves to its cell
    if (to.Equals(cell)) {
      return EnemyResponseOnSnakeEnterCell.SNAKE_DIES;
    }
    return EnemyResponseOnSnakeEnterCell.NO_RESPONSE;
  }

  // Kill this enemy off. It will be removed from the board and destroyed.
  public virtual void Die() {
    isActiveOnBoard = false;
    // OnDied fires before the board removal and Destroy, so listeners still get a live enemy.
    FireOnDied();
    board.KillEnemy(this);
    Destroy(gameObject);
  }

  protected void FireOnDied() {
    if (OnDied != null) {
      OnDied(this);
    }
  }
}
