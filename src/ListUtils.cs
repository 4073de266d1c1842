using System.Collections.Generic;
using UnityEngine;

public static class ListUtils {
	/// <summary>
	/// A null array counts as empty.
	/// </summary>
	public static int CountSize<T>(this T[] array) {
		return array == null ? 0 : array.Length;
	}

	public static List<T> ToList<T>(IEnumerable<T> items) {
		return new List<T>(items);
	}

	/// <summary>
	/// Gives default (null for references) from an empty list.
	/// </summary>
	public static T RandomItem<T>(this List<T> list) {
		if (list == null || list.Count == 0) {
			return default(T);
		}
		return list[Random.Range(0, list.Count)];
	}
}
