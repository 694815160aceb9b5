using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.Payslip
{
    /// <summary>
    /// This is one payslip: paid on DCDate for the period ending PEDate. IsLatest and IsLast mark
    /// the newest and the oldest payslip, and Lines is null where there is none.
    /// </summary>
    [Serializable]
    public class EmployeePayslip
    {
        public int PayPacketId { get; set; }
        public DateTime DCDate { get; set; }
        public DateTime PEDate { get; set; }
        public bool IsLatest { get; set; }
        public bool IsLast { get; set; }
        public IList<PayslipLine> Lines { get; set; }
    }
}
