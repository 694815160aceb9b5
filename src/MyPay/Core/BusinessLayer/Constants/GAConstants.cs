/*
 * Named text constants for analytics: fixed label strings for navigation-drawer taps, deep links,
 * and leave and timesheet actions, plus the tracking id. The labels are const, so the compiler
 * copies their text into each place that reads them. Changing a label therefore needs those
 * callers rebuilt.
 */
namespace MyPay.Core.BusinessLayer.Constants
{
    public static class GAConstants
    {
        public const string AddNewLeaveLabel = "Add New Leave";
        public const string MyLeaveNavDrawerLabel = "My Leave Navigation Drawer";
        public const string PayslipNavDrawerLabel = "Payslip Navigation Drawer";
        public const string ApproveLeaveNavDrawerLabel = "Approve Leave Navigation Drawer";
        public const string NewLeaveLabel = "New Leave";
        public const string ApproveLeaveDeepLinkLabel = "Approve Leave Deep Link";
        public const string MyLeaveDeepLinkLabel = "My Leave Deep Link";
        public const string PayslipDeepLinkLabel = "Payslip Deep Link";
        public const string NotificationsDeepLinkLabel = "Notification Deep Link";
        public const string ShareLeaveRequestLabel = "Share Leave Request";
        public const string ChangeRequestPayrollSetupLabel = "Change Request PayrollSetup";
        public const string MyTimesheetNavDrawerLabel = "My Timesheet Navigation Drawer";
        public const string ApproveTimesheetNavDrawerLabel = "Approve Timesheet Navigation Drawer";
        public const string ApproveTimesheetLabel = "Approve Timesheet";
        public const string ApproveAllTimesheetLabel = "Approve All Timesheets";
        public const string SubmitTimesheetLabel = "Submit Timesheet";
        public const string SendEmailNotifyTimesheetLabel = "Send Email To Notify Timesheets";
        /// <summary>
        /// Unlike the labels this is a static field rather than a const, so it is read when the
        /// program runs and can be assigned before tracking starts.
        /// </summary>
        public static string GATrackingId = "UA-XXXXXXXX-X";
    }
}
