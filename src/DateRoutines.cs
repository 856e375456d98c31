/*
 * Tests for Monday-to-Friday days and moves dates forward by such days.
 */
using System;

namespace Klasses {
    public static class DateRoutines {
        public static bool IsWeekDay(DayOfWeek dayOfWeek)
        {
            return (dayOfWeek == DayOfWeek.Monday ||
                dayOfWeek == DayOfWeek.Tuesday ||
                dayOfWeek == DayOfWeek.Wednesday ||
                dayOfWeek == DayOfWeek.Thursday ||
                dayOfWeek == DayOfWeek.Friday);
        }
        /// <summary>
        /// Steps one day at a time, counting weekdays only: Friday plus 1 yields Monday; zero or
        /// negative days return the date unchanged.
        /// </summary>
        public static DateTime AddBusinessDays(DateTime date, int days)
        {
            while (days > 0)
            {
                date = date.AddDays(1);
                if (IsWeekDay(date.DayOfWeek))
                    days -= 1;
            }
            return (date);
        }
    }
}
