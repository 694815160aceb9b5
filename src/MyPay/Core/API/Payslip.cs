using System;
using System.Collections.Generic;
using MyPay.Common.Model.Payslip;

namespace MyPay.Core.API
{
	/// <summary>
	/// Encapsulates methods for accessing Payslip APIs.
	/// </summary>
	public static class Payslip
	{
		/// <summary>
		/// URL to call the service to get earlier employee payslip.
		/// </summary>
		private const string _getEarlierPayslipURL = "/app/v/1/paypacket/{0}/previous/false/getpayslip.json";

		/// <summary>
		/// URL to call the service to get later employee payslip.
		/// </summary>
		private const string _getLaterPayslipURL = "/app/v/1/paypacket/{0}/previous/true/getpayslip.json";

		/// <summary>
		/// URL to call the service to email a payslip.
		/// </summary>
		private const string _emailPayslipURL = "/app/v/1/paypacket/{0}/emailpayslip.json";

		/// <summary>
		/// Gets the earlier employee payslip with the given pay packet id.
		/// </summary>
		/// <param name="lastPayPacketId">The pay packet id.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetEarlierPayslip(int lastPayPacketId, Action<EmployeePayslip> callback, Func<Exception, string, bool> errorHandler)
		{
			// The "previous" flag is false for the earlier payslip and true for the later one;
			// this naming is intentional and should not be swapped.
			ApiRequest.GetAsync(String.Format(_getEarlierPayslipURL, lastPayPacketId), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the later employee payslip with the given pay packet id.
		/// </summary>
		/// <param name="lastPayPacketId">The pay packet id.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetLaterPayslip(int lastPayPacketId, Action<EmployeePayslip> callback, Func<Exception, string, bool> errorHandler)
		{
			ApiRequest.GetAsync(String.Format(_getLaterPayslipURL, lastPayPacketId), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Emails the payslip associated with the given pay packet.
		/// </summary>
		/// <param name="currentPayPacketId">The pay packet id.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		/// <param name="password">The optional password used to encrypt </param>
		public static void EmailPayslip(int currentPayPacketId, Action<string> callback, Func<Exception, string, bool> errorHandler, string password = null)
		{
		    string url = String.Format(_emailPayslipURL, currentPayPacketId);
		    Dictionary<string, string> header = new Dictionary<string, string>();
		    // The header is added only when a password is given. An empty string still counts as
		    // given, while null sends no header.
		    if (password != null)
		    {
		        header["x-payslip-password"] = password;
		    }
			// The body is an empty string, since all request data travels in the URL and the
			// header.
			ApiRequest.PostAsync(url, string.Empty, callback, errorHandler, header, ApiRequest.ApiType.MyPay);
		}
	}
}
