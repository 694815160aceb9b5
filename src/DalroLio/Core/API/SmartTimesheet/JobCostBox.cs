using System;
using System.Collections.Generic;
using DalroLio.Common.Model.SmartTimesheet;
using DalroLio.Core.API;

namespace DalroLio.Core.API.SmartTimesheet
{
    public static class JobCostBox
    {
        /// <summary>
        /// The constant ends in a trailing space that becomes part of the request URL.
        /// </summary>
        const string _getJobCostBoxesUrl = "/app/v/1/jobcostboxes ";

        public static void GetJobCostBoxes(Action<IList<JobCostBoxLevel>> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync<IList<JobCostBoxLevel>>(string.Format(_getJobCostBoxesUrl), callback, errorHandler, ApiRequest.ApiType.DalroLio);
        }

    }
}
