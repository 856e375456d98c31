using System;
using System.Collections;
using System.Data;

namespace Klasses
{
	/// <summary>
	/// Routines for manipulating collections and arrays
	/// </summary>
	public static class CollectionRoutines
	{
		/// <summary>
		/// Determines the highest integer value in the specified series of integers.
		/// </summary>
		/// <param name="numbers">A series of integers</param>
		/// <returns>The highest value in the specified series of integers.</returns>
		public static int GetHighestInt(params int[] numbers)
		{
			//
			// Validate parameter(s).
			if (numbers == null)
			{
				throw new ArgumentNullException("numbers");
			}

			//
			// Determine the highest number specified.  If no numbers are specified,
			// the highest value is zero.
			//
			bool first = true;
			// Zero is returned only for an empty array; a single value is returned as it stands,
			// so {-5} gives -5.
			int highest = 0;
			foreach (int myInt in numbers)
			{
				if (first)
				{
					// The first element seeds the running maximum, so arrays holding only negative
					// numbers still give the right answer.
					highest = myInt;
					first = false;
				}
				else
				{
					if (myInt > highest)
					{
						highest = myInt;
					}
				}
			}

			//
			// Return results.
			//
			return highest;
		}

		/// <summary>
		/// Determines the lowest integer value in the specified series of integers.
		/// </summary>
		/// <param name="numbers">A series of integers</param>
		/// <returns>The lowest value in the specified series of integers.</returns>
		public static int GetLowestInt(params int[] numbers)
		{
			//
			// Validate parameter(s).
			if (numbers == null)
			{
				throw new ArgumentNullException("numbers");
			}

			//
			// Determine the lowest number specified.  If no numbers are specified,
			// the lowest value is zero.
			//
			bool first = true;
			// Zero is returned only for an empty array; {7, 3, 9} gives 3.
			int lowest = 0;
			foreach (int myInt in numbers)
			{
				if (first)
				{
					// The first element seeds the running minimum, so arrays holding only positive
					// numbers are not reported as zero.
					lowest = myInt;
					first = false;
				}
				else
				{
					if (myInt < lowest)
					{
						lowest = myInt;
					}
				}
			}

			//
			// Return results.
			//
			return lowest;
		}

		/// <summary>
		/// Converts a data row into a hashtable.
		/// </summary>
		public static Hashtable DataRowToHashtable(DataRow dr)
		{
			//
			// Create the result value.
			//
			Hashtable newHashtable = new Hashtable();

			//
			// Set hashtable items.
			//
			if (dr != null)
			{
				// A null row yields an empty hashtable rather than an exception. DBNull cells are
				// stored as DBNull, not as null.
				foreach (DataColumn dc in dr.Table.Columns)
				{
					newHashtable[dc.ColumnName] = dr[dc];
				}
			}

			//
			// Return results.
			//
			return newHashtable;
		}

		/// <summary>
		/// Returns the index of the first match, or -1 when there is none. When trimming, value
		/// must not be null, and the list must hold no null element.
		/// </summary>
		public static int GetIndexOfValue(string[] list, string value,
			bool trimBeforeComparing)
		{
			//
			// Validate parameters.
			//
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}

			//
			// Find the value in the specified list.
			//
			int index = -1;
			if (trimBeforeComparing)
			{
				// Both sides are trimmed, so " a " matches "a". Without trimming, the comparison
				// is exact and case-sensitive.
				value = value.Trim();
			}
			// The loop stops at the first match, so with duplicates the lowest index is returned.
			for (int i = 0; (i < list.Length && index < 0); i++)
			{
				if (trimBeforeComparing)
				{
					if (list[i].Trim().Equals(value))
					{
						index = i;
					}
				}
				else
				{
					if (list[i].Equals(value))
					{
						index = i;
					}
				}
			}

			//
			// Return results.
			//
			return index;
		}

