using System;

namespace MyPay.Common.Model.LeaveBalance
{
    /// <summary>
    /// These are the hours the employee's work pattern holds for one day.
    /// </summary>
    [Serializable]
    public class WorkPatternByDay
    {
        public DateTime Date { get; set; }
        public decimal Hours { get; set; }
    }
}
