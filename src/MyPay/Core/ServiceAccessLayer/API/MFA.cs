/*
 * Wraps the multi-factor authentication endpoints: registering a device, authenticating online or
 * with an offline code, fetching setup data, approving a request, listing devices and
 * deregistering one. Each method builds its URL and forwards the body and callbacks to ApiRequest
 * without an API type, so the default applies.
 */
using System;
using MyPay.Common.Model.MFA;
using MyPay.Core.API;

namespace MyPay.Core.ServiceAccessLayer.API
{
    public static class MFA
    {
        public const int MAX_RETRY_COUNT = 3;

        private const string _mfaAuthUrl = "/app/v/1/mfa/auth";
        private const string _mfaAuthOfflineUrl = "/app/v/1/mfa/authoffline";
        private const string _mfaSetupUrl = "/app/v/1/mfa/setup?username={0}";
        private const string _mfaApproveAuthUrl = "/app/v/1/mfa/approveauth";
        private const string _mfaAuthDevicesUrl = "/app/v/1/mfa/authdevices?username={0}";
        private const string _mfaDeregisterDeviceUrl = "/app/v/1/mfa/user/{0}/deregisterdevice/{1}";
        private const string _mfaRegisterDeviceUrl = "/app/v/1/mfa/registerdevice";

        public static void RegisterDevice(Auth auth, Action<MfaResponse> callback, Func<Exception, string, bool> errorHandler)
        {
            // Registration and MfaAuth post the same Auth model to different endpoints, and the
            // callback's MfaResponse type sets the reply type.
            ApiRequest.PostAsync(_mfaRegisterDeviceUrl, auth, callback, errorHandler);
        }

        public static void MfaAuth(Auth auth, Action<MfaResponse> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.PostAsync(_mfaAuthUrl, auth, callback, errorHandler);
        }

        public static void MfaAuthOffline(AuthOfflineCode authOfflineCode, Action<MfaResponse> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.PostAsync(_mfaAuthOfflineUrl, authOfflineCode, callback, errorHandler);
        }

        /// <summary>
        /// The setup, device list and deregister calls all take the user from ApiRequest.Username,
        /// escaped for the URL, so it must be set before they are called.
        /// </summary>
        public static void GetSetup(Action<AuthSetup> callback, Func<Exception, string, bool> errorHandler)
        {
            // Escaping turns characters such as '@' into %40 so the name stays a single query
            // value; a null Username makes Uri.EscapeDataString throw ArgumentNullException.
            ApiRequest.GetAsync(string.Format(_mfaSetupUrl, Uri.EscapeDataString(ApiRequest.Username)), callback, errorHandler);
        }

        public static void ApproveAuth(MfaRequest mfaRequest, Action<MfaResponse> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.PostAsync(_mfaApproveAuthUrl, mfaRequest, callback, errorHandler);
        }

        public static void GetAuthDevices(Action<AuthDevicesResponse> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(string.Format(_mfaAuthDevicesUrl, Uri.EscapeDataString(ApiRequest.Username)), callback, errorHandler);
        }

        public static void MfaDeregisterDevice(Guid deviceId, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // Deregistration is a PUT with no body. The Guid is written in its default hyphenated
            // form, and the reply reaches callback as a string.
            ApiRequest.PutAsync(string.Format(_mfaDeregisterDeviceUrl, Uri.EscapeDataString(ApiRequest.Username), deviceId), callback, errorHandler);
        }
    }
}
