/*
 * Gives the first and last day of a date's month, at midnight, since the time of day is dropped.
 */
using System;

namespace MyPay.AndroidApp.Helper
{
    public static class DateTimeHelper
    {
        public static DateTime GetStartOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetEndOfMonth(DateTime date)
        {
            // The last day is day 1 of the next month less one day, so month lengths and leap
            // years come from DateTime.
            DateTime startOfMonth = new DateTime(date.Year, date.Month, 1);
            startOfMonth = startOfMonth.AddMonths(1);
            return startOfMonth.AddDays(-1);
        }
    }
}
