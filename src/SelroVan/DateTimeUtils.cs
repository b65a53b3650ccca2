/*
 * Converts dates to and from fixed invariant-culture text formats, and counts whole UTC days and
 * milliseconds from the start of year 0001 using DateTime ticks. GetDayFrom0001YearUTC and
 * DayToDateUTC are inverses at midnight UTC.
 */
using System;
using System.Globalization;

namespace SelroVan
{
    public static class DateTimeUtils
    {
        public const long TICKS_IN_MILLIS = 10000;
        public const long MILLISECONDS_IN_DAY = 86400000;

        private static String FORMAT_YYYY_MM_DD = "yyyy-MM-dd";
        private static String FORMAT_YYYY_MM_DD_HH_MM_SS = "yyyy-MM-dd HH:mm:ss";
        private static CultureInfo INVARIANT_CULTURE = CultureInfo.InvariantCulture;

        /// <summary>
        /// Retrieves the a date in the format of (year - month - day).
        /// </summary>
        /// <param name="date">Full DateTime date</param>
        /// <returns>The date</returns>
        public static String ToYYYYMMDD(DateTime date)
        {
            return date.ToString(FORMAT_YYYY_MM_DD, INVARIANT_CULTURE);
        }

        public static String ToYYYYMMDD_HHMMSS(DateTime date)
        {
            return date.ToString(FORMAT_YYYY_MM_DD_HH_MM_SS, INVARIANT_CULTURE);
        }

        public static DateTime FromYYYMMDD(String dateTimeStr)
        {
            // ParseExact throws FormatException unless the text matches the pattern exactly.
            return DateTime.ParseExact(dateTimeStr, FORMAT_YYYY_MM_DD, INVARIANT_CULTURE);
        }

        public static DateTime FromYYYYMMDD_UTC(String dateTimeStr)
        {
            DateTime dateTime = FromYYYMMDD(dateTimeStr);
            // SpecifyKind only relabels the value as UTC and does not shift the clock time.
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return dateTime;
        }

        public static DateTime FromYYYMMDD_hhmmss(String dateTimeStr)
        {
            return DateTime.ParseExact(dateTimeStr, FORMAT_YYYY_MM_DD_HH_MM_SS, INVARIANT_CULTURE);
        }

        public static long GetDayFrom0001YearUTC(DateTime date)
        {
            // One tick is 100 nanoseconds, so dividing by 10000 gives milliseconds and then
            // dividing by a day's milliseconds gives whole days. Unspecified kinds are treated as
            // local time by ToUniversalTime.
            long ticks = date.ToUniversalTime().Ticks;
            long ticksFrom0001Year = ticks / TICKS_IN_MILLIS;
            long dayFrom0001Year = ticksFrom0001Year / MILLISECONDS_IN_DAY;
            return dayFrom0001Year;
        }

        public static long GetNowDayFrom0001YearUTC()
        {
            return GetDayFrom0001YearUTC(DateTime.Now);
        }

        public static DateTime MakeUTC(int year, int month, int day, int hours, int minutes, int seconds)
        {
            // Invalid parts, such as month 13, throw ArgumentOutOfRangeException before the value
            // is marked as UTC.
            DateTime result = new DateTime(year, month, day, hours, minutes, seconds);
            result = DateTime.SpecifyKind(result, DateTimeKind.Utc);
            return result;
        }

        public static DateTime DayToDateUTC(long dayFrom0001Year)
        {
            long time = TICKS_IN_MILLIS * MILLISECONDS_IN_DAY * dayFrom0001Year;
            return new DateTime(time, DateTimeKind.Utc);
        }

        /// <summary>
        /// Returns the current UTC time in milliseconds
        /// </summary>
        /// <returns></returns>
        public static long CurrentTimeInMillisUTC()
        {
            return DateTime.UtcNow.Ticks / TICKS_IN_MILLIS;
        }

        public static long TimeTillNextDayUTC()
        {
            long now = CurrentTimeInMillisUTC();
            // Rounds down to the start of the current UTC day and adds one day. For example, if
            // now is 129600000 ms (1.5 days), the next day starts at 172800000 ms, so the method
            // returns 43200000 ms.
            long timeTillNextDay = ((now / MILLISECONDS_IN_DAY) + 1) * MILLISECONDS_IN_DAY;
            return timeTillNextDay - now;
        }

    }
}
