/*
 * Holds the string keys that screens use to pass values to each other through bundles and intent
 * extras. For example, the profile screen puts a template id, a person id and a reportee name into
 * an intent under these keys before it starts the reportee activity. A sender and a receiver match
 * only when both use the same string value, so the values decide which entry is read, not the
 * constant names.
 */
namespace MyPay.AndroidApp.Fragments
{
    public class MyPayArgument
    {
        public const string SetupPin = "SetupPin";
        /// <summary>
        /// Unlike the other values, this one starts with a lower-case letter, and keys are compared
        /// exactly, so the case matters.
        /// </summary>
        public const string PasswordKey = "passwordKey";
        public const string PasswordLogin = "PasswordLogin";
        public const string IsConfirmPin = "IsConfirmPin";
        public const string IsFromPinPrompt = "IsFromPinPrompt";
        public const string PinNumber = "PinNumber";
        public const string IsForPushNotifications = "IsForPushNotifications";
        public const string ShowLeaveBalancesOnPayDayScreen = "ShowLeaveBalancesOnPayDayScreen";
        
        //LeaveWorkFlow
        public const string UseLeaveReasons = "UseLeaveReasons";
        public const string IsMyLeave = "IsMyLeave";
        public const string IsNewLeave = "IsNewLeave";
        public const string NameApproveLeave = "NameApproveLeave";
        public const string LeaveRequestStatus = "LeaveRequestStatus";
        public const string InitialLeaveRequest = "InitialLeaveRequest";
        public const string LeaveRequests = "LeaveRequests";
        /// <summary>
        /// LeaveUnit has the value "DialogTitle", the same as DialogTitle below, so both constants
        /// name one entry, and a bundle given both keeps only the value put last.
        /// </summary>
        public const string LeaveUnit = "DialogTitle";
        public const string Hours = "Hours";
        public const string SummaryInfo = "SummaryInfo";
        public const string AnnualLeaveInfo = "AnnualLeaveInfo";
        public const string AvailableLeaveTypes = "AvailableLeaveTypes";
        public const string LeaveDetailsDefaultTab = "LeaveDetailsTab";

        //TimesheetWorkFlow
        public const string IsMyTimesheet = "IsMyTimesheet";
        public const string IsNewTimesheet = "IsNewTimesheet";
        public const string PayRunId = "PayRunId";
        public const string IsSalaried = "IsSalaried";
        public const string EmployeeId = "EmployeeId";
        public const string EmployeeCode = "EmployeeCode";
        public const string SelectTimesheet = "SelectTimesheet";
        public const string PayrunStatus = "PayrunStatus";
        public const string PayrunLocked = "PayrunLocked";
        public const string InitialTimesheet = "InitialTimesheet";
        public const string TimesheetWorkPattern = "TimesheetWorkPattern";
        public const string ApproveTimesheet = "ApproveTimesheet";
        public const string TimesheetStatus = "TimesheetStatus";
        /// <summary>
        /// The key string is "Action", not the constant's name, so receivers must look it up
        /// through this constant.
        /// </summary>
        public const string PushNotificationAction = "Action";

        //OTP
        public const string OTP = "OTP";

        //Reporting
        public const string DialogTitle = "DialogTitle";
        public const string RadioListItems = "RadioListItems";
        public const string RadioCheckedItem = "RadioCheckedItem";

        //ReporteePersonalDetails
        public const string PersonId = "PersonId";
        public const string NameReportee = "NameReportee";
        public const string TemplateId = "TemplateId";
    }
}
