/*
 * Serializable base for timesheet entries: a date, start and end times, decimal hours, a status
 * and a byte-array version. Hours is stored on its own and is not computed from the two times.
 */
using System;

namespace MyPay.Common.Model.SmartTimesheet
{
    [Serializable]
    public class BaseSmartTimesheetEntry
    {
        /// <summary>
        /// Values start at 1, so a default Status of 0 matches no named member.
        /// </summary>
        public enum EntryStatus
        {
            Open = 1,
            Submitted = 2,
            Approved = 3
        }

        public DateTime Date { get; set; }
        public TimeSpan EndTime { get; set; }
        public decimal Hours { get; set; }
        public TimeSpan StartTime { get; set; }
        public EntryStatus Status { get; set; }
        public byte[] Version { get; set; }
    }
}
