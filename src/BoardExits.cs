/*
 * Serializable asset storing board exit cells and a separate array of exit directions.
 */
using UnityEngine;

[System.Serializable]
public class BoardExits : ScriptableObject {
	public Cell[] cells;

	public Snake.Direction[] exitDirections;
}
