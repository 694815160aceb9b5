using System;

namespace MyPay.Common.Model.LeaveBalance
{
    /// <summary>
    /// These are the hours of a standard working week for the employee.
    /// </summary>
    [Serializable]
    public class StandardHoursPerWeek
    {
        public decimal Hours { get; set; }
    }
}
