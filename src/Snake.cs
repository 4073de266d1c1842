/// <summary>
/// Holds the directions a snake, a path or an enemy can head in; IGenerator maps 0..3 in this
/// order.
/// </summary>
public static class Snake {
	public enum Direction {
		INVALID = -1,
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
}
