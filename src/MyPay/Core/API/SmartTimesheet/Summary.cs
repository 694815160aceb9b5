/*
 * Builds timesheet summary and submission addresses from a start date and a display frequency,
 * then calls ApiRequest to fetch typed summaries or to post a submission. The date is written as
 * dd-MM-yyyy, with a two-digit day and month, and the frequency is sent as its integer enum value.
 */
using System;
using MyPay.Common.Model.SmartTimesheet;
using MyPay.Core.API;
using static MyPay.Common.Model.SmartTimesheet.TimesheetSummaryInfo;

namespace MyPay.Core.API.SmartTimesheet
{
    public static class Summary
    {
        const string _summaryInfoUrl = "/app/v/1/smarttimesheetsummaryinfos?startdate={0}&frequency={1}";
        const string _timesheetSubmissionUrl = "/app/v/1/smarttimesheetentrysubmissions?startdate={0}&frequency={1}";

        public static void GetWeeklyTimesheetSummary(DateTime startTime, DisplayFrequencyType frequencyType, Action<WeeklyTimesheetSummaryInfo> callback, Func<Exception, string, bool> errorHandler)
        {
            // Only frequencies that IsWeeklyDisplayFrequency accepts are requested. Any other
            // value goes straight to errorHandler with a blank exception, and no request is made.
            if (IsWeeklyDisplayFrequency(frequencyType))
            {
                ApiRequest.GetAsync<WeeklyTimesheetSummaryInfo>(string.Format(_summaryInfoUrl, startTime.ToString("dd-MM-yyyy"), (int)frequencyType), callback, errorHandler, ApiRequest.ApiType.MyPay);
            }
            else
            {
                errorHandler(new Exception(), "Incorrect DisplayFrequencyType for getting Weekly Timesheet Summary");
            }        
        }

        public static void GetDailyTimesheetSummary(DateTime startTime, Action<DailyTimesheetSummaryInfo> callback, Func<Exception, string, bool> errorHandler)
        {
            // Always requests the DailyUnApproved frequency; the caller cannot choose another.
            ApiRequest.GetAsync<DailyTimesheetSummaryInfo>(string.Format(_summaryInfoUrl, startTime.ToString("dd-MM-yyyy"), (int)DisplayFrequencyType.DailyUnApproved), callback, errorHandler, ApiRequest.ApiType.MyPay);
        }

        public static void SubmitSmartTimesheets(DateTime startTime, DisplayFrequencyType frequencyType, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // The date and frequency travel only in the query string, and the reply is passed to
            // the callback as raw text.
            ApiRequest.PostAsync(string.Format(_timesheetSubmissionUrl, startTime.ToString("dd-MM-yyyy"), (int)frequencyType), string.Empty, callback, errorHandler, apiType: ApiRequest.ApiType.MyPay);
        }

        
    }
}
