/*
 * Approximate searches over data sorted ascending that return an exact match's index, or otherwise
 * the index of a nearby value not above the target.
 */
using System.Collections.Generic;

public static class SearchUtils
{
	/// <summary>
	/// Runs the same search as the float-list overload, reading each element through GetValue.
	/// </summary>
	public static int FindIndexApproximateBinarySearch<T>(this IList<T> data, float entry) where T : IFloatSearchable
	{
		int low = 0;
		int high = data.Count - 1;

		int middle = 0;
		while (high >= low)
		{
			middle = (low + high) / 2;

			if (data[middle].GetValue() < entry)
			{
				low = middle + 1;
			}

			if (data[middle].GetValue() > entry)
			{
				high = middle - 1;
			}

			if (data[middle].GetValue() == entry)
			{
				return middle;
			}

			if (data[middle].GetValue() <= entry && middle + 1 < data.Count)
			{
				if (data[middle + 1].GetValue() > entry)
				{
					return middle;
				}
			}
		}

		return middle;
	}

	/// <summary>
	/// Example: for [1,3,5] and target 4, middle 1 holds 3 &lt; 4 so low becomes 2, and since 3
	/// &lt;= 4 &lt; 5 it returns 1. A target of 6 returns 2 and a target of 0 returns 0, the last
	/// middle probed; empty data returns 0.
	/// </summary>
	public static int FindIndexApproximateBinarySearch(IList<float> data, float entry)
	{
		int low = 0;
		int high = data.Count - 1;

		int middle = 0;
		while (high >= low)
		{
			middle = (low + high) / 2;

			if (data[middle] < entry)
			{
				low = middle + 1;
			}

			if (data[middle] > entry)
			{
				high = middle - 1;
			}

			if (data[middle] == entry)
			{
				return middle;
			}

			if (data[middle] <= entry && middle + 1 < data.Count && data[middle + 1] > entry)
			{
				return middle;
			}
		}

		return middle;
	}

	/// <summary>
	/// Scans from the end for the first value not above entry; if every value is larger it returns
	/// 0.
	/// </summary>
	public static int FindIndexApproximateLinearSearch(IList<float> data, float entry)
	{
		for (int i = data.Count - 1; i >= 0; i--)
		{
			if (data[i] <= entry)
			{
				return i;
			}
		}

		return 0;
	}

}
