/*
 * Handles username and password sign-in: it checks both fields, looks up the environment base URL
 * for the username, then logs in through LoginHelper. The starting UserRole comes from the
 * launching intent. After a successful login, LoginCallback uses that role to offer PIN setup,
 * offer a PIN reset or go straight to HomeActivity. Screens started for a result report back
 * through OnActivityResult, which either registers the device or re-enters LoginCallback. Failures
 * mentioning a password are handled here; others are passed to LoginHelper.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model;
using MyPay.Core.API;
using ApiRequest = MyPay.Core.API.ApiRequest;

namespace MyPay.AndroidApp
{
    [Activity(
        Label = "Login",
        MainLauncher = false,
        Theme = "@style/MyPayTheme.Login",
        Exported = false,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity
    {
        private EditText _usernameTextbox;
        private EditText _passwordTextbox;
        private Button _loginButton;
        /// <summary>
        /// Created for each login attempt in ExecuteLogin. LoginFailed and OnActivityResult use it,
        /// so they rely on a login having been started.
        /// </summary>
        private LoginHelper _loginHelper;
        /// <summary>
        /// Password captured at submit time. It is used for the login call and, when PIN setup is
        /// chosen, passed to HomeActivity as passwordKey.
        /// </summary>
        private string _password;

        #region View events
 
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Login);
 
            // Clears any token from an earlier session before a new login.
            ApiRequest.Token = string.Empty;

            // LoginPinActivity passes None for forgot PIN and RegisteredMainUserWithLoginRequired
            // for change login. Without the extra the role defaults to None.
            if (Intent.Extras != null && Intent.Extras.ContainsKey("userRole"))
            {
                MyPayApplication.UserRole =
                    (UserRoles) Intent.Extras.GetInt("userRole");
            }
            else
            {
                MyPayApplication.UserRole = UserRoles.None;
            }

            _usernameTextbox = FindViewById<EditText>(Resource.Id.username);
            _passwordTextbox = FindViewById<EditText>(Resource.Id.password);
            _passwordTextbox.EditorAction += new EventHandler<TextView.EditorActionEventArgs>(PasswordTextbox_EditorAction);
 
            // Keeps the password field in the same typeface as the username field.
            _passwordTextbox.Typeface = _usernameTextbox.Typeface;
            _loginButton = FindViewById<Button>(Resource.Id.login_button);
            _loginButton.Click += delegate
            {
                _password = _passwordTextbox.Text;
                ExecuteLogin();
            };
 
            FindViewById(Resource.Id.whatismypay_text).Click += delegate
            {
                ShowWhatIsMyPayDialog();
            };
 
            FindViewById(Resource.Id.forgot_password_text).Click += delegate
            {
                ShowForgotPasswordDialog();
            };
 
            var loginLayout = FindViewById<View>(Resource.Id.login_layout);
            EventHelper.SetupTouchListener(loginLayout, this);
 
            // A returning main user with a stored username only enters the password; the username
            // field is filled in and locked.
            if (MyPayApplication.UserRole == UserRoles.Main
                && !string.IsNullOrEmpty(MyPayApplication.Username))
            {
                _usernameTextbox.Text = MyPayApplication.Username;
                _usernameTextbox.Enabled = false;
            }
        }
 
        protected override void OnResume()
        {
            base.OnResume();
            // The password is cleared on every resume, so it is not shown again when the user
            // comes back.
            _passwordTextbox.Text = string.Empty;

            // Focus goes to the first field that still needs input.
            ShowKeyboard(
                string.IsNullOrEmpty(_usernameTextbox.Text) ? _usernameTextbox : _passwordTextbox);
 
            SendGAScreenHit(Title);
            SendAppCenterScreenHit(Title);
        }

        private void PasswordTextbox_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the Done key submits; other editor actions are ignored.
            if (e.ActionId.Equals(ImeAction.Done))
            {
                _password = _passwordTextbox.Text;
                ExecuteLogin();
            }
        }

        private void ExecuteLogin()
        {
            if (string.IsNullOrEmpty(_usernameTextbox.Text))
            {
                ShowToastMessage("Username is required", _usernameTextbox);
                _usernameTextbox.RequestFocus();
                return;
            }
 
            if (string.IsNullOrEmpty(_passwordTextbox.Text))
            {
                ShowToastMessage("Password is required", _passwordTextbox);
                _passwordTextbox.RequestFocus();
                return;
            }
 
            ShowProgressDialog("Logging in...");
 
            // Cleared so no earlier environment's URL is used until GetEnvironment supplies one.
            ApiRequest.BaseUrl = null;
            // Created before GetEnvironment because LoginFailed, which that call may invoke,
            // forwards non-password errors to this helper.
            _loginHelper = new LoginHelper(this, LoginCallback, LoginFailed);
 
            // The environment is resolved from the username, and on success the flow continues in
            // GetEnvironmentSuccess.
            Authorize.GetEnvironment(_usernameTextbox.Text, GetEnvironmentSuccess, LoginFailed);
        }
 
        private void GetEnvironmentSuccess(string url)
        {
            ApiRequest.BaseUrl = url;
            // The password captured by the button or the Done key is sent here.
            _loginHelper.LoginWithPassword(_usernameTextbox.Text, _password);
        }
 
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                // MfaDeclarationActivity.ACTIVITY_CODE is followed by device registration, and
                // CodeAuthenticationActivity.ACTIVITY_CODE by the normal post-login flow once
                // the code check succeeds.
                if (requestCode == MfaDeclarationActivity.ACTIVITY_CODE)
                {
                    _loginHelper.RegisterDevice();
                }
                else if (requestCode == CodeAuthenticationActivity.ACTIVITY_CODE)
                {
                    LoginCallback();
                }
            }
        }
 
        #endregion
 
        #region Navigation
 
        private void ShowHomeView(bool setupPin)
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            // Choosing PIN setup makes the user Main and hands HomeActivity the SetupPin flag
            // together with the password.
            if (setupPin)
            {
                MyPayApplication.UserRole = UserRoles.Main;
                intent.PutExtra("SetupPin", true);
                intent.PutExtra("passwordKey", _password);
            }
 
            // Any push bundle from the launching intent is forwarded to HomeActivity.
            if (Intent.Extras != null)
            {
                intent.PutExtra("pushBundle", Intent.Extras.GetBundle("pushBundle"));
            }
            StartActivity(intent);
        }
 
        private void ShowForgotPasswordDialog()
        {
            var ft = FragmentManager.BeginTransaction();
            var newFragment = new Fragments.ForgotPasswordFragment();
            newFragment.Show(ft, "forgot_password");
        }
 
        /// <summary>
        /// Positive-button handler shared by both PIN prompts.
        /// </summary>
        private void SetupPinHandler(object sender, DialogClickEventArgs dialogClickEventArgs)
        {
            ShowHomeView(true);
        }
 
        #endregion
 
        #region Helper methods
 
        private void LoginCallback()
        {
            HideProgressDialog();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // The role decides what comes next: None, or a changed login, offers PIN setup, Main
            // offers a PIN reset, Guest goes straight home, and any other role does nothing here.
            switch (MyPayApplication.UserRole)
            {
                default:
                {
                    break;
                }

                case UserRoles.None:
                case UserRoles.RegisteredMainUserWithLoginRequired:
                {
                    ShowSetUpPinPrompt();
                    break;
                }
 
                case UserRoles.Main:
                {
                    ShowResetPinPrompt();
                    break;
                }
 
                case UserRoles.Guest:
                {
                    ShowHomeView(false);
                    break;
                }
            }
        }
 
        public bool LoginFailed(Exception ex, string message)
        {
            // Matches both "Password" and "password". Such errors get an alert whose callback
            // refocuses the password field with its text selected, and the method returns true
            // without calling LoginHelper.
            if (message.Contains("assword"))
            {
                ShowAlertDialog(message, delegate
                {
                    if (message.Contains("assword"))
                    {
                        ShowKeyboard(_passwordTextbox);
                        _passwordTextbox.SelectAll();
                    }
                }); 
                return true;
            }
            // Any other failure is delegated to LoginHelper, and its return value is passed back.
            return _loginHelper.LoginFailed(ex, message);
        }
 
        private void ShowSetUpPinPrompt()
        {
            // Cancel still goes home, just without PIN setup.
            ShowPrompt("Set up PIN", "Log in is faster and easier with a PIN", SetupPinHandler, delegate { ShowHomeView(false); },
                "Set PIN now", "Cancel");
        }
 
        private void ShowResetPinPrompt()
        {
            // Same flow as the setup prompt, but with reset wording for a user who already has the
            // Main role.
            ShowPrompt("Reset PIN", "Would you like to reset your PIN now?", SetupPinHandler,
                delegate { ShowHomeView(false); }, "RESET PIN", "DON'T RESET");
        }
 
        #endregion
    }
}
