/*
 * Wraps the smart-timesheet entry endpoints: fetching one entry by id, and creating, updating or
 * deleting one. Each method builds a path and hands it to ApiRequest, which prepends BaseUrl, adds
 * the shared sign-in headers, checks IsReachable and reports through callback or errorHandler. The
 * fetch returns a parsed SmartTimesheetEntryModel, while the writes return the raw response
 * string.
 */
using System;
using MyPay.Common.Model;
using MyPay.Common.Model.SmartTimesheet;
using MyPay.Core.API;

namespace MyPay.Core.API.SmartTimesheet
{
    public static class Timesheet
    {
        /// <summary>
        /// The id fills {0} as plain text, so id 17 gives "/app/v/1/smarttimesheetentries/17".
        /// </summary>
        const string _getSmartTimesheetEntryModelUrl = "/app/v/1/smarttimesheetentries/{0}";
        const string _createSmartTimesheetEntryUrl = "/app/v/1/smarttimesheetentries";
        /// <summary>
        /// Update and delete are sent as POSTs to separate endpoints, not as HTTP PUT or DELETE.
        /// </summary>
        const string _updateSmartTimesheetEntryUrl = "/app/v/1/putsmarttimesheetentries";
        const string _deleteSmartTimesheetEntryUrl = "/app/v/1/deletesmarttimesheetentries";

        public static void GetSmartTimesheetEntry(int id, Action<SmartTimesheetEntryModel> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync<SmartTimesheetEntryModel>(string.Format(_getSmartTimesheetEntryModelUrl, id), callback, errorHandler, ApiRequest.ApiType.MyPay);
        }

        public static void CreateSmartTimesheetEntry(SmartTimesheetEntryModel entry, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // The entry is JSON-serialised into the "ApiData" form field.
            ApiRequest.PostAsync<string>(string.Format(_createSmartTimesheetEntryUrl), entry, callback, errorHandler, apiType: ApiRequest.ApiType.MyPay);
        }

        public static void UpdateSmartTimesheetEntry(SmartTimesheetEntryModel entry, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.PostAsync<string>(string.Format(_updateSmartTimesheetEntryUrl), entry, callback, errorHandler, apiType: ApiRequest.ApiType.MyPay);
        }

        public static void DeleteSmartTimesheetEntry(DeleteModel entry, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // The DeleteModel is sent JSON-serialised in ApiData, the same way as the entry
            // models.
            ApiRequest.PostAsync<string>(string.Format(_deleteSmartTimesheetEntryUrl), entry, callback, errorHandler, apiType: ApiRequest.ApiType.MyPay);
        }
    }
}
