/*
 * LINQ helpers that .NET Framework 4.8 lacks.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// The items in order, keeping only the first item for each key.
		/// </summary>
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			var seen = new HashSet<TKey>();
			foreach (var item in source)
			{
				if (seen.Add(keySelector(item)))
				{
					yield return item;
				}
			}
		}
	}
}
