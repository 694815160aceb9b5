using System;

namespace MyPay.Common.Model.LeaveBalance
{
    /// <summary>
    /// This is the balance a leave type is projected to hold on a date.
    /// </summary>
    [Serializable]
    public class AccruedLeave
    {
        public int LeaveTypeId { get; set; }
        public decimal Balance { get; set; }
        public string Unit { get; set; }
    }
}
