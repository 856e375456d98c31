using System;

namespace Klasses
{
    /// <summary>
    /// Static helpers for maxima, whole-number percentages, lenient int parsing and zero-based page
    /// numbers.
    /// </summary>
    public static class NumberRoutines
    {
        /// <overloads>Returns the largest value out of the set given</overloads>
        /// <summary>
        /// Gets the highest float from the set given.
        /// </summary>
        /// <param name="values">The values to test.</param>
        /// <returns>The largest value out of the set given.</returns>
        public static float Max(params float[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // Seeding with float.MinValue means an empty array returns float.MinValue rather than
            // throwing. A NaN anywhere in the set makes the result NaN, because Math.Max
            // propagates it.
            float max = float.MinValue;
            foreach (float val in values)
            {
                max = Math.Max(max, val);
            }
            return max;
        }

        /// <summary>
        /// Gets the highest int from the set given.
        /// </summary>
        /// <param name="values">The values to test.</param>
        /// <returns>The largest value out of the set given.</returns>
        public static int Max(params int[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // An empty array returns int.MinValue.
            int max = int.MinValue;
            foreach (int val in values)
            {
                max = Math.Max(max, val);
            }
            return max;
        }

        /// <summary>
        /// Gets the highest double from the set given.
        /// </summary>
        /// <param name="values">The values to test.</param>
        /// <returns>The largest value out of the set given.</returns>
        public static double Max(params double[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // An empty array returns double.MinValue, and a NaN in the set makes the result NaN.
            double max = double.MinValue;
            foreach (double val in values)
            {
                max = Math.Max(max, val);
            }
            return max;
        }

        /// <overloads>Gets a percentage (0-100) representation of the first
        /// parameter as a percent of the second parameter.</overloads>
        /// <summary>
        /// Gets a percentage (0-100) representation of the first
        /// parameter as a percent of the second parameter.
        /// </summary>
        /// <param name="progress">Some number, of type int, that is typically between 0 and the third parameter.</param>
        /// <param name="total">The total denominator.</param>
        /// <returns>Depends on the values given, but typically between 0 and 100.</returns>
        public static int Percent(int progress, int total)
        {
            int percentComplete = 0;
            // A zero or negative total returns 0 instead of dividing by zero. The result is not
            // clamped, so progress above total gives more than 100 and negative progress gives a
            // negative value.
            if (total > 0)
            {
                // Doubles avoid integer division. The cast truncates toward zero, so 1 of 3 gives
                // 33 and 2 of 3 gives 66.
                percentComplete = (int)((double)progress / total * 100);
            }
            return percentComplete;
        }

        /// <summary>
        /// Gets a percentage (0-100) representation of the first
        /// parameter as a percent of the second parameter.
        /// </summary>
        /// <param name="progress">Some number, of type int, that is typically between 0 and the third parameter.</param>
        /// <param name="total">The total denominator.</param>
        /// <returns>Depends on the values given, but typically between 0 and 100.</returns>
        public static int Percent(long progress, long total)
        {
            int percentComplete = 0;
            if (total > 0)
            {
                // Same rule as the int overload: 999 of 1000 gives 99, never rounded up to 100.
                percentComplete = (int)((double)progress / total * 100);
            }
            return percentComplete;
        }
       
       /// <summary>
       /// Converts the supplied value to an int and returns it if it exists, otherwise returns
       /// default value.
       /// </summary>
       /// <param name="value">Value to convert/verify</param>
       /// <param name="defaultValue">The value to return if the supplied cannot be converted to an int!</param>
       /// <returns></returns>
        public static int ParseInt(string value, int defaultValue)
        {
            int result = defaultValue;
            if (value != null)
            {
                // TryParse sets result to 0 on failure, so the default has to be restored below. A
                // null value skips parsing and returns the default.
                bool success = int.TryParse(value, out result);
                if (!success)
                {
                    result = defaultValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Calculates the current page that the given record index belongs to based
        /// on the supplied page size!
        /// </summary>
        /// <param name="recordIndex">The index of the record to find the current page for</param>
        /// <param name="pageSize">The size of a page</param>
        /// <returns>The current page</returns>
        /// <exception cref="ArgumentOutOfRangeException">Throw when either the record index is less than zero or the page size
        /// is less than or equal to zero</exception>
        public static int  CalculateCurrentPage(int recordIndex, int pageSize)
        {
            if (pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }

            if (recordIndex < 0)
            {
                throw new ArgumentOutOfRangeException("recordIndex");
            }

            // Pages are zero-based. With a page size of 10, indexes 0-9 are page 0 and index 25 is
            // page 2.
            return recordIndex / pageSize;
        }
    }
}
