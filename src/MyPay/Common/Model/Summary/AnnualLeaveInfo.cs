/*
 * Serializable annual leave snapshot: balance, entitlement and effective date in one unit, plus
 * the balance in an alternative unit that is shown only under set conditions.
 */
using System;
using MyPay.Common.Model.LeaveBalance;

namespace MyPay.Common.Model.Summary
{
    [Serializable]
    public class AnnualLeaveInfo
    {
        public decimal Balance { get; set; }
        public DateTime EffectiveDate { get; set; }
        public decimal Entitlement { get; set; }
        public string Unit { get; set; }
        public decimal BalanceInAlternativeUnit { get; set; }
        public string AlternativeUnit { get; set; }

        /// <summary>
        /// Returns text only when Unit is exactly "Weeks" (case-sensitive), the alternative balance
        /// is non-zero and AlternativeUnit is not empty; otherwise it returns empty text. A balance
        /// of 1234.5 with unit "Days" gives "(1,234.50 Days)" under comma-grouping cultures. A null
        /// Unit throws, and a null AlternativeUnit throws once the first two checks pass.
        /// </summary>
        public string GetBalanceInAlternativeUnitText()
        {
            return Unit.Equals("Weeks") && BalanceInAlternativeUnit != decimal.Zero && !AlternativeUnit.Equals(string.Empty) ? $"({BalanceInAlternativeUnit.ToString("#,##0.00")} {AlternativeUnit})" : string.Empty;
        }
    }
}
