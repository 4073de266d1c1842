/// <summary>
/// A GridStorage that keeps count of its filled slots.
/// </summary>
public class CountedGridStorage<T> : GridStorage<T> where T : class {
	public int nonDefaultCount;

	public CountedGridStorage(int w, int h) : base(w, h) {
	}

	public override void Set(int x, int y, T value) {
		if (grid[x, y] == null && value != null) {
			nonDefaultCount++;
		}
		else if (grid[x, y] != null && value == null) {
			nonDefaultCount--;
		}
		base.Set(x, y, value);
	}
}
