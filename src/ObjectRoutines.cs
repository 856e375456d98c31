using System;

namespace Klasses
{
	/// <summary>
	/// A set of routines to handle with obects
	/// </summary>
	public static class ObjectRoutines
    {
        #region Utility Routines

        /// <summary>
        /// Checks if an object is null or Convert.IsDBNull
        /// </summary>
        /// <param name="value">Value to Check</param>
        public static bool IsNull(object value)
        {
            return IsNull(value, true);
        }

        /// <summary>
        /// Checks if an object is null or Convert.IsDBNull
        /// </summary>
        /// <param name="value">Value to Check</param>
        /// <param name="dbNullIsNull">Should DBNull be considered null</param>
        public static bool IsNull(object value, bool dbNullIsNull)
        {
            // With dbNullIsNull false, DBNull.Value counts as a value, so IsNull returns false for
            // it.
            return value == null || (dbNullIsNull && Convert.IsDBNull(value));
        }

        /// <summary>
        /// Checks if two objects are equal (in a nullsafe fashion. Can't call .Equals() on a null object)
        /// </summary>
        /// <param name="object1">First object to compare</param>
        /// <param name="object2">Second object to compare</param>
        public static bool EqualsPossibleNull(object object1, object object2)
        {
            var retVal = false;

            // Two nulls count as equal, and a null never equals a non-null; otherwise the first
            // object's Equals decides, so the result can depend on argument order.
            if (object1 == null)
            {
                if (object2 == null)
                    retVal = true;
            }
            else
            {
                if (object2 != null)
                    retVal = object1.Equals(object2);
            }

            return retVal;
        }

        /// <summary>
        /// Determines is any of an array of objects has a value
        /// </summary>
        /// <param name="objects">Objects array to check</param>
        /// <returns>True if any have values, false if none do.</returns>
        public static bool DoAnyHaveValue(params object[] objects)
        {
            var retVal = false;

            // Every element is checked even after a match; an empty array returns false, and a
            // null array throws.
            foreach (var o in objects)
            {
                if (HasValue(o)) retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Determines if an object has a value
        /// </summary>
        /// <param name="o">Object to check</param>
        public static bool HasValue(object o)
        {
            var retVal = false;

            // Null and DBNull never have a value. A type not listed below, such as DateTime or
            // Double, also returns false even when set.
            if (o != null && !(Convert.IsDBNull(o)))
            {
                if (o is Boolean)
                {
                    // False counts as no value, so a Boolean only counts when it is true.
                    retVal = (bool)o;
                }
                else if (o is String)
                {
                    // Whitespace-only strings count as empty, so "  " returns false.
                    retVal = (((string)o).Trim().Length > 0);
                }
                else if (o is Int32)
                {
                    // Zero counts as no value for Int32 and Decimal alike.
                    retVal = ((int)o != 0);
                }
                else if (o is Decimal)
                {
                    retVal = ((decimal)o != 0);
                }
            }

            return retVal;
        }

        #endregion Utility Routines
    }
}
