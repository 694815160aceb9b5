namespace MyPay.AndroidApp.Controls.TimeSheet
{
    /// <summary>
    /// Summary status of a reportee's timesheet row (Row.Status). Constants rather than an enum,
    /// because the code compares them directly with the int status.
    /// </summary>
    public static class TimesheetStatus
    {
        public const int Submitted = 1;

        /// <summary>
        /// Some entries are not submitted yet; approving sends them with the approval.
        /// </summary>
        public const int Draft = 2;

        /// <summary>
        /// Every entry is approved.
        /// </summary>
        public const int DailyApproved = 3;

        /// <summary>
        /// The approved state as the list colours it.
        /// </summary>
        public const int Confirmed = DailyApproved;

        /// <summary>
        /// Submitted, with comments on some entries.
        /// </summary>
        public const int HasNote = 4;
    }
}
