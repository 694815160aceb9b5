/*
 * Signs in a returning main user with a four-digit PIN or a fingerprint, using the username stored
 * on the application object. Keypad presses build _pinNumberTyped, shown as dots, and the fourth
 * digit starts Login. A recognised fingerprint also starts Login. Both paths resolve the
 * environment URL first and then call the matching LoginHelper method. A successful login opens
 * HomeActivity with any push bundle, and an OK MFA declaration result triggers device
 * registration. Links under the keypad return to LoginActivity with a role that decides its
 * post-login prompt, and a toolbar revealed by the fingerprint button slides away.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using MyPay.AndroidApp.Helper;
using MyPay.AndroidApp.Helper.Fingerprint;
using MyPay.AndroidApp.Helper.Fingerprint.UI;
using MyPay.Common.Model;
using MyPay.Core.API;
using Permission = Android.Content.PM.Permission;
using ApiRequest = MyPay.Core.API.ApiRequest;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MyPay.AndroidApp
{
    [Activity(
        Label = "Login With Pin",
        MainLauncher = false,
        Theme = "@style/MyPayTheme.Login",
        Exported = false,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginPinActivity : BaseActivity
    {
        /// <summary>
        /// Digits typed so far, at most four; cleared on each resume.
        /// </summary>
        string _pinNumberTyped = string.Empty;
        /// <summary>
        /// The four mask boxes, filled in SetupButtonEvents.
        /// </summary>
        List<TextView> _pinBoxes;
        /// <summary>
        /// Replaced on every Login call; OnActivityResult uses the latest one.
        /// </summary>
        private LoginHelper _loginHelper;
        private Toolbar _menuActionToolbar;

        #region Override methods
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LoginPin);
            
            // Drops any earlier session token before a new login.
            ApiRequest.Token = string.Empty;

            FindViewById(Resource.Id.buttons_layout).Visibility = ViewStates.Visible;
            FindViewById(Resource.Id.pin_layout).Visibility = ViewStates.Gone;

            _menuActionToolbar = FindViewById<Toolbar>(Resource.Id.menu_action_toolbar);
            _menuActionToolbar.Visibility = ViewStates.Visible;

            // The toolbar becomes the action bar but stays hidden until the fingerprint button
            // shows it. Its close icon slides it away through DismissToolbar.
            SetSupportActionBar(_menuActionToolbar);
            _menuActionToolbar.NavigationIcon = ContextCompat.GetDrawable(this, Resource.Drawable.CloseX);

            _menuActionToolbar.NavigationClick += delegate(object sender, Toolbar.NavigationClickEventArgs e)
            {
                DismissToolbar();
            };

            SupportActionBar.Title = null;
            SupportActionBar.Hide();

            SetupButtonEvents();
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum]Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Forwarded so the shared FingerprintHelper instance also receives the permission
            // result.
            FingerprintHelper.GetInstance().OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Any open fingerprint dialog is closed when the activity stops. Exceptions while
            // dismissing are swallowed so stopping carries on.
            try
            {
                (SupportFragmentManager.FindFragmentByTag(FingerprintDialogFragment.TAG) as FingerprintDialogFragment)?.Dismiss();
            }
            catch {}           
        }
 
        protected override void OnResume()
        {
            base.OnResume();
            // Sets the Main role on every resume, so a role set elsewhere does not carry into PIN
            // login.
            MyPayApplication.UserRole = UserRoles.Main;

            // Starts each visit with an empty PIN, so digits from an earlier visit are gone.
            ClearPin();
 
            SendGAScreenHit(Title);
            SendAppCenterScreenHit(Title);
        }

        protected override void OnResumeFragments()
        {
            if (MyPayApplication.UseFingerprint)
            {
                // Shown on each fragment resume while fingerprint use is enabled; a match calls
                // SubmitOnTouchIdRecognized.
                FingerprintHelper.GetInstance().ShowAuthenticateFingerDialog(this, SubmitOnTouchIdRecognized);
            }
            base.OnResumeFragments();
        }

        #endregion

      
        #region Setup View Events and Helper the view

        private void ToggleToolbarVisibility()
        {
            // Moves to Height minus the current offset, so it alternates. With Height 56 and
            // offset 0 it goes to 56, and from 56 back to 0. The null check covers calls made
            // before OnCreate sets the field.
            _menuActionToolbar?.Animate().
                TranslationY(_menuActionToolbar.Height - _menuActionToolbar.TranslationY).
                SetInterpolator(new AccelerateInterpolator(2));
        }

        private void DismissToolbar()
        {
            // Acts only when the toolbar is at offset 0, so it only ever slides the toolbar away,
            // never back.
            if (_menuActionToolbar != null && _menuActionToolbar.TranslationY == 0)
            {
                ToggleToolbarVisibility();
            }
        }

        private void SetupButtonEvents()
        {
            var pin1 = FindViewById<TextView>(Resource.Id.authentication_pin1);
            var pin2 = FindViewById<TextView>(Resource.Id.authentication_pin2);
            var pin3 = FindViewById<TextView>(Resource.Id.authentication_pin3);
            var pin4 = FindViewById<TextView>(Resource.Id.authentication_pin4);

            // Order matches the index used in UpdatePinDisplay, and the four boxes pair with the
            // fixed length 4 in UpdateForNumberButton.
            _pinBoxes = new List<TextView> { pin1, pin2, pin3, pin4 };

            var zeroButton = FindViewById(Resource.Id.keypadBtn0);
            var oneButton = FindViewById(Resource.Id.keypadBtn1);
            var twoButton = FindViewById(Resource.Id.keypadBtn2);
            var threeButton = FindViewById(Resource.Id.keypadBtn3);
            var fourButton = FindViewById(Resource.Id.keypadBtn4);
            var fiveButton = FindViewById(Resource.Id.keypadBtn5);
            var sixButton = FindViewById(Resource.Id.keypadBtn6);
            var sevenButton = FindViewById(Resource.Id.keypadBtn7);
            var eightButton = FindViewById(Resource.Id.keypadBtn8);
            var nineButton = FindViewById(Resource.Id.keypadBtn9);
            var backspaceButton = FindViewById(Resource.Id.backspace_layout);
            var touchButton = FindViewById(Resource.Id.finger_print_layout);
            // The fingerprint key is made visible here. Its first tap reveals the hidden action
            // bar, and later taps toggle the toolbar's slide.
            touchButton.Visibility = ViewStates.Visible;

            zeroButton.Click += NumberButtonClick;
            zeroButton.Tag = GetString(Resource.String.Numeric_Key_0);

            oneButton.Click += NumberButtonClick;
            oneButton.Tag = GetString(Resource.String.Numeric_Key_1);

            twoButton.Click += NumberButtonClick;
            twoButton.Tag = GetString(Resource.String.Numeric_Key_2);

            threeButton.Click += NumberButtonClick;
            threeButton.Tag = GetString(Resource.String.Numeric_Key_3);

            fourButton.Click += NumberButtonClick;
            fourButton.Tag = GetString(Resource.String.Numeric_Key_4);

            fiveButton.Click += NumberButtonClick;
            fiveButton.Tag = GetString(Resource.String.Numeric_Key_5);

            sixButton.Click += NumberButtonClick;
            sixButton.Tag = GetString(Resource.String.Numeric_Key_6);

            sevenButton.Click += NumberButtonClick;
            sevenButton.Tag = GetString(Resource.String.Numeric_Key_7);

            eightButton.Click += NumberButtonClick;
            eightButton.Tag = GetString(Resource.String.Numeric_Key_8);

            nineButton.Click += NumberButtonClick;
            nineButton.Tag = GetString(Resource.String.Numeric_Key_9);

            // All three links share one handler that branches on the view Id.
            FindViewById(Resource.Id.forgot_pin_text).Click += ActionButtonClicked;
            FindViewById(Resource.Id.whatismypay_text).Click += ActionButtonClicked;
            FindViewById(Resource.Id.change_login_text).Click += ActionButtonClicked;

            touchButton.Click += (sender, e) =>
            {
                if (!SupportActionBar.IsShowing)
                {
                    SupportActionBar.Show();
                }
                else
                {
                    ToggleToolbarVisibility();
                }
            };

            backspaceButton.Click += (sender, e) => BackSpaceClicked();

        }

        private void ActionButtonClicked(object sender, EventArgs e)
        {
            var button = sender as View;
            if (button == null) return;

            var bundle = new Bundle();
            switch (button.Id)
            {
                case Resource.Id.forgot_pin_text:
                    // Forgot PIN sends role None, after which LoginActivity offers PIN setup
                    // following a password login. Change login sends
                    // RegisteredMainUserWithLoginRequired, which LoginActivity treats the same
                    // way.
                    bundle.PutInt("userRole", (int)UserRoles.None);
                    GoToMainLogin(bundle);
                    break;
                case Resource.Id.whatismypay_text:
                    ShowWhatIsMyPayDialog();
                    break;
                case Resource.Id.change_login_text:
                    bundle.PutInt("userRole", (int)UserRoles.RegisteredMainUserWithLoginRequired);
                    GoToMainLogin(bundle);
                    break;
            }
            // Every link tap, including the dialog one, also slides the toolbar away.
            DismissToolbar();
        }
        
        private void NumberButtonClick(object sender, EventArgs e)
        {
            // Any key press hides the toolbar first.
            DismissToolbar();
            var button = sender as View;
            if (button != null)
            {
                UpdateForNumberButton(button.Tag.ToString());
            }
        }
 
        private void UpdateForNumberButton(string number)
        {
            // Presses after the fourth digit are ignored. For example "123" plus "4" gives "1234",
            // shows four dots and submits immediately.
            if (_pinNumberTyped.Length < 4)
            {
                _pinNumberTyped += number;
                UpdatePinDisplay();

                if (_pinNumberTyped.Length == 4)
                {
                    SubmitOnPinCompleted();
                }
            }
        }
        #endregion

        #region Login Methods
        private void SubmitOnPinCompleted()
        {
            Login(LoginWithPin);
        }

        private void SubmitOnTouchIdRecognized()
        {
            Login(LoginWithTouchId);
        }

        private void Login(Action<string> handler)
        {
            // A fresh helper for each attempt. Its success callback is NavigateToMyPay, and its
            // failure handler is passed to GetEnvironment.
            _loginHelper = new LoginHelper(this, NavigateToMyPay);
            ShowProgressDialog("Logging in...");

            // Cleared so no old environment URL is used before the lookup returns.
            ApiRequest.BaseUrl = null;
            string username = GetUsernameWithCheck();
            // With no stored username, GetUsernameWithCheck has already reported the error, and no
            // environment lookup is made.
            if (username != string.Empty)
            {
                // handler is LoginWithPin or LoginWithTouchId and receives the resolved base URL.
                Authorize.GetEnvironment(username, handler, _loginHelper.LoginFailed);
            }
        }

        private void LoginWithPin(string url)
        {
            // Sets the resolved base URL, rechecks the username, then sends it with the four typed
            // digits.
            ApiRequest.BaseUrl = url;
            string username = GetUsernameWithCheck();
            if (username != string.Empty)
            {
                _loginHelper.LoginWithPin(username, _pinNumberTyped);
            }
        }

        private void LoginWithTouchId(string url)
        {
            ApiRequest.BaseUrl = url;
            string username = GetUsernameWithCheck();
            if (username != string.Empty)
            {
                // The fingerprint path sends the stored TouchIdToken instead of a PIN.
                _loginHelper.LoginWithTouchId(username, MyPayApplication.TouchIdToken);
            }
        }

        private string GetUsernameWithCheck() 
        {
            string username = MyPayApplication.Username;
            // An empty stored username is reported through HandleException, and empty is returned
            // so callers stop.
            if (username == string.Empty)
            {
                HandleException(null, "No username matches with the PIN.");
                return string.Empty;
            }
            return username;
        }
 
        private void ClearPin()
        {
            _pinNumberTyped = string.Empty;
            UpdatePinDisplay();
        }
        #endregion

        #region Navigation
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // Only MfaDeclarationActivity.ACTIVITY_CODE with an OK result leads to device
            // registration here.
            if (resultCode == Result.Ok && (requestCode == MfaDeclarationActivity.ACTIVITY_CODE))
            {
                _loginHelper.RegisterDevice();
            }
        }
 
        private void UpdatePinDisplay()
        {
            int numberLength = _pinNumberTyped.Length;

            for (int i = 0; i < _pinBoxes.Count; i++)
            {
                // Digits are never shown, only one dot for each entered digit. With two digits the
                // first two boxes show a dot and the last two are blank.
                _pinBoxes[i].Text = i < numberLength ? "●" : "";
            }
        }
 
        private void BackSpaceClicked()
        {
            DismissToolbar();
            // On an empty PIN, backspace does nothing beyond hiding the toolbar.
            if (_pinNumberTyped.Length > 0)
            {
                _pinNumberTyped = _pinNumberTyped.Substring(0, _pinNumberTyped.Length - 1);
                UpdatePinDisplay();
            }
        }
 
        /// <summary>
        /// Opens LoginActivity with the bundle whose userRole extra sets its starting role.
        /// </summary>
        private void GoToMainLogin(Bundle extras = null)
        {
            var intent = new Intent(this, typeof(LoginActivity));
            intent.PutExtras(extras);
            StartActivity(intent);
        }

        /// <summary>
        /// Builds a two-button alert: Cancel dismisses it, and the positive button runs the given
        /// handler.
        /// </summary>
        private void gotoSettings(string message, EventHandler<DialogClickEventArgs> onPositiveButtonClicked = null)
        {
            var alert = new AlertDialog.Builder(this);
            alert.SetMessage(message);
            alert.SetNegativeButton(Resource.String.Settings_Cancel,
                (sender, e) => { (sender as AlertDialog)?.Dismiss(); });
            alert.SetPositiveButton(Resource.String.Goto_Settings, onPositiveButtonClicked);
            alert.Create().Show();
        }

        private void NavigateToMyPay()
        {
            var intent = new Intent(this, typeof(HomeActivity));
            // Any push bundle from the launching intent is forwarded to HomeActivity.
            if (Intent.Extras != null)
            {
                intent.PutExtra("pushBundle", Intent.Extras.GetBundle("pushBundle"));
            }
            StartActivity(intent);
        }
        #endregion
    }
}
