/*
 * Wraps the timesheet endpoints: user info, employee and manager pay runs, daily timesheets,
 * timesheet configuration, saving, deleting, submitting and approving timesheets, notifying
 * employees, and a reportee summary. Each method fills its URL template with the given ids and
 * forwards to ApiRequest, whose generic type comes from the callback. Every method except
 * GetHomeCostBoxForEmployee passes ApiType.MyPay.
 */
using System;
using System.Collections.Generic;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Model.TimeSheet;

namespace MyPay.Core.ServiceAccessLayer.API
{
    public class TimeSheet
    {
        private const string API_GET_INFO_USER = "/app/v/1/user?username={0}";
        /// <summary>
        /// Both pay run queries always send showall=false, and callers cannot change it.
        /// </summary>
        private const string API_GET_EMPLOYEE_ONLINE_PAY_RUNS = "/app/v/1/onlinepayruns/employee?showall=false";
        private const string API_GET_MANAGER_ONLINE_PAY_RUNS = "/app/v/1/onlinepayruns/manager?showall=false";
        private const string API_GET_DAILY_EMPLOYEE_TIMESHEETS = "/app/v/1/dailytimesheet?payrunid={0}&employeecode={1}";
        private const string API_GET_TIMESHEET_CONFIG = "/app/v/1/timesheetconfig?payrunid={0}";
        /// <summary>
        /// Save, delete, submit and approve carry the pay run id in the path rather than in the
        /// query.
        /// </summary>
        private const string API_SAVE_TIMESHEET = "/app/v/1/payrun/{0}/dailytimesheet";
        private const string API_SUBMIT_ALL_TIMESHEET = "/app/v/1/payrun/{0}/submitDailytimesheet";
        private const string API_APPROVE_TIMESHEET = "/app/v/1/payrun/{0}/approvedailytimesheet";
        private const string API_REPORTEE_TIMESHEET_SUMMARY = "/app/v/1/reporteetimesheetsummary?payrunid={0}&companycode={1}";
        private const string API_NOTIFY_EMPLOYEES_TIMESHEET = "/app/v/1/notifyemployees";
        private const string API_GET_HOME_COSTBOX = "/app/v/1/employee/{0}/homecostbox?relevantDate={1}";

        public static void GetHomeCostBoxForEmployee(string employeeId, Action<HomeCostBoxInfo> callback, Func<Exception, string, bool> errorHandler)
        {
            // The cost box is requested as of today, with the date formatted by
            // ToDateStringForSubmit into relevantDate.
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_HOME_COSTBOX, employeeId, DateTime.Today.ToDateStringForSubmit()), callback, errorHandler);
        }

        public static void GetUserInfo(string userName, Action<UserInfo> callback, Func<Exception, string, bool> errorHandler)
        {
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_INFO_USER, userName.ToString()), callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        /// <summary>
        /// The employee and manager lists share the OnlinePayRunInfo model and differ only in
        /// endpoint.
        /// </summary>
        public static void GetEmployeeOnlinePayRuns(Action<IList<OnlinePayRunInfo>> callback, Func<Exception, string, bool> errorHandler)
        {
            Core.API.ApiRequest.GetAsync(API_GET_EMPLOYEE_ONLINE_PAY_RUNS, callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void GetManagerOnlinePayRuns(Action<IList<OnlinePayRunInfo>> callback, Func<Exception, string, bool> errorHandler)
        {
            Core.API.ApiRequest.GetAsync(API_GET_MANAGER_ONLINE_PAY_RUNS, callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void GetDailyEmployeeTimesheet(int payrunId, string employeeCode, Action<DailyTimesheet> callback, Func<Exception, string, bool> errorHandler)
        {
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_DAILY_EMPLOYEE_TIMESHEETS, payrunId.ToString(), employeeCode), callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void GetTimeSheetConfig(int payrunId, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // GetTimeSheetConfig and GetTimeSheetConfigObject call the same URL. The first asks
            // for the reply as a string and the second as a TimesheetConfig, chosen by the
            // callback's type.
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_TIMESHEET_CONFIG, payrunId.ToString()), callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void GetTimeSheetConfigObject(int payrunId, Action<TimesheetConfig> callback, Func<Exception, string, bool> errorHandler)
        {
            Core.API.ApiRequest.GetAsync(string.Format(API_GET_TIMESHEET_CONFIG, payrunId.ToString()), callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void SaveTimeSheet(int payrunId, DailyTimesheet dailyTimesheet, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // Save and delete post to the same dailytimesheet URL and differ only in the body: a
            // DailyTimesheet here and an EmployeeTimesheetDeleteModel in DeleteTimeSheet.
            Core.API.ApiRequest.PostAsync(string.Format(API_SAVE_TIMESHEET, payrunId.ToString()), dailyTimesheet, callback, errorHandler, null, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void DeleteTimeSheet(int payrunId, EmployeeTimesheetDeleteModel employeeTimesheetValueIdsToDelete, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // The explicit string type argument matches the type inferred for SaveTimeSheet, so
            // both replies reach callback as strings.
            Core.API.ApiRequest.PostAsync<string>(string.Format(API_SAVE_TIMESHEET, payrunId.ToString()), employeeTimesheetValueIdsToDelete, callback, errorHandler, null, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void SubmitAllTimeSheet(int payrunId, SubmitTimesheetModel submitTimesheetModel, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // Submit and approve each put the pay run id in the path and send their model as the
            // body, with null in PostAsync's fifth argument as in the other posts.
            Core.API.ApiRequest.PostAsync<string>(string.Format(API_SUBMIT_ALL_TIMESHEET, payrunId.ToString()), submitTimesheetModel, callback, errorHandler, null, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void ApproveTimesheet(int payrunId, ApproveTimesheetModel approveTimesheetModel, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            Core.API.ApiRequest.PostAsync<string>(string.Format(API_APPROVE_TIMESHEET, payrunId.ToString()), approveTimesheetModel, callback, errorHandler, null, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void NotifyEmployeesTimesheet(int payrunId, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // Unlike the other posts, the pay run id is the request body itself and the URL
            // carries no id.
            Core.API.ApiRequest.PostAsync<string>(API_NOTIFY_EMPLOYEES_TIMESHEET, payrunId, callback, errorHandler, null, Core.API.ApiRequest.ApiType.MyPay);
        }

        public static void GetReporteeTimesheetSummary(int payrunId, string companyCode, Action<ReporteeTimesheet> callback, Func<Exception, string, bool> errorHandler)
        {
            // The pay run id and company code fill payrunid and companycode in that order, and the
            // summary arrives as one ReporteeTimesheet.
            Core.API.ApiRequest.GetAsync<ReporteeTimesheet>(string.Format(API_REPORTEE_TIMESHEET_SUMMARY, payrunId.ToString(), companyCode), callback, errorHandler, Core.API.ApiRequest.ApiType.MyPay);
        }
    }
}
