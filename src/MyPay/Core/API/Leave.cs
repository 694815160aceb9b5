using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace MyPay.Core.API
{
	/// <summary>
	/// Methods used to access leave related APIs.
	/// </summary>
	public static class Leave
	{
		/// <summary>
		/// URL to call the service to get leave balance.
		/// </summary>
		private const string _leaveBalanceURL = "/app/v/1/showAllLeaveTypes/{0}/leavebalance.json";

		/// <summary>
		/// URL to call the service to save new leave request.
		/// </summary>
		private const string _saveNewLeaveRequestUrl = "/app/v/1/newleaverequest";

		/// <summary>
		/// URL to call the service to update leave request.
		/// </summary>
		private const string _updateLeaveRequestUrl = "/app/v/1/updateleaverequest";

		/// <summary>
		/// URL to call the service to approve a leave.
		/// </summary>
		private const string _approveLeaveRequestsUrl = "/app/v/1/approveleaverequests";

		/// <summary>
		/// URL to call the service to get work pattern.
		/// </summary>
		private const string _workPatternUrl = "/app/v/1/workpattern?startdate={0}&enddate={1}";

		/// <summary>
		/// URL to call the service to get the leave reasons.
		/// </summary>
		private const string _leaveReasonsUrl = "/app/v/1/leavereasons";

		/// <summary>
		/// URL to call the service to get the list of leave types to which the current user is eligible.
		/// </summary>
		private const string _leaveTypesUrl = "/app/v/1/leavetypes";

		/// <summary>
		/// URL to call the service to get the annual leave information.
		/// </summary>
		private const string _annualLeaveInformationUrl = "/app/v/1/annualleave";

		/// <summary>
		/// URL to call the service to get the standard hours in a week.
		/// </summary>
		private const string _standardHoursPerWeekUrl = "/app/v/1/standardhoursperweek?startdate={0}&personid={1}";

		/// <summary>
		/// URL to call the service to get or remove a leave.
		/// </summary>
		private const string _leaveRequestUrl = "/app/v/1/leaverequest";

		/// <summary>
		/// URL to call the service to upload an leave document.
		/// </summary>
		private const string _uploadDocumentApi = "/app/v/1/uploaddocument";

		/// <summary>
		/// URL to call the service to download an leave document.
		/// </summary>
		private const string _downloadDocumentApi = "/app/v/1/downloaddocuments";

		/// <summary>
		/// URL to call the service to get projected leave balance after making a project leave request.
		/// </summary>
		private const string _getProjectedLeaveBalanceRequestUrl = "/app/v/2/getprojectedleavebalance";

		/// <summary>
		/// Numeric values are sent as the "target" query parameter, so they must stay fixed to
		/// match what the service expects.
		/// </summary>
		public enum LeaveRequestTarget
		{
			Self = 1,
			DirectReportees = 2,
			AllReportees = 3,
			Peers = 4,
			SpecificReportee = 5,
			All = 6
		}

		/// <summary>
		/// Get annual leave information.
		/// </summary>
		public static void GetAnnualLeaveInformation(Action<AnnualLeaveInfo> callback, Func<Exception, string, bool> errorHandler)
		{
			ApiRequest.GetAsync<AnnualLeaveInfo>(Leave._annualLeaveInformationUrl, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets leave summary for leave balance page.
		/// </summary>
		/// <param name="allLeaveTypes">if set to <c>true</c> to return all leave types, otherwise return only leave types with positive balance and/or negative pending without history.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetLeaveSummary(bool allLeaveTypes, Action<IList<LeaveTypeSummary>> callback, Func<Exception, string, bool> errorHandler)
		{
			// The flag goes into the path as 1 or 0, so true gives
			// ".../showAllLeaveTypes/1/leavebalance.json".
			ApiRequest.GetAsync<IList<LeaveTypeSummary>>(String.Format(_leaveBalanceURL, allLeaveTypes ? 1 : 0), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets leave requests for the current user or the reportees.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		public static void GetLeaveRequests(LeaveRequestTarget target, Action<IList<LeaveRequestData>> callback, Func<Exception, string, bool> errorHandler, DateTime? startDate = null, DateTime? endDate = null)
		{
			string url = Leave._leaveRequestUrl;
			// The target is always sent; the dates are appended only when supplied, so omitting
			// both gives "?target=1" for Self.
			IList<string> urlParams = new List<string> { String.Format("target={0}", (int)target) };

			if (startDate.HasValue)
			{
				// Dates use day-first "d/M/yyyy" without leading zeros, e.g. 5 March 2024 becomes
				// "5/3/2024", with "/" on every device whatever its culture.
				urlParams.Add(String.Format("startdate={0}", startDate.Value.ToString("d/M/yyyy", CultureInfo.InvariantCulture)));
			}

			if (endDate.HasValue)
			{
				urlParams.Add(String.Format("enddate={0}", endDate.Value.ToString("d/M/yyyy", CultureInfo.InvariantCulture)));
			}

			// There is always at least one parameter, so the "?" prefix never produces an empty
			// query.
			url = url + String.Format("?{0}", String.Join("&", urlParams));

			ApiRequest.GetAsync(url, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets leave requests for the current user.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		public static void GetMyLeaveRequests(Action<IList<LeaveRequestData>> callback, Func<Exception, string, bool> errorHandler, DateTime? startDate = null, DateTime? endDate = null)
		{
			GetLeaveRequests(LeaveRequestTarget.Self, callback, errorHandler, startDate, endDate);
		}

		/// <summary>
		/// Gets leave requests for the current user's direct reportees.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		public static void GetReporteeLeaveRequests(Action<IList<LeaveRequestData>> callback, Func<Exception, string, bool> errorHandler, DateTime? startDate = null, DateTime? endDate = null)
		{
			GetLeaveRequests(LeaveRequestTarget.DirectReportees, callback, errorHandler, startDate, endDate);
		}

		/// <summary>
		/// Save new leave request.
		/// </summary>
		/// <param name="leaveRequest">The leave request.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void SaveNewLeaveRequest(MyPayLeaveRequest leaveRequest, Action<MyPayLeaveRequest> callback, Func<Exception, string, bool> errorHandler)
		{
			// Without an attachment the saved request is passed straight to the caller; otherwise
			// the upload runs only after the save succeeds, because it needs the new request's Id.
			if (leaveRequest.AttachmentFileInfo == null)
			{
				ApiRequest.PostAsync(_saveNewLeaveRequestUrl, leaveRequest, callback, errorHandler, null, ApiRequest.ApiType.MyPay);
			}
			else
			{
				Action<MyPayLeaveRequest> successfulCallback = (savedLeaveRequest) =>
				{
					// RequestId comes from the saved request returned by the server, not from the
					// outgoing one, since a new request has no Id until it is saved.
					var model = new { FileName = leaveRequest.AttachmentFileInfo.Name, Reference = string.Empty, Description = string.Empty, RequestId = savedLeaveRequest.Id };
					StringContent requestContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(model));

					var uploadTask = ApiRequest.UploadImageFile(_uploadDocumentApi, leaveRequest.AttachmentFileInfo, requestContent);

					Action<HttpResponseMessage> uploadTaskCompletedCallback = (uploadResult) =>
						{
							// Only a 200 response counts as success; any other status keeps the
							// file on the returned request so the caller can show the error and
							// retry.
							if (uploadResult?.StatusCode == System.Net.HttpStatusCode.OK)
							{
								savedLeaveRequest.HasLeaveDocument = true;
								savedLeaveRequest.AttachmentErrorMessage = null;
								savedLeaveRequest.AttachmentFileInfo = null;
							}
							else
							{
								// This stores the whole response's text, not its body, as the
								// error message; with no response, the upload's fault or status.
								savedLeaveRequest.AttachmentErrorMessage = uploadResult?.ToString() ?? uploadTask.Exception?.GetBaseException().Message ?? uploadTask.Status.ToString();
								savedLeaveRequest.AttachmentFileInfo = leaveRequest.AttachmentFileInfo;
							}

							// The caller gets the saved request whether or not the upload worked,
							// so a failed upload must be detected through AttachmentErrorMessage.
							callback(savedLeaveRequest);
						};

					// The continuation is scheduled on the context captured here, so the callback
					// runs on the thread that handled the save response. An upload that faults or
					// is cancelled passes no response, so it counts as a failed upload.
					uploadTask.ContinueWith((t) => uploadTaskCompletedCallback(t.Status == TaskStatus.RanToCompletion ? t.Result : null), TaskScheduler.FromCurrentSynchronizationContext());
				};

				ApiRequest.PostAsync(_saveNewLeaveRequestUrl, leaveRequest, successfulCallback, errorHandler, null, ApiRequest.ApiType.MyPay);
			}
		}

		/// <summary>
		/// Update new leave request.
		/// </summary>
		/// <param name="leaveRequest">The leave request.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void UpdateLeaveRequest(MyPayLeaveRequest leaveRequest, Action<string> callback, Func<Exception, string, bool> errorHandler)
		{
			// Same two-step flow as a new request, but the upload can use leaveRequest.Id because
			// an existing request already has one.
			if (leaveRequest.AttachmentFileInfo == null)
			{
				ApiRequest.PostAsync(_updateLeaveRequestUrl, leaveRequest, callback, errorHandler, null, ApiRequest.ApiType.MyPay);
			}
			else
			{
				Action<string> successfulCallback = (response) =>
				{
					// RequestId comes from the outgoing request, since the update response is only
					// a string.
					var model = new { FileName = leaveRequest.AttachmentFileInfo.Name, Reference = string.Empty, Description = string.Empty, RequestId = leaveRequest.Id };
					StringContent requestContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(model));

					var uploadTask = ApiRequest.UploadImageFile(_uploadDocumentApi, leaveRequest.AttachmentFileInfo, requestContent);

					Action<HttpResponseMessage> uploadTaskCompletedCallback = (uploadResult) =>
					{
						if (uploadResult?.StatusCode == System.Net.HttpStatusCode.OK)
						{
							// On success the attachment state is cleared on the caller's own
							// object, not on a returned copy.
							leaveRequest.AttachmentErrorMessage = null;
							leaveRequest.AttachmentFileInfo = null;
						}
						else
						{
							// On failure AttachmentFileInfo is left set, so the caller's object
							// still holds the file for a retry.
							leaveRequest.AttachmentErrorMessage = uploadResult?.ToString() ?? uploadTask.Exception?.GetBaseException().Message ?? uploadTask.Status.ToString();
						}

						callback(response);
					};

					// The continuation runs on the captured synchronization context, as for a new
					// request.
					uploadTask.ContinueWith((t) => uploadTaskCompletedCallback(t.Status == TaskStatus.RanToCompletion ? t.Result : null), TaskScheduler.FromCurrentSynchronizationContext());
				};

				ApiRequest.PostAsync(_updateLeaveRequestUrl, leaveRequest, successfulCallback, errorHandler, null, ApiRequest.ApiType.MyPay);
			}
		}

		/// <summary>
		/// Approve multiple leave requests at one time.
		/// </summary>
		/// <param name="leaveRequests"></param>
		/// <param name="callback"></param>
		/// <param name="errorHandler"></param>
		public static void ApproveLeaveRequests(IList<MyPayLeaveRequest> leaveRequests, Action<string> callback, Func<Exception, string, bool> errorHandler)
		{
			ApiRequest.PostAsync(_approveLeaveRequestsUrl, leaveRequests, callback, errorHandler, null, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Query projected leave balance api with the given data and retrieve leave balance for that leave type as of the given date.
		/// </summary>
		/// <param name="asAtDate"></param>
		/// <param name="leaveTypeId"></param>
		/// <param name="callback"></param>
		/// <param name="errorHandler"></param>
		public static void GetProjectedLeaveBalance(DateTime asAtDate, int leaveTypeId, Action<IList<AccruedLeave>> callback, Func<Exception, string, bool> errorHandler,
			int leaveRequestId = 0, int personId = 0, int employeeId = 0)
		{
			// This date format, "dd-M-yyyy", differs from the "d/M/yyyy" used elsewhere in this
			// class, e.g. 5 March 2024 becomes "05-3-2024". Optional ids default to 0 and are
			// always sent.
			ApiRequest.GetAsync(string.Format("{0}?effectivedate={1}&leavetypeid={2}&leaverequestid={3}&personId={4}&employeeId={5}",
				_getProjectedLeaveBalanceRequestUrl, asAtDate.ToString("dd-M-yyyy"), leaveTypeId, leaveRequestId, personId, employeeId),
				callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the work pattern for the given date range.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler">The error handler.</param>
		/// <param name="employeeId"></param>
		public static void GetWorkPatternByDay(DateTime startDate, DateTime endDate, Action<IList<WorkPatternByDay>> callback, Func<Exception, string, bool> errorHandler, int employeeId = 0)
		{
			string url = String.Format(_workPatternUrl, startDate.ToString("d/M/yyyy", CultureInfo.InvariantCulture), endDate.ToString("d/M/yyyy", CultureInfo.InvariantCulture));

			// An employeeId of 0 means the current user, so the parameter is left out.
			if (employeeId != 0)
			{
				url = url + String.Format("&employeeid={0}", employeeId);
			}

			ApiRequest.GetAsync<IList<WorkPatternByDay>>(url, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the leave reasons.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetLeaveReasons(Action<IList<LeaveReasonsForLeaveType>> callback, Func<Exception, string, bool> errorHandler)
		{
			ApiRequest.GetAsync(_leaveReasonsUrl, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the list of leave types for the current user.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		/// <param name="employeeId"></param>
		public static void GetAvailableLeaveTypes(Action<IList<LeaveTypeSummary>> callback, Func<Exception, string, bool> errorHandler, int employeeId = 0)
		{
			string url = _leaveTypesUrl;
			// An id of 0 leaves out the query string, so the service returns the current user's
			// leave types.
			if (employeeId != 0)
			{
				url = url + String.Format("?employeeid={0}", employeeId);
			}
			ApiRequest.GetAsync<IList<LeaveTypeSummary>>(url, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the available leave types to which the current user is eligible.
		/// </summary>
		/// <param name="errorHandler">The error handler.</param>
		public static Task<IList<LeaveTypeSummary>> GetAvailableLeaveTypes(Func<Exception, string, bool> errorHandler)
		{
			return ApiRequest.GetAsync<IList<LeaveTypeSummary>>(Leave._leaveTypesUrl, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Get annual leave information.
		/// </summary>
		/// <param name="errorHandler"></param>
		public static Task<AnnualLeaveInfo> GetAnnualLeaveInformation(Func<Exception, string, bool> errorHandler)
		{
			return ApiRequest.GetAsync<AnnualLeaveInfo>(Leave._annualLeaveInformationUrl, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Download an leave document.
		/// </summary>
		/// <param name="documentId"></param>
		/// <param name="errorHandler"></param>
		public static Task<HttpResponseMessage> DownloadLeaveRequestDocument(int documentId, Func<Exception, string, bool> errorHandler)
		{
			return ApiRequest.DownloadImageFile(_downloadDocumentApi, documentId, errorHandler);
		}

		/// <summary>
		/// Gets the standard hours in a week for the current user
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="successfulCallback">On Callback method </param>
		/// <param name="errorHandler">The error handler.</param>
		public static void GetStandardHoursPerWeekForCurrentUser(DateTime startDate, Action<StandardHoursPerWeek> successfulCallback, Func<Exception, string, bool> errorHandler)
		{
			// A person id of 0 is always sent here, which selects the current user.
			string url = String.Format(_standardHoursPerWeekUrl, startDate.ToString("d/M/yyyy", CultureInfo.InvariantCulture), 0);
			ApiRequest.GetAsync<StandardHoursPerWeek>(url, successfulCallback, errorHandler, ApiRequest.ApiType.MyPay);
		}
	}

}
