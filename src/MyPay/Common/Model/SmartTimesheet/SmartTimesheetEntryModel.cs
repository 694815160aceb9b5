using System;

namespace MyPay.Common.Model.SmartTimesheet
{
    /// <summary>
    /// This is one timesheet entry as it is created or changed, with the job cost box it is booked
    /// to.
    /// </summary>
    [Serializable]
    public class SmartTimesheetEntryModel : BaseSmartTimesheetEntry
    {
        public int Id { get; set; }
        public int JobCostBoxId { get; set; }
        public string Note { get; set; }
    }
}
