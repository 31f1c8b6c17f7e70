/*
 * Compares strings by their longest common subsequence, found with the dynamic-programming table
 * and a backtrack over stored directions. FuzzyEquals divides that length by the longer string's
 * length. For example, kitten and sitting share ittn, giving 4 / 7 ≈ 0.57.
 */
using System;

namespace Peltezo.Naturdata.Client.Helpers.FuzzyStrings
{
    public static class FuzzyStringExtensions
    {
        /// <summary>
        /// True when the longest common subsequence covers at least requiredScore of the longer string.
        /// </summary>
        public static bool FuzzyEquals(this string source, string target, double requiredScore)
        {
            // Null and empty count as equal to each other and to nothing else.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(target))
                return string.IsNullOrEmpty(source) && string.IsNullOrEmpty(target);
            return (double)LongestCommonSubsequence(source, target).Length / Math.Max(source.Length, target.Length) >= requiredScore;
        }

        public static string LongestCommonSubsequence(string source, string target)
        {
            // lengths[i, j] is the subsequence length for the first i chars of source and the
            // first j of target. Row and column 0 stay 0, and memory grows with the product of
            // both lengths.
            var lengths = new int[source.Length + 1, target.Length + 1];
            var directions = new LcsDirection[source.Length + 1, target.Length + 1];
            for (int i = 1; i <= source.Length; i++)
                for (int j = 1; j <= target.Length; j++)
                {
                    if (source[i - 1] == target[j - 1])
                    {
                        lengths[i, j] = lengths[i - 1, j - 1] + 1;
                        directions[i, j] = LcsDirection.NorthWest;
                    }
                    else if (lengths[i - 1, j] >= lengths[i, j - 1])
                    {
                        lengths[i, j] = lengths[i - 1, j];
                        directions[i, j] = LcsDirection.North;
                    }
                    else
                    {
                        lengths[i, j] = lengths[i, j - 1];
                        directions[i, j] = LcsDirection.West;
                    }
                }

            var result = new char[lengths[source.Length, target.Length]];
            // Walks back from the bottom-right cell, filling result from its end, and stops when k
            // reaches 0 because every char has been placed.
            for (int i = source.Length, j = target.Length, k = result.Length; k > 0;)
            {
                switch (directions[i, j])
                {
                    case LcsDirection.NorthWest: result[--k] = source[--i]; j--; break;
                    case LcsDirection.North: i--; break;
                    default: j--; break;
                }
            }
            return new string(result);
        }
    }
}
