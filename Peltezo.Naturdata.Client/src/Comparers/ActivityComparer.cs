/*
 * Orders ActivityItemModel rows by one named column in the chosen direction, for use as a sort
 * comparer for lists. The untyped Compare casts both arguments and hands them to the typed
 * Compare. The typed one ranks null items first, then switches on the column name to compare
 * strings, dates or integers. Each result is multiplied by the direction sign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Peltezo.Naturdata.Domain.Models;

namespace Peltezo.Naturdata.Client.Comparers
{
	/// <summary>
	/// The default classes implementations using <see cref="IComparable"/> does not compare nullable columns of the <see cref="ActivityItemModel"/> class.
	/// Therefore we need implement a new comparer that takes into account the null columns.
	/// The <see cref="ActivityComparer"/> has been based on this thread http://stackoverflow.com/questions/6592226/icomparer-implementation-to-sort-a-listview-column-in-this-way
	/// </summary>
	public class ActivityComparer : IComparer, IComparer<ActivityItemModel>
	{
		private readonly ListSortDirection _sortDirection;
		private readonly string _column;

		public ActivityComparer(string column, ListSortDirection sortDirection)
		{
			_column = column;
			_sortDirection = sortDirection;
		}

		public int Compare(ActivityItemModel x, ActivityItemModel y)
		{
			// The multiplier is 1 for ascending and -1 for descending. Every branch result is
			// scaled by it, so one code path serves both directions.
			var multiplier = _sortDirection == ListSortDirection.Ascending ? 1 : -1;
			if (x == null && y == null)
			{
				return 0;
			}

			if (x == null)
			{
				// A null item ranks before a non-null one when ascending and after it when
				// descending. For example, descending gives -1 * -1 = 1, so x sorts after y.
				return -1*multiplier;
			}

			if (y == null)
			{
				return multiplier;
			}

			// This is a reference check: the same instance compares equal without reading any
			// columns.
			if (x == y)
			{
				return 0;
			}

			switch (_column)
			{
				case "ParentProgramName":
					// String.Compare without a StringComparison argument uses the current
					// culture's rules.
					return String.Compare(x.ParentProgramName, y.ParentProgramName) * multiplier;
				case "ProgramName":
					return String.Compare(x.ProgramName, y.ProgramName) * multiplier;
				case "AuthorityName":
					return String.Compare(x.AuthorityName, y.AuthorityName) * multiplier;
				case "StartDate":
					return DateTime.Compare(x.StartDate, y.StartDate) * multiplier;
				case "LocationName":
					return String.Compare(x.LocationName, y.LocationName) * multiplier;
				case "InventorNames":
					// Null name lists follow the same ordering as null items: first when
					// ascending, last when descending.
					if (x.InventorNames == null && y.InventorNames == null)
					{
						return 0;
					}

					if (x.InventorNames == null)
					{
						return -1*multiplier;
					}

					if (y.InventorNames == null)
					{
						return multiplier;
					}

					return String.Compare(x.InventorNames, y.InventorNames) * multiplier;
				case "NumberOfDocuments":
					// Integer columns go through CompareIdentifier, which clamps the result to -1,
					// 0 or 1 before the direction sign is applied.
					return CompareIdentifier(x.NumberOfDocuments, y.NumberOfDocuments) * multiplier;
				case "StatusName":
					return String.Compare(x.StatusName, y.StatusName) * multiplier;
				case "ActivityId":
					return CompareIdentifier(x.ActivityId, y.ActivityId) * multiplier;
				case "SpeciesNames":
					if (x.SpeciesNames == null && y.SpeciesNames == null)
					{
						return 0;
					}

					if (x.SpeciesNames == null)
					{
						return -1*multiplier;
					}

					if (y.SpeciesNames == null)
					{
						return multiplier;
					}

					return String.Compare(x.SpeciesNames, y.SpeciesNames) * multiplier;
				case "NatureTypeNames":
					if (x.NatureTypeNames == null && y.NatureTypeNames == null)
					{
						return 0;
					}

					if (x.NatureTypeNames == null)
					{
						return -1*multiplier;
					}

					if (y.NatureTypeNames == null)
					{
						return multiplier;
					}

					return String.Compare(x.NatureTypeNames, y.NatureTypeNames) * multiplier;
				default:
					// An unknown column name makes all rows compare equal.
					return 0;
			}
		}

		private int CompareIdentifier(int x, int y)
		{
			return Math.Sign(x.CompareTo(y));
		}

		public int Compare(object x, object y)
		{
			// Arguments that are not ActivityItemModel become null here. Two such arguments
			// therefore compare as equal.
			return Compare(x as ActivityItemModel, y as ActivityItemModel);
		}
	}
}
