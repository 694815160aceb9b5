using MyPay.Common.Model.HR;
using MyPay.Common.Model.PersonalDetails;
using System;
using System.Collections.Generic;

namespace MyPay.Core.API
{
	/// <summary>
	/// Encapsulates methods for accessing profile APIs.
	/// </summary>
	public static class Profile
	{
		/// <summary>
		/// URL to call the service to get profile details.
		/// </summary>
		private const string _profileDetailsURL = "/app/v/1/relevantdate/{0}/profile.json";

		/// <summary>
		/// URL to call the service to get person profile.
		/// </summary>
		private const string _getPersonProfileURL = "/app/v/1/template/{0}/person/{1}?relevantdate={2}";

		/// <summary>
		/// URL to call the service to save person profile.
		/// </summary>
		private const string _savePersonProfileURL = "/app/v/1/template/{0}/person/{1}";

		/// <summary>
		/// Get the profile details.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetProfileDetails(Action<IList<FormControlViewModel>> callback, Func<Exception, string, bool> errorHandler)
		{
			// The relevant date is always today, formatted by ToDateStringForSubmit.
			ApiRequest.GetAsync(String.Format(_profileDetailsURL, DateTime.Today.ToDateStringForSubmit()), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Gets the personal profile for the given template form_id and person_id.
		/// </summary>
		/// <param name="templateId">The template form_id.</param>
		/// <param name="personId">The person_id.</param>
		/// <param name="relevantDate">Relevant Date.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void GetPersonalProfile(int templateId, int personId, DateTime relevantDate, Action<FormViewModel> callback, Func<Exception, string, bool> errorHandler)
		{
			// A null-sentinel date is replaced with today, so the URL never carries that
			// placeholder date.
			if (relevantDate.IsNullDateTime())
			{
				relevantDate = DateTime.Today;
			}
			ApiRequest.GetAsync(String.Format(_getPersonProfileURL, templateId, personId, relevantDate.ToDateStringForSubmit()), callback, errorHandler, ApiRequest.ApiType.MyPay);
		}

		/// <summary>
		/// Posts the personal profile asynchronously.
		/// </summary>
		/// <param name="templateId">The template form_id.</param>
		/// <param name="personId">The person_id.</param>
		/// <param name="savedData">The saved data.</param>
		/// <param name="callback">The callback.</param>
		/// <param name="errorHandler"></param>
		public static void SavePersonalProfile(int templateId, int personId, SaveViewModel savedData, Action<string> callback, Func<Exception, string, bool> errorHandler)
		{
			ApiRequest.PostAsync(String.Format(_savePersonProfileURL, templateId, personId), savedData, callback, errorHandler, null, ApiRequest.ApiType.MyPay);
		}
	}
}
