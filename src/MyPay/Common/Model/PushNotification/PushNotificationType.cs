/*
 * Numbers the kinds of push notification, from payslips through leave, proxy and timesheet events
 * to two-factor requests.
 */
namespace MyPay.Common.Model.PushNotification
{
    /// <summary>
    /// Push notification type.
    /// </summary>
    public enum PushNotificationType
    {
        Payslip = 0,
        PendingLeave = 1,
        ApprovedLeave = 2,
        EmployeeUpdateLeave = 3,
        ApproverUpdateLeave = 4,
        EmployeeWithdrawLeave = 5,
        ApproverWithdrawLeave = 6,
        AssignedAsProxy = 7,
        EmployeeSubmitTimesheet = 8,
        EmployeeReSubmitTimesheet = 9,
        ManagerEditedOrApprovedTimesheet = 10,
        ManagerApproveTimesheetReminder = 11,
        EmployeeEnterTimesheetReminder = 12,
        /// <summary>
        /// None sits at 13 among real types, so every existing number must stay fixed.
        /// </summary>
        None = 13,
        TwoFactorAuthenticationRequest = 14
    }
}
