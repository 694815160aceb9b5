/*
 * Fetches the job cost box levels and hands the deserialized list to the callback on the caller's
 * synchronization context, or passes failures to errorHandler.
 */
using System;
using System.Collections.Generic;
using MyPay.Common.Model.SmartTimesheet;
using MyPay.Core.API;

namespace MyPay.Core.API.SmartTimesheet
{
    public static class JobCostBox
    {
        const string _getJobCostBoxesUrl = "/app/v/1/jobcostboxes ";

        public static void GetJobCostBoxes(Action<IList<JobCostBoxLevel>> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync<IList<JobCostBoxLevel>>(string.Format(_getJobCostBoxesUrl), callback, errorHandler, ApiRequest.ApiType.MyPay);
        }

    }
}
