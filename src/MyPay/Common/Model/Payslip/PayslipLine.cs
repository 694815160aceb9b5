using System;

namespace MyPay.Common.Model.Payslip
{
    /// <summary>
    /// This is one pay component of a payslip.
    /// </summary>
    [Serializable]
    public class PayslipLine
    {
        public string ComponentName { get; set; }
        public ComponentCategoryGroup Category { get; set; }
        public decimal ComponentAmount { get; set; }
    }
}
