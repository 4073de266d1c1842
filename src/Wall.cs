/*
 * A MonoBehaviour whose only state is a public reference to a Cell.
 */
using UnityEngine;

public class Wall : MonoBehaviour {
	public Cell cell;
}
