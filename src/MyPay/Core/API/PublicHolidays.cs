using MyPay.Common.Model.LeaveRequest;
using System;
using System.Collections.Generic;

namespace MyPay.Core.API
{
	/// <summary>
	/// Encapsulates methods for accessing public holiday APIs.
	/// </summary>
	public static class PublicHolidays
	{
		/// <summary>
		/// URL to call the service to get list of unique countries of sites that has public holidays configured.
		/// </summary>
		private const string _getCountriesUrl = "/app/v/1/countries.json";

		/// <summary>
		/// URL to call the service to get list of public holiday for a country.
		/// </summary>
		private const string _getPublicHolidaysUrl = "/app/v/1/countries/{0}/publicholidays?relevantdate={1}";

		/// <summary>
		/// Gets the countries and their code that has public holidays configured.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetCountries(Action<IList<CountryInfo>> callback, Func<Exception, string, bool> errorHandler)
		{
			ApiRequest.GetAsync(_getCountriesUrl, callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the public holidays.
		/// </summary>
		/// <param name="relevantDate">The relevant date.</param>
		/// <param name="countryCode">The country code.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetPublicHolidays(DateTime relevantDate, string countryCode, Action<IList<PublicHolidayInfo>> callback, Func<Exception, string, bool> errorHandler)
		{
			// The country code is placed in the path as given, without escaping, so it must be a
			// path-safe value.
			ApiRequest.GetAsync(String.Format(_getPublicHolidaysUrl, countryCode, relevantDate.ToDateStringForSubmit()), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}
	}
}
