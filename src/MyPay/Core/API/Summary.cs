using MyPay.Common.Model.Summary;
using System;

namespace MyPay.Core.API
{
	/// <summary>
	/// Encapsulates methods for accessing summary APIs.
	/// </summary>
	public static class Summary
	{
		/// <summary>
		/// URL to call the service to get the next pay date.
		/// </summary>
		private const string _nextPayDateInfoURL = "/app/v/1/relevantdate/{0}/nextpaydate.json";

        /// <summary>
        /// URL to call the service to get the summary information.
        /// </summary>
        private const string _summaryInfoURL = "/app/v/1/relevantdate/{0}/showAllLeaveTypes/{1}/summary.json";

		/// <summary>
		/// Gets the summary information to populate summary page.
		/// </summary>
        /// <param name="allLeaveTypes">if set to <c>true</c> to return all leave types, otherwise return only leave types with positive balance and/or negative pending without history.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
        public static void GetSummaryInfo(bool allLeaveTypes, Action<SummaryInfo> callback, Func<Exception, string, bool> errorHandler)
		{
            // The date is formatted as "dd-MM-yyyy", e.g. "05-03-2024", and the flag as 1 or 0, as
            // for the leave balance call.
            ApiRequest.GetAsync(String.Format(_summaryInfoURL, DateTime.Today.ToString("dd-MM-yyyy"), allLeaveTypes ? 1 : 0), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the next pay date info.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetNextPayDateInfo(Action<NextPayDateInfo> callback, Func<Exception, string, bool> errorHandler)
		{
			// Today's date is used, so the result depends on the device's local clock and time
			// zone.
			ApiRequest.GetAsync(String.Format(_nextPayDateInfoURL, DateTime.Today.ToString("dd-MM-yyyy")), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}
	}
}
