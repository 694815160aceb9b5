/*
 * Bundles leave type summaries, a header leave type id and next pay date details into one object.
 */
using System.Collections.Generic;
using MyPay.Common.Model.LeaveBalance;

namespace MyPay.Common.Model.Summary
{
    public class SummaryInfo
    {
        public int HeaderLeaveTypeId { get; set; }
        public IList<LeaveTypeSummary> LeaveSummaries { get; set; }
        public NextPayDateInfo NextPayDateInfo { get; set; }
    }
}
