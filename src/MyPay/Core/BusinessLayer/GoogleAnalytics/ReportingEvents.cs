using MyPay.Core.BusinessLayer.GoogleAnalytics;

namespace MyPay.Core.BusinessLayer.GoogleAnalytics
{ 
    /// <summary>
    /// Enum of event categories
    /// </summary>
    public enum GAEventCategory
    {
        /// <summary>
        /// Leave requests
        /// </summary>
        LeaveRequest,

        /// <summary>
        /// My leave
        /// </summary>
        MyLeave,

        /// <summary>
        /// Leave approval
        /// </summary>
        ApproveLeave,

        /// <summary>
        /// Payslip
        /// </summary>
        Payslip,

        /// <summary>
        /// Balances
        /// </summary>
        Balances,

        /// <summary>
        /// Share leave request
        /// </summary>
        ShareLeaveRequest,

        /// <summary>
        /// Payroll setup
        /// </summary>
        PayrollSetup,

        /// <summary>
        /// My timesheet
        /// </summary>
        MyTimesheet,

        /// <summary>
        /// Approve timesheet
        /// </summary>
        ApproveTimesheet,

        /// <summary>
        /// Notification
        /// </summary>
        Notification
    }

    /// <summary>
    /// Enum of actions
    /// </summary>
    public enum GAEventAction
    {
        /// <summary>
        /// Save action
        /// </summary>
        Save,

        /// <summary>
        /// Add action
        /// </summary>
        Add,

        /// <summary>
        /// Approve leave action
        /// </summary>
        ApproveLeave,

        /// <summary>
        /// Withdraw leave action
        /// </summary>
        WithdrawLeave,

        /// <summary>
        /// Click action
        /// </summary>
        Click,

        /// <summary>
        /// All members take implicit numbers, so inserting one above this point shifts every later
        /// value.
        /// </summary>
        DeepLink,
        
        SubmitTimesheet,
        
        ApproveAllTimesheets,
        
        ApproveTimsheet,
        
        /// <summary>
        /// Last member, so new actions appended after it leave the existing numbers unchanged.
        /// </summary>
        SendEmailNotifyTimesheets 
    }
}
