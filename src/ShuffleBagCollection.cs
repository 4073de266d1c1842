using System.Collections.Generic;

namespace VoxelCollections {
	/// <summary>
	/// Draws items at random without putting them back; the bag refills once it is empty.
	/// </summary>
	public class ShuffleBagCollection<T> {
		private List<T> items = new List<T>();
		private List<T> remaining = new List<T>();

		public void Add(T item, int count) {
			for (int i = 0; i < count; i++) {
				items.Add(item);
				remaining.Add(item);
			}
		}

		public T Next() {
			if (remaining.Count == 0) {
				remaining.AddRange(items);
			}
			int index = UnityEngine.Random.Range(0, remaining.Count);
			T item = remaining[index];
			remaining.RemoveAt(index);
			return item;
		}
	}
}
