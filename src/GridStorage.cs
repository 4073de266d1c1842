using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A width by height grid of references; enumerating it visits every slot, empty ones too.
/// </summary>
public class GridStorage<T> : IEnumerable<T> where T : class {
	protected T[,] grid;
	public int width;
	public int height;

	public GridStorage(int w, int h) {
		width = w;
		height = h;
		grid = new T[w, h];
	}

	public virtual void Set(int x, int y, T value) {
		grid[x, y] = value;
	}

	public T GetInBoundsOrNull(int x, int y) {
		if (x < 0 || y < 0 || x >= width || y >= height) {
			return null;
		}
		return grid[x, y];
	}

	public IEnumerator<T> GetEnumerator() {
		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				yield return grid[x, y];
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
