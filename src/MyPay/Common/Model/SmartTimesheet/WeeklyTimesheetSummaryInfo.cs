using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.SmartTimesheet
{
    /// <summary>
    /// This is a weekly timesheet summary with the hours of each day of the week.
    /// </summary>
    [Serializable]
    public class WeeklyTimesheetSummaryInfo : TimesheetSummaryInfo
    {
        public IList<decimal> DailyHours { get; set; }
    }
}
