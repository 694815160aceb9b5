/*
 * Collects a six-digit authentication code after a login and checks it with the MFA service.
 * Digits come from the on-screen keypad or, on each resume, from the clipboard. Both paths write
 * the shared _pinNumberTyped string and call UpdatePinDisplay, which fills the six boxes and
 * submits as soon as the string is full. A successful check stores the MFA token and loads access
 * info through LoginHelper, then either returns Result.Ok to the caller or opens HomeActivity. The
 * last submitted code is kept on the application object so the same clipboard value is not filled
 * in twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model;
using MyPay.Common.Model.MFA;
using MyPay.Core.API;
using MyPay.Core.ServiceAccessLayer.API;
using ApiRequest = MyPay.Core.API.ApiRequest;

namespace MyPay.AndroidApp
{
    [Activity(
        Label = "Code Authentication",
        MainLauncher = false,
        Exported = false,
        Theme = "@style/MyPayTheme.Login",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CodeAuthenticationActivity : BaseActivity
    {    
        /// <summary>
        /// Digits entered so far. The keypad path never lets its length pass _pinBoxes.Count, and
        /// reaching that length triggers submission.
        /// </summary>
        string _pinNumberTyped = string.Empty;
        /// <summary>
        /// The six display boxes in order. Its Count is the code length used by both the keypad and
        /// the clipboard checks, so it must be filled in OnCreate before OnResume reads it.
        /// </summary>
        List<TextView> _pinBoxes;
        /// <summary>
        /// Request code under which a caller starts this activity for a result; LoginActivity
        /// matches it in OnActivityResult.
        /// </summary>
        public const int ACTIVITY_CODE = 101;

        #region View events
 
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CodeAuthenticationPIN);

            SetupButtonEvents();
        }

        protected override void OnResume()
        {
            base.OnResume();            
            // Runs on every resume, so a code copied in another app is filled in when the user
            // switches back.
            AutoLoginWithCodeAuthenticator();
        }
        #endregion

        #region Setup Auto Login with Authenticator

        private void AutoLoginWithCodeAuthenticator()
        {
            Android.Content.ClipboardManager clipboard =
                GetSystemService(Context.ClipboardService) as Android.Content.ClipboardManager;
            if (clipboard != null && clipboard.HasPrimaryClip)
            {
                var primaryClip = clipboard.PrimaryClip.GetItemAt(0);

                string clipboardValue = clipboard.Text;

                // Accepts the clip only if it differs from the last submitted code, has exactly
                // six characters and is all digits. For example "482913" after a different code is
                // filled and submitted at once, while "48291" or "48a913" is ignored.
                if (clipboardValue != this.MyPayApplication.PreviousCode &&
                   clipboardValue.Length == _pinBoxes.Count &&
                    TextUtils.IsDigitsOnly(clipboardValue))
                {
                    // Replaces rather than appends, so any half-typed digits are discarded.
                    _pinNumberTyped = clipboardValue;
                    UpdatePinDisplay();
                }
            }
        }
        #endregion

        #region Helper methods
 
        private void SetupButtonEvents()
        {
            var pin1 = FindViewById<TextView>(Resource.Id.authentication_pin1);
            var pin2 = FindViewById<TextView>(Resource.Id.authentication_pin2);
            var pin3 = FindViewById<TextView>(Resource.Id.authentication_pin3);
            var pin4 = FindViewById<TextView>(Resource.Id.authentication_pin4);
            var pin5 = FindViewById<TextView>(Resource.Id.authentication_pin5);
            var pin6 = FindViewById<TextView>(Resource.Id.authentication_pin6);

            // Box order matches the digit index used by UpdatePinDisplay.
            _pinBoxes = new List<TextView> {pin1, pin2, pin3, pin4, pin5, pin6};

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

            zeroButton.Click += NumberButtonClick;
            // Each key's Tag holds the text it appends, and NumberButtonClick reads it back with
            // ToString.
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

            backspaceButton.Click += (sender, e) => BackSpaceClicked();
        }

        private void ActionButtonClicked(object sender, EventArgs e)
        {
            var button = sender as View;
            if (button == null) return;

            var bundle = new Bundle();
        }
        
        private void NumberButtonClick(object sender, EventArgs e)
        {
            var button = sender as View;
            if (button != null)
            {
                UpdateForNumberButton(button.Tag.ToString());
            }
        }
 
        private void UpdateForNumberButton(string number)
        {
            // Presses are ignored once the code is full, so after a rejected code the user must
            // backspace before typing again.
            if (_pinNumberTyped.Length < _pinBoxes.Count)
            {
                _pinNumberTyped += number;
                UpdatePinDisplay();
            }
        }

        public void SubmitOnPinCompleted()
        {
            ShowProgressDialog("Authenticating...");

            // Recorded before the request, whatever the outcome, so a clipboard value equal to
            // this code is not filled in again on the next resume.
            MyPayApplication.PreviousCode = _pinNumberTyped;

            // The code is sent as a time-based token with the current API username; the result
            // arrives in OnAuthenticated and errors go to HandleException.
            MFA.MfaAuthOffline(new AuthOfflineCode { UserName = ApiRequest.Username, TimeBasedToken = _pinNumberTyped }, OnAuthenticated, HandleException);                           
        }

        public void OnAuthenticated(MfaResponse response)
        {
            HideProgressDialog();
            if (response.Result)
            {
                // The token is stored on ApiRequest before LoginHelper loads access info; the
                // helper is given NavigateToMyPay as its callback.
                ApiRequest.MfaToken = response.MfaToken;

                var loginHelper = new LoginHelper(this, NavigateToMyPay);
                loginHelper.LoadMyPayAccessInfo();
            }
            else
            {
                ShowAlertDialog("The authentication code you provided is invalid. Please try again.");
            }
        }

        private void UpdatePinDisplay()
        {
            int numberLength = _pinNumberTyped.Length;

            for (int i = 0; i < _pinBoxes.Count; i++)
            {
                // Box i shows the i-th digit or a blank. With "123" the first three boxes show 1,
                // 2, 3 and the other three are cleared.
                _pinBoxes[i].Text = i < numberLength ? _pinNumberTyped[i].ToString() : "";
            }

            // Both entry paths end here, so a full code is submitted whether it was typed or
            // pasted. Backspace never reaches this branch because it shortens the string.
            if (_pinNumberTyped.Length == _pinBoxes.Count)
            {
                SubmitOnPinCompleted();
            }
        }
 
        private void BackSpaceClicked()
        {
            if (_pinNumberTyped.Length > 0)
            {
                _pinNumberTyped = _pinNumberTyped.Substring(0, _pinNumberTyped.Length - 1);
                UpdatePinDisplay();
            }
        }
 
        private void NavigateToMyPay()
        {
            // A true PasswordLogin extra means the caller expects a result, so the activity
            // returns Ok and finishes. Otherwise HomeActivity is opened directly and the push
            // bundle is carried along.
            if (Intent != null && Intent.GetBooleanExtra("PasswordLogin", false))
            {
                SetResult(Result.Ok);
                this.Finish();
            }
            else
            {
                var intent = new Intent(this, typeof(HomeActivity));
                intent.PutExtra("pushBundle", Intent.GetBundleExtra("pushBundle"));
                StartActivity(intent);
            }
        }
        #endregion
    }
}
