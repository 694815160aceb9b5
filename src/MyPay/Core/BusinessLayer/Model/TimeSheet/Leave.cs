/*
 * Serializable leave on one day, giving both hours and days with the type name; the employee id is
 * a string here.
 */
using System;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class Leave
    {
        public DateTime Day { get; set; }
        public decimal LeaveHours { get; set; }
        public decimal LeaveDays { get; set; }
        public string LeaveTypeName { get; set; }
        public string EmployeeId { get; set; }
    }
}
