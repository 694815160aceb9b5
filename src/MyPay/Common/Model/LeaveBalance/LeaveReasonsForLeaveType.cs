using System;
using System.Collections.Generic;

namespace MyPay.Common.Model.LeaveBalance
{
    /// <summary>
    /// These are the reasons that may be given for a leave type.
    /// </summary>
    [Serializable]
    public class LeaveReasonsForLeaveType
    {
        public int LeaveTypeId { get; set; }
        public IList<string> Reasons { get; set; }
    }
}
