/*
 * Counts whole days since DateTime's zero point, ignoring time of day, so two results differ by
 * the days between their dates; also truncates text to a maximum length.
 */
using System;

namespace Utils
{
    public static class Common
    {
        public static int DayInt(DateTime date)
        {
            return (int)(date.Date.Ticks / TimeSpan.TicksPerDay);
        }

        public static int DayInt()
        {
            return DayInt(DateTime.Now);
        }

        public static string RemoveSafely(string text, int maxLength)
        {
            return text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }
}
