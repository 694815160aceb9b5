using System;

namespace MyPay.Common.Model.SmartTimesheet
{
    /// <summary>
    /// This is the period a timesheet summary covers, and how it is shown.
    /// </summary>
    [Serializable]
    public class TimesheetSummaryInfo
    {
        /// <summary>
        /// The numeric values are sent as the frequency, so they must not be renumbered.
        /// </summary>
        public enum DisplayFrequencyType
        {
            Weekly = 1,
            WeeklyUnApproved = 2,
            Daily = 3,
            DailyUnApproved = 4
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal TotalHours { get; set; }

        public static bool IsWeeklyDisplayFrequency(DisplayFrequencyType frequencyType)
        {
            return frequencyType == DisplayFrequencyType.Weekly || frequencyType == DisplayFrequencyType.WeeklyUnApproved;
        }
    }
}
