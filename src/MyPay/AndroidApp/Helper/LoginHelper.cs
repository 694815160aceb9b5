using System;
using System.Net;
using Android.App;
using Android.Content;
using Android.OS;
using MyPay.Common.Model;
using MyPay.Common.Model.MFA;
using MyPay.Common.Model.Navigation;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.ServiceAccessLayer.API;

namespace MyPay.AndroidApp.Helper
{
	/// <summary>
	/// Handles logging into MyPay, including MFA
	/// </summary>
	public class LoginHelper
	{
		BaseActivity _activity;
		Action _callback;
		Func<Exception, string, bool> _loginFailedHandler;

		/// <summary>
		/// The custom failure handler is used only for password login. PIN and Touch ID always use
		/// LoginFailed.
		/// </summary>
		public LoginHelper(BaseActivity activity, Action callback, Func<Exception, string, bool> loginFailedHandler = null)
		{
			_activity = activity;
			_callback = callback;
			_loginFailedHandler = loginFailedHandler;
		}

		/// <summary>
		/// Log in to the relevant MyPay instance with the specified username and password.
		/// </summary>
		/// <param name="username">Username</param>
		/// <param name="password">Password</param>
		public void LoginWithPassword(string username, string password)
		{
			Authorize.LoginWithPassword(username, password, LoginFinished, _loginFailedHandler ?? LoginFailed);
		}

		/// <summary>
		/// Authenticate the user with the specified PIN.
		/// </summary>
		/// <param name="username">Username</param>
		/// <param name="pin">PIN</param>
		public void LoginWithPin(string username, string pin)
		{
			Authorize.LoginWithPin(username, pin, LoginFinished, LoginFailed);
		}

		/// <summary>
		/// Authenticate the user with the specified cached Touch ID token.
		/// </summary>
		/// <param name="username">Username</param>
		/// <param name="touchIdToken">Touch ID token</param>
		public void LoginWithTouchId(string username, string touchIdToken)
		{
			Authorize.LoginWithTouchId(username, touchIdToken, LoginFinished, LoginFailed);
		}

		void LoginFinished(string token)
		{
			// Only an empty string counts as a failed login here.
			if (token == "")
			{
				_activity.ShowAlertDialog("Login failed. Please try again.", null);
			}
			else
			{
				// The token is stored before the MFA setup check starts.
				ApiRequest.Token = token;

				AuthenticateWithMfaIfRequired();
			}
		}

		/// <summary>
		/// Informs the user of a reason for login failure.
		/// </summary>
		/// <param name="ex">The Exception that caused the login to fail</param>
		/// <param name="message">Login failure message.</param>
		public bool LoginFailed(Exception ex, string message)
		{
			// Network-level failures are shown as one generic message. Any other message is shown
			// as it is.
			if (message.Contains("InternalError") || message.Contains("NameResolutionFailure") || message.Contains("TrustFailure") || message.Contains("ReceiveFailure") || message.Contains("ConnectFailure"))
			{
				_activity.ShowAlertDialog("Cannot login. Please try again!", null);
			}
			else
			{
				_activity.ShowAlertDialog(message, null);
			}

			return true;
		}

		/// <summary>
		/// Check if MFA is required, and initialise the MFA process if so.
		/// </summary>
		public void AuthenticateWithMfaIfRequired()
		{
			Core.ServiceAccessLayer.API.MFA.GetSetup(Check2FASetup, _activity.HandleException);
		}

		void Check2FASetup(AuthSetup setup)
		{
			_activity.HideProgressDialog();
			// The flag is recorded before branching, even when no MFA is needed.
			_activity.MyPayApplication.HasMfaEnabled = setup.Requires2FA;

			if (setup.Requires2FA)
			{
				// Guests can only use the code authenticator. Other users prefer a registered
				// device, then the authenticator, and otherwise go to the declaration screen.
				if (_activity.MyPayApplication.UserRole == UserRoles.Guest)
				{
					if (setup.HasSetupAuthenticator)
					{
						AuthenticateWithCodeAuthenticator();
					}
					else
					{
                        _activity.ShowAlertDialog(UIConstants.GetGuestLoginFailedText(), null);
                    }
				}
				else
				{
					if (setup.HasRegisteredDevice)
					{
						AuthenticateWithRegisteredDevice();
					}
					else if (setup.HasSetupAuthenticator)
					{
						AuthenticateWithCodeAuthenticator();
					}
					else
					{
						_activity.HideProgressDialog();
						ShowMfaDeclarationActivity();
					}
				}
			}
			else
			{
				LoadMyPayAccessInfo();
			}
		}

