/*
 * Extends TimesheetSummaryInfo with a list of daily timesheet entries.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.SmartTimesheet
{
    [Serializable]
    public class DailyTimesheetSummaryInfo : TimesheetSummaryInfo
    {
        public IList<DailyTimeSheetInfo> DailyTimeSheetInfos { get; set; }
    }
}
