/*
 * Adds an integer id and an array of job cost box display names to the base timesheet entry.
 */
using System;

namespace MyPay.Common.Model.SmartTimesheet
{
    [Serializable]
    public class DailyTimeSheetInfo : BaseSmartTimesheetEntry
    {
        public int Id { get; set; }
        public string[] JobCostBoxDisplayName { get; set; }
    }
}