		void ShowMfaDeclarationActivity()
		{
			// The result comes back to the activity's OnActivityResult with MfaDeclarationActivity.ACTIVITY_CODE.
			_activity.StartActivityForResult(new Intent(_activity, typeof(MfaDeclarationActivity)), MfaDeclarationActivity.ACTIVITY_CODE);
		}

		/// <summary>
		/// Use auth result from the device authentication service
		/// </summary>
		void AuthenticateWithRegisteredDevice()
		{
			var auth = new Auth(MfaHelper.GetDeviceModel(), MfaHelper.GetOperatingSystem(), ApiRequest.Username, _activity.MyPayApplication.UniqueID, _activity.MyPayApplication.SsaToken);
			var retryCounter = 0;

			_activity.ShowProgressDialog("Authenticating...");
			Core.ServiceAccessLayer.API.MFA.MfaAuth(auth, response =>
			{
				// A false result that carries a token is treated as a challenge. The device code
				// is derived from that token and the request is sent again, with its result going
				// straight to OnAuthenticated.
				if (response.Result == false && !string.IsNullOrEmpty(response.Token))
				{
					if (retryCounter < Core.ServiceAccessLayer.API.MFA.MAX_RETRY_COUNT)
					{
						retryCounter++;
						auth.DeviceCode = Auth.GetDeviceCode(auth.DeviceId, response.Token);
						Core.ServiceAccessLayer.API.MFA.MfaAuth(auth, OnAuthenticated, OnAuthenticationFailed);
					}
					else
					{
						_activity.ShowAlertDialog("Failed to approve login request.", null);
					}
				}
				else
				{
					OnAuthenticated(response);
				}
			}, OnAuthenticationFailed);
		}

		/// <summary>
		/// Request PIN from user...User will input PIN and PIN will be authenticated with ssa
		/// </summary>
		void AuthenticateWithCodeAuthenticator()
		{
			var intent = new Intent(_activity, typeof(CodeAuthenticationActivity));

			// The PasswordLogin extra is added only when this helper runs from LoginActivity.
			if (_activity is LoginActivity)
			{
				intent.PutExtra("PasswordLogin", true);
			}
			intent.PutExtra("pushBundle", _activity.Intent.GetBundleExtra("pushBundle"));

			_activity.StartActivityForResult(intent, CodeAuthenticationActivity.ACTIVITY_CODE);
		}

		public void RegisterDevice()
		{
			var auth = _activity.MyPayApplication.GetRegisterDeviceAuthDetails();
			_activity.ShowProgressDialog("Registering device...");

			// Success takes the same path as device authentication, storing tokens and loading
			// access info.
			Core.ServiceAccessLayer.API.MFA.RegisterDevice(auth, OnAuthenticated, OnAuthenticationFailed);
		}

		void OnAuthenticated(MfaResponse response)
		{
			_activity.MyPayApplication.SsaToken = response.Token;
			ApiRequest.MfaToken = response.MfaToken;

			LoadMyPayAccessInfo();
		}

		bool OnAuthenticationFailed(Exception ex, string message)
		{
			string errorMessage;

			// A protocol error means the server replied with an error status, so its message is
			// shown. Other failures show the exception text.
			if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
			{
				errorMessage = message;
			}
			else
			{
				errorMessage = ex.Message;
			}

			_activity.ShowAlertDialog(errorMessage, null);

			return true;
		}

		public void LoadMyPayAccessInfo()
		{
			var accessInfoTask = Navigation.GetMyPayAccessInfo(LoginFailed);

			// The callback runs only after the access info has been stored in NavigateToMyPay.
			ApiRequest.ProcessTasks(new[] { accessInfoTask }, NavigateToMyPay, LoginFailed);
		}

		void NavigateToMyPay(System.Threading.Tasks.Task[] completedTasks)
		{
			// Index 0 is the access info task, the only one passed to ProcessTasks.
			_activity.MyPayApplication.MyPayAccessInfo = (completedTasks[0] as System.Threading.Tasks.Task<MyPayAccessInfo>).Result;
			_callback();
		}
	}
}
