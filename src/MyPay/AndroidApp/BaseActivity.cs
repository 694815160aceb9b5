using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Helper;
using MyPay.AndroidApp.Services;
using MyPay.Common.Model;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace MyPay.AndroidApp
{
    /// <summary>
    /// Base of the app's activities: the application object, the progress, alert and prompt
    /// dialogs, toasts and the keyboard, analytics hits, push registration and the way back to
    /// the login screens. A touch outside a text box hides the keyboard.
    /// </summary>
    public class BaseActivity : AppCompatActivity, View.IOnTouchListener
    {
        private ProgressDialog _progressDialog;

        public MyPayApplication MyPayApplication
        {
            get { return (MyPayApplication)Application; }
        }

        public void ShowProgressDialog(string message)
        {
            HideProgressDialog();
            _progressDialog = ProgressDialog.Show(this, null, message, true, false);
        }

        public void HideProgressDialog()
        {
            _progressDialog?.Dismiss();
            _progressDialog = null;
        }

        public void ShowAlertDialog(string message, EventHandler<DialogClickEventArgs> onOk = null)
        {
            ShowAlertDialogWithTitle(null, message, onOk);
        }

        public void ShowAlertDialogWithTitle(string title, string message, EventHandler<DialogClickEventArgs> onOk)
        {
            HideProgressDialog();
            new AlertDialog.Builder(this)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetPositiveButton(GetString(Resource.String.Ok), onOk ?? delegate { })
                .Show();
        }

        /// <summary>
        /// A prompt with two buttons; a null handler only closes the prompt.
        /// </summary>
        public void ShowPrompt(string title, string message, EventHandler<DialogClickEventArgs> onPositive, EventHandler<DialogClickEventArgs> onNegative, string positiveText, string negativeText)
        {
            new AlertDialog.Builder(this)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetPositiveButton(positiveText, onPositive ?? delegate { })
                .SetNegativeButton(negativeText, onNegative ?? delegate { })
                .Show();
        }

        /// <summary>
        /// Shows the message as a toast; with a view given, that view takes the focus too.
        /// </summary>
        public void ShowToastMessage(string message, View view = null)
        {
            view?.RequestFocus();
            Toast.MakeText(this, message, ToastLength.Long).Show();
        }

        public void ShowKeyboard(View view)
        {
            view.RequestFocus();
            ((InputMethodManager)GetSystemService(InputMethodService)).ShowSoftInput(view, ShowSoftInputFlags.Implicit);
        }

        public void HideKeyboard()
        {
            if (CurrentFocus != null)
            {
                ((InputMethodManager)GetSystemService(InputMethodService)).HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            HideKeyboard();
            return false;
        }

        /// <summary>
        /// Hides the progress dialog and shows the message; an error is always handled here.
        /// </summary>
        public virtual bool HandleException(Exception ex, string message)
        {
            HideProgressDialog();
            ShowAlertDialog(message);
            return true;
        }

        public void SendGAScreenHit(string screenName)
        {
            MyPayApplication.Tracker.SetScreenName(screenName);
            MyPayApplication.Tracker.Send(new HitBuilders.ScreenViewBuilder().Build());
        }

        public void SendAppCenterScreenHit(string screenName)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(screenName);
        }

        public void SendGAEvent(GAEvent gaEvent)
        {
            MyPayApplication.Tracker.Send(new HitBuilders.EventBuilder()
                .SetCategory(gaEvent.Category.ToString())
                .SetAction(gaEvent.Action.ToString())
                .SetLabel(gaEvent.Label)
                .Build());
        }

        public void ShowWhatIsMyPayDialog()
        {
            new WhatIsMyPayFragment().Show(FragmentManager.BeginTransaction(), nameof(WhatIsMyPayFragment));
        }

        /// <summary>
        /// Opens the PIN screen where a PIN is set up, else the login screen, with the given extras,
        /// and closes every screen behind it.
        /// </summary>
        public void NavigateToLogin(Bundle extras)
        {
            var intent = new Intent(this, MyPayApplication.UsePin ? typeof(LoginPinActivity) : typeof(LoginActivity));
            if (extras != null)
            {
                intent.PutExtras(extras);
            }

            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Ends the session on the server, then on the device, whatever the server answers, and
        /// goes back to the login screens.
        /// </summary>
        public void Logout(Bundle extras)
        {
            ShowProgressDialog("Logging out...");
            Func<Exception, string, bool> signOut = (ex, message) =>
            {
                HideProgressDialog();
                ApiRequest.Token = null;
                ApiRequest.MfaToken = null;
                SharedPreferencesHelper.SaveBooleanValue(this, GetString(Resource.String.isLoggedIn), false);
                NavigateToLogin(extras);
                return true;
            };
            Authorize.Logout(response => signOut(null, response), signOut);
        }

        /// <summary>
        /// Registers this device with the push back end; onRegistered runs once it is known there.
        /// Without a PIN set up on this phone it says so and starts nothing.
        /// </summary>
        public bool RegisterForPush(Action onRegistered, Func<Exception, string, bool> onError)
        {
            if (!MyPayApplication.UsePin)
            {
                ShowAlertDialog(UIConstants.PINMustBeSetForPushDialog);
                return false;
            }

            FcmService.RegisterDevice(this, (status, args) =>
            {
                if (status == PushRegistrationStatus.Success)
                {
                    onRegistered();
                }
                else
                {
                    var exception = args as Exception;
                    onError(exception, exception?.Message ?? "Push notifications could not be turned on.");
                }
            });
            return true;
        }

        /// <summary>
        /// Removes the registration the back end gave this device when it was registered.
        /// </summary>
        public void UnregisterForPush(Action<string> onUnregistered, Func<Exception, string, bool> onError)
        {
            var preferences = GetSharedPreferences(MyPayApplication.PreferencesFileName, FileCreationMode.Private);
            FcmService.UnregisterBackend(onUnregistered, onError, preferences.GetInt(GetString(Resource.String.prevDevId), 0));
        }
    }
}
