/*
 * Serializable asset describing a prepared board's size, snake cells, exits, exit directions and
 * walls.
 */
using UnityEngine;

[System.Serializable]
public class PremadeBoard : ScriptableObject {
  public Vector2 boardSize;
  public Cell[] snakeCells;
  public Cell[] exitCells;
  public Snake.Direction[] exitDirections;
  public Cell[] wallCells;
}
