/*
 * A grid coordinate with helpers for stepping, direction and wrapping across board edges. Equality
 * and hash use only x and y, so the extra directionOverride and isCorner fields never affect
 * lookups such as List.Contains or Array.IndexOf.
 */
using UnityEngine;

/// <summary>
/// A board square; equality looks at x and y only. UP is y + 1.
/// </summary>
[System.Serializable]
public struct Cell : System.IEquatable<Cell> {
	public int x;
	public int y;
	/// <summary>
	/// Left INVALID by the constructor; Board.GetPathFromCellToCell sets it to the direction of
	/// each step.
	/// </summary>
	public Snake.Direction directionOverride;
	public bool isCorner;

	public Cell(int x, int y) {
		this.x = x;
		this.y = y;
		directionOverride = Snake.Direction.INVALID;
		isCorner = false;
	}

	public Cell(Vector2 position) : this(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)) {
	}

	public Vector2 AsVector2() {
		return new Vector2(x, y);
	}

	public Cell NextInDirection(Snake.Direction dir) {
		switch (dir) {
		case Snake.Direction.UP: return new Cell(x, y + 1);
		case Snake.Direction.DOWN: return new Cell(x, y - 1);
		case Snake.Direction.LEFT: return new Cell(x - 1, y);
		case Snake.Direction.RIGHT: return new Cell(x + 1, y);
		}
		// INVALID, or any other value, returns the same cell.
		return new Cell(x, y);
	}

	public Cell NextInDirectionWrapped(Snake.Direction dir, int width, int height) {
		Cell next = NextInDirection(dir);
		next.x = MathUtils.Mod(next.x, width);
		next.y = MathUtils.Mod(next.y, height);
		return next;
	}

	public Snake.Direction DirectionToCell(Cell other) {
		int dx = other.x - x;
		int dy = other.y - y;
		if (dx == 0 && dy > 0) return Snake.Direction.UP;
		if (dx == 0 && dy < 0) return Snake.Direction.DOWN;
		if (dy == 0 && dx < 0) return Snake.Direction.LEFT;
		if (dy == 0 && dx > 0) return Snake.Direction.RIGHT;
		// Diagonal offsets and the same cell give INVALID.
		return Snake.Direction.INVALID;
	}

	/// <summary>
	/// A jump of more than one square across an edge reads as the single wrapped step, e.g. from
	/// x = 0 to x = width - 1 is LEFT.
	/// </summary>
	public Snake.Direction DirectionToCellWrapped(Cell other) {
		int dx = other.x - x;
		int dy = other.y - y;
		// A difference of more than one is taken as a wrap, so only its sign is flipped: dx =
		// width - 1 becomes negative and reads as LEFT. Steps of -1, 0 or 1 are kept.
		if (dx > 1 || dx < -1) dx = -dx;
		if (dy > 1 || dy < -1) dy = -dy;
		return DirectionToCell(new Cell(x + dx, y + dy));
	}

	public static Snake.Direction GetDirectionWrappedFrom(Cell from, Cell to) {
		return from.DirectionToCellWrapped(to);
	}

	public bool CompareWrapped(Cell other, int width, int height) {
		return MathUtils.Mod(x, width) == MathUtils.Mod(other.x, width) &&
			MathUtils.Mod(y, height) == MathUtils.Mod(other.y, height);
	}

	/// <summary>
	/// True when stepping from prev in dir crossed a board edge to reach this cell.
	/// </summary>
	public bool HasJustWrapped(Cell prev, Snake.Direction dir) {
		switch (dir) {
		// Example: UP from y = 9 landing on y = 0 gives 0 < 9, so it wrapped.
		case Snake.Direction.UP: return y < prev.y;
		case Snake.Direction.DOWN: return y > prev.y;
		case Snake.Direction.LEFT: return x > prev.x;
		case Snake.Direction.RIGHT: return x < prev.x;
		}
		return false;
	}

	public static Snake.Direction GetOppositeDirection(Snake.Direction dir) {
		switch (dir) {
		case Snake.Direction.UP: return Snake.Direction.DOWN;
		case Snake.Direction.DOWN: return Snake.Direction.UP;
		case Snake.Direction.LEFT: return Snake.Direction.RIGHT;
		case Snake.Direction.RIGHT: return Snake.Direction.LEFT;
		}
		return Snake.Direction.INVALID;
	}

	public static bool IsDirectionVertical(Snake.Direction dir) {
		return dir == Snake.Direction.UP || dir == Snake.Direction.DOWN;
	}

	public static bool IsDirectionHorizontal(Snake.Direction dir) {
		return dir == Snake.Direction.LEFT || dir == Snake.Direction.RIGHT;
	}

	/// <summary>
	/// True only for one vertical and one horizontal direction; INVALID on either side gives false.
	/// </summary>
	public static bool CellIsCorner(Snake.Direction a, Snake.Direction b) {
		return (IsDirectionVertical(a) && IsDirectionHorizontal(b)) ||
			(IsDirectionHorizontal(a) && IsDirectionVertical(b));
	}

	/// <summary>
	/// A path cell carrying a directionOverride still equals a plain cell at the same x and y.
	/// </summary>
	public bool Equals(Cell other) {
		return x == other.x && y == other.y;
	}

	public override bool Equals(object obj) {
		return obj is Cell && Equals((Cell)obj);
	}

	public override int GetHashCode() {
		// Hashes x and y only, matching Equals.
		return x * 7919 + y;
	}

	public override string ToString() {
		return "(" + x + ", " + y + ")";
	}
}
