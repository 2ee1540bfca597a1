/*
 * Finds positions in ascending float sequences. The binary search returns the index of the last
 * element at or before the entry. Entries below the first element give 0, entries past the last
 * element give the last index, and an empty list gives 0.
 */
using System.Collections.Generic;

internal class SearchUtils
{
    public static int FindIndexApproximateBinarySearch<T>(IList<T> data, float entry) where T:IFloatSearchable
    {
        int startIndex = 0;
        int endIndex = data.Count - 1;
        int middleIndex = 0;

        while (endIndex >= startIndex)
        {
            middleIndex = (startIndex + endIndex) / 2;

            if (data[middleIndex].GetValue() < entry)
            {
                startIndex = middleIndex + 1;
            }

            if (data[middleIndex].GetValue() > entry)
            {
                endIndex = middleIndex - 1;
            }

            if (data[middleIndex].GetValue() == entry)
            {
                return middleIndex;
            }

            // Stops early once the next element is past the entry, e.g. times 0, 0.5, 1.0 with
            // entry 0.7 return 1.
            if (data[middleIndex].GetValue() <= entry)
            {
                if (middleIndex + 1 < data.Count)
                {
                    if (data[middleIndex + 1].GetValue() > entry)
                    {
                        return middleIndex;
                    }
                }
            }
            
        }

        return middleIndex;
    }

    /// <summary>
    /// Scans from the end and returns the last index whose value is at most entry, or 0 if none is.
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
