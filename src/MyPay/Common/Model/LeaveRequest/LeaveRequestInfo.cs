using System;
using MyPay.Common.Model.LeaveBalance;

namespace MyPay.Common.Model.LeaveRequest
{
    /// <summary>
    /// This is one leave request as a list shows it. Status holds a LeaveStatus name. Where the
    /// server could work out the balance the leave type will hold at the start of the leave,
    /// HasProjectedLeaveBalance is set and ProjectedBalance holds it, before this leave is taken.
    /// </summary>
    [Serializable]
    public class LeaveRequestInfo
    {
        public int Id { get; set; }
        public LeaveTypeSummary LeaveTypeSummary { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Unit { get; set; }
        public decimal LeaveDays { get; set; }
        public decimal AmountTaken { get; set; }
        public string Comment { get; set; }
        public string Reason { get; set; }
        public bool HasProjectedLeaveBalance { get; set; }
        public decimal ProjectedBalance { get; set; }
        public bool HasLeaveDocument { get; set; }
        public int DocumentId { get; set; }

        /// <summary>
        /// The projected balance less this leave, in the leave's own unit: days where Unit is
        /// "Days", else the amount taken. Below zero the leave would overdraw the balance.
        /// </summary>
        public decimal GetProjectedBalanceReducedByLeaveTaken()
        {
            return ProjectedBalance - (Unit == "Days" ? LeaveDays : AmountTaken);
        }

        /// <summary>
        /// The projected balance with at most two decimals and the unit, e.g. "3.5 Days".
        /// </summary>
        public string GetProjectedBalanceDisplayText()
        {
            return $"{ProjectedBalance.ToString("#,##0.##")} {Unit}";
        }
    }
}
