/*
 * Pairs a work-pattern flag with the list of per-leave-type summaries.
 */
using System.Collections.Generic;
using MyPay.Common.Model.LeaveBalance;

namespace MyPay.Common.Model.Summary
{
    public class LeaveSummaryInfo
    {
        public bool HasWorkPattern { get; set; }
        public IList<LeaveTypeSummary> LeaveSummaries { get; set; }
    }
}
