using System.Collections.Generic;

/// <summary>
/// Shuffle() on lists and arrays (anything that is an IList).
/// </summary>
public static class ShuffleExtension
{
	/// <summary>
	/// Shuffles the items in place (Fisher-Yates), using UnityEngine.Random so a seeded run shuffles the same way.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		if (list == null)
			return;

		int i = list.Count;
		while (--i > 0)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[j];
			list[j] = list[i];
			list[i] = item;
		}
	}
}
