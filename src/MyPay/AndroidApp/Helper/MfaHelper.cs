/*
 * Builds device details for MFA requests: the Build model name, an "Android <release>" string, and
 * a registration Auth whose last token is empty.
 */
using MyPay.Common.Model.MFA;
using Android.OS;
using MyPay.Core.API;

namespace MyPay.AndroidApp.Helper
{
	public static class MfaHelper
	{
		public static string GetDeviceModel()
		{
			return Build.Model;
		}

		public static string GetOperatingSystem()
		{
			return string.Format("Android {0}", Build.VERSION.Release);
		}

		public static Auth GetRegisterDeviceAuthDetails(this MyPayApplication application)
		{
			return new Auth(GetDeviceModel(), GetOperatingSystem(), ApiRequest.Username, application.UniqueID, string.Empty);
		}
	}
}