		/// <summary>
		/// Determines whether the specified list contains the specified
		/// value.
		/// </summary>
		/// <param name="list">The list to be evaluated</param>
		/// <param name="value">The value to find</param>
		/// <returns>True if the specified list contains the specified value; otherwise false.
		/// </returns>
		public static bool ContainsValue(string[] list, string value)
		{
			//
			// Validate parameters.
			//
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}

			//
			// Evaluate the list
			//
			bool found = false;
			// Every element must be non-null, because Equals is called on the element itself. The
			// value may be null, which only gives false.
			for (int i = 0; (i < list.Length && !found); i++)
			{
				if (list[i].Equals(value))
				{
					found = true;
					break;
				}
			}

			//
			// Return results.
			//
			return found;
		}

		/// <summary>
		/// Determines whether a char appears within a char array.
		/// </summary>
		public static bool ContainsValue(char[] list, char value)
		{
			//
			// Validate parameters.
			//
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}

			//
			// Evaluate the list
			//
			bool found = false;
			// An empty array always gives false.
			for (int i = 0; (i < list.Length && !found); i++)
			{
				if (list[i].Equals(value))
				{
					found = true;
					break;
				}
			}

			//
			// Return results.
			//
			return found;
		}

		/// <summary>
		/// Converts a Hashtable into two arrays
		/// </summary>
		public static KeysAndValues HashtableToObjectArrays(Hashtable hashtable)
		{
			//
			// Validate parameters.
			//
			if (hashtable == null)
			{
				throw new ArgumentNullException("hashtable");
			}

			//
			// Create the arrays.
			//
			object[] keys = new object[hashtable.Count];
			// Both arrays have the same length and are filled in step, so keys[i] pairs with
			// values[i]. The order is whatever the enumerator gives.
			object[] values = new object[hashtable.Count];

			//
			// Iterate keys and value pairs.
			//
			IDictionaryEnumerator iDictionaryEnumerator =
				hashtable.GetEnumerator();
			int ctr = 0;
			while (iDictionaryEnumerator.MoveNext())
			{
				//
				// Get and store hashtable key and value pair.
				//
				keys[ctr] = iDictionaryEnumerator.Key;
				values[ctr] = iDictionaryEnumerator.Value;

				//
				// Increment counter.
				//
				ctr++;
			}

			//
			// Return results.
			//
			return new KeysAndValues(keys, values);
		}

		/// <summary>
		/// Determines whether ANY object in the collection is null.
		/// </summary>
		/// <param name="objects">A collection of objects</param>
		/// <returns>True if ANY object in the collection is null; otherwise false.
		/// </returns>
		public static bool AreAnyNull(params object[] objects)
		{
			//
			// Determine whether the collection contains a null.
			//
			bool nullCollection = false;
			// The objects array must not be null; an empty array gives false.
			for (int i = 0; (i < objects.Length && !nullCollection); i++)
			{
				if (objects[i] == null)
				{
					nullCollection = true;
				}
			}

			//
			// Return results.
			//
			return nullCollection;
		}

		/// <summary>
		/// Determines whether ANY string in the specified collection
		/// is NOT empty or null.
		/// </summary>
		/// <param name="strings">A collection of strings</param>
		/// <returns>True if ANY string in the collection is
		/// NOT empty or null; otherwise false.</returns>
		public static bool AreAnyNotEmptyOrNotNull(params string[] strings)
		{
			//
			// Determine whether the collection contains a non-empty string.
			//
			bool emptyOrNullCollection = false;
			// The strings array must not be null. The result is true as soon as one string is
			// neither null nor empty, and an empty array gives false.
			for (int i = 0; (i < strings.Length && !emptyOrNullCollection); i++)
			{
				if (!String.IsNullOrEmpty(strings[i]))
				{
					emptyOrNullCollection = true;
				}
			}

			//
			// Return results.
			//
			return emptyOrNullCollection;
		}
	}
}
