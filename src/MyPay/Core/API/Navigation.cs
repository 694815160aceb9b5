using MyPay.Common.Model.Navigation;
using System;
using System.Threading.Tasks;

namespace MyPay.Core.API
{
	/// <summary>
	/// Encapsulates methods for accessing MyPay access APIs.
	/// </summary>
	public static class Navigation
	{
		/// <summary>
		/// URL to call the service to get MyPay access information.
		/// </summary>
		private const string MYPAY_ACCESS_URL = "/app/v/1/MyPayAccess";

		/// <summary>
		/// Gets the mypay access info.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetMyPayAccessInfo(Action<MyPayAccessInfo> callback, Func<Exception, string, bool> errorHandler)
		{
			// The callback overload hands the result to the callback; the Task overload below
			// returns it for awaiting.
			ApiRequest.GetAsync(MYPAY_ACCESS_URL, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the mypay access info.
		/// </summary>
		/// <param name="errorHandler">The on faulted action.</param>
		public static System.Threading.Tasks.Task<MyPayAccessInfo> GetMyPayAccessInfo(Func<Exception, string, bool> errorHandler)
		{
			return ApiRequest.GetAsync<MyPayAccessInfo>(MYPAY_ACCESS_URL, errorHandler, ApiRequest.ApiType.MyPay);
		}
	}
}
