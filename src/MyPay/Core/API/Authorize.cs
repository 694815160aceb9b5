/*
 * Calls the service's environment, login, Touch ID, credential-change and logout endpoints through
 * ApiRequest. The methods that take a username store it in the shared ApiRequest.Username first,
 * and AddHeaders then sends it as x-username with later requests, so it stays set after the call.
 * Credentials travel as request headers, not in the form payload. Every call asks for a string
 * result, so the callbacks receive the raw response text. GetEnvironment runs synchronously on the
 * calling thread; the rest complete on the caller's synchronization context.
 */
using System.Collections.Generic;

namespace MyPay.Core.API
{
    public static class Authorize
    {
        /// <summary>
        /// Relative paths that are appended to ApiRequest.BaseUrl.
        /// </summary>
        const string _environmentURL = "/app/v/1/environment.json";        
        const string _loginURL = "/app/v/1/login.json";
        const string _changePasswordUrl = "/app/v/1/changepassword.json";        
        const string _updatePinUrl = "/app/v/1/changepin.json";
        const string _logoutUrl = "/app/v/1/logout.json";
        const string _enableTouchIdUrl = "/app/v/1/touchid";

        public static void GetEnvironment(string username, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            ApiRequest.Username = username;
            ApiRequest.GetSync(_environmentURL, callback, errorHandler);
        }

       
        public static void SetEnableTouchId(string username, bool enable, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            ApiRequest.Username = username;
            // The flag goes in the query string in lowercase, for example
            // /app/v/1/touchid?enable=true.
            ApiRequest.PostAsync<string>(_enableTouchIdUrl + "?enable=" + (enable ? "true" : "false"), string.Empty, callback, errorHandler);
        }

        /// <summary>
        /// The three login methods post to the same URL and differ only in which credential header
        /// they add: x-touchid-token, x-password or x-pin.
        /// </summary>
        public static void LoginWithTouchId(string username, string touchIdToken, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            var headers = new Dictionary<string, string>();
            ApiRequest.Username = username;
            headers.Add("x-touchid-token", touchIdToken);
            ApiRequest.PostAsync<string>(_loginURL, string.Empty, callback, errorHandler, headers);
        }

        public static void LoginWithPassword(string username, string password, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            var headers = new Dictionary<string, string>();
            ApiRequest.Username = username;
            headers.Add("x-password", password);
            ApiRequest.PostAsync<string>(_loginURL, string.Empty, callback, errorHandler, headers);
        }

        public static void LoginWithPin(string username, string pin, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            var headers = new Dictionary<string, string>();
            ApiRequest.Username = username;
            headers.Add("x-pin", pin);
            ApiRequest.PostAsync<string>(_loginURL, string.Empty, callback, errorHandler, headers);
        }

        /// <summary>
        /// Sets no username itself, so it relies on the Username and Token already held by
        /// ApiRequest from an earlier login.
        /// </summary>
        public static void ChangePassword(string oldPassword, string newPassword, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            var headers = new Dictionary<string, string>();
            headers.Add("x-oldpassword", oldPassword);
            headers.Add("x-newpassword", newPassword);
            ApiRequest.PostAsync<string>(_changePasswordUrl, string.Empty, callback, errorHandler, headers);
        }
        
        public static void UpdatePin(string pin, string password, System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {
            var headers = new Dictionary<string, string>();
            headers.Add("x-pin", pin);
            headers.Add("x-password", password);
            ApiRequest.PostAsync<string>(_updatePinUrl, string.Empty, callback, errorHandler, headers);
        }

        /// <summary>
        /// Sends the current credentials. This call leaves ApiRequest.Token unchanged, so
        /// IsLoggedIn stays true until the token is cleared.
        /// </summary>
        public static void Logout(System.Action<string> callback, System.Func<System.Exception, string, bool> errorHandler)
        {            
            ApiRequest.PostAsync<string>(_logoutUrl, string.Empty, callback, errorHandler);
        }
    }
}
