using MyPay.Common.Model.HR;

namespace MyPay.Common.Model.LeaveRequest
{
    /// <summary> 
    /// Enumerator class for Leave Status
    /// </summary>
    public enum LeaveStatus
    {
        /// <summary>
        /// No explicit values, so Pending is zero and the default. Reordering the members changes
        /// their numbers.
        /// </summary>
        Pending,
        Approved,
        Withdrawn
    }
}
