using System;

namespace MyPay.Common.Model.Dashboard
{
    /// <summary>
    /// Action category.
    /// </summary>
    [Serializable]
    public enum ActionCategory
    {
        /// <summary>
        /// Numbering starts at 1, so the default value zero matches no named category.
        /// </summary>
        PendingLeaveRequest = 1
    }
}
