using System;

namespace MyPay.Common.Model.LeaveBalance
{
    /// <summary>
    /// This is one leave type with the employee's balance in it. Balance is what stands now, and
    /// PendingAmount is what pending requests will take from it.
    /// </summary>
    [Serializable]
    public class LeaveTypeSummary
    {
        public int LeaveTypeId { get; set; }
        public string Name { get; set; }
        public decimal Balance { get; set; }
        public decimal PendingAmount { get; set; }
        public string Unit { get; set; }

        /// <summary>
        /// Shows the balance with at most two decimals and its unit, e.g. "12.5 Days". With
        /// includePending the pending amount is taken off first.
        /// </summary>
        public string GetBalanceDisplayText(bool includePending)
        {
            var balance = includePending ? Balance - PendingAmount : Balance;
            return $"{balance.ToString("#,##0.##")} {Unit}";
        }
    }
}
