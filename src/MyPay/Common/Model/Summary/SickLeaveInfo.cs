/*
 * Serializable sick leave record: leave type, effective date, unit and the amount taken, held in
 * both days and hours.
 */
using System;
using MyPay.Common.Model.LeaveBalance;

namespace MyPay.Common.Model.Summary
{
    [Serializable]
    public class SickLeaveInfo
    {
        public DateTime EffectiveDate { get; set; }
        public string LeaveType { get; set; }
        public decimal TakenInDays { get; set; }        
        public decimal TakenInHours { get; set; }
        public string Unit { get; set; }

    }
}
