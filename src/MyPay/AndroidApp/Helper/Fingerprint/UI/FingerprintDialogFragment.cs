/*
 * Hosts the fingerprint login prompt as a dialog whose icon and message text are driven from
 * outside through UpdateDialogMessage. On failure it shows an error and, through a Handler,
 * restores the hint after ERROR_TIMEOUT_MILLIS, or dismisses the dialog instead when the caller
 * reported a lockout. On success it shows a confirmation and dismisses after SUCCESS_DELAY_MILLIS.
 * Pausing or dismissing stops the current authentication held by the FingerprintHelper singleton,
 * and dismissing also releases it. The views and Handler exist only after OnCreateView, so updates
 * must come after that.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using MyPay.AndroidApp.Fragments;
using AndroidX.ViewPager.Widget;
using Firebase.Messaging;
using MyPay.AndroidApp.Helper;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using MyPay.Core.ServiceAccessLayer.API;
using Object = Java.Lang.Object;

namespace MyPay.AndroidApp.Helper.Fingerprint.UI
{
    public class FingerprintDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public delegate void ButtonTapHandler(int responseCode, string message);

        public static readonly string TAG = typeof(FingerprintDialogFragment).Name;
        public static readonly long ERROR_TIMEOUT_MILLIS = 2000L;
        public static readonly long SUCCESS_DELAY_MILLIS = 1500L;
        private ImageView _icon;
        private TextView _errorTextView;
        /// <summary>
        /// Posts the delayed reset and dismiss actions; each RemoveCallbacksAndMessages(null) call
        /// clears all of them at once.
        /// </summary>
        private Handler _handler;

        /// <summary>
        /// Set by each UpdateDialogMessage call; when true, the next reset closes the dialog
        /// instead of restoring the hint.
        /// </summary>
        private bool _lockedOut;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(StyleNormal, 16974393);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.SetTitle(GetString(Resource.String.LoginFingerprintTitle));
            Dialog.SetCanceledOnTouchOutside(false);
            // Dismissal of the underlying dialog also dismisses the fragment, so the OnDismiss
            // cleanup runs.
            Dialog.DismissEvent += delegate
            {
                this.Dismiss();
            };

            var dialogView = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService))
                .Inflate(Resource.Layout.fingerprint_dialog_layout, null);

            _icon = (ImageView)dialogView.FindViewById(Resource.Id.fingerprint_icon);
            _errorTextView = (TextView)dialogView.FindViewById(Resource.Id.fingerprint_error);

            _handler = new Handler();

            // Do nothing and dismiss the dialog when cancel is pressed
            var cancelButton = dialogView.FindViewById<Button>(Resource.Id.cancel_button);
            cancelButton.Click += (sender, e) => this.Dismiss();

            return dialogView;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            // Drops pending resets and the delayed success dismiss, so none of them fire while the
            // fragment is paused.
            _handler.RemoveCallbacksAndMessages(null);
            // Stoping the authentication when the dialog is not visible
            if (FingerprintHelper.GetInstance().CurrentInstance != null)
            {
                FingerprintHelper.GetInstance().CurrentInstance.StopAuthenticate();
            }
            base.OnPause();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Stoping the authentication when the dialog is not visible
            if (FingerprintHelper.GetInstance().CurrentInstance != null)
            {
                FingerprintHelper.GetInstance().CurrentInstance.StopAuthenticate();
            }
            // Only dismissal calls ReleaseFingerprint; pausing just stops authentication.
            FingerprintHelper.GetInstance().ReleaseFingerprint();
            base.OnDismiss(dialog);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
        }

        /// <summary>
        /// Records the lockout flag first, so a later reset knows whether to dismiss. For example,
        /// isSuccess false with isLockedOut true shows the error, and 2000 ms later the dialog
        /// closes.
        /// </summary>
        public void UpdateDialogMessage(bool isSuccess, string message, bool isLockedOut,
            bool autoResetErrorText = true)
        {
            _lockedOut = isLockedOut;
            if (isSuccess)
            {
                OnAuthenticationSucceeded();
            }
            else
            {
                ShowError(message, autoResetErrorText);
            }
        }

        private void ShowError(String error, bool autoResetErrorText)
        {
            _icon?.SetImageResource(Resource.Drawable.ic_fingerprint_error);

            if (_errorTextView != null)
            {
                _errorTextView.Text = error;
                _errorTextView.SetTextColor(new Android.Graphics.Color(ContextCompat
                    .GetColor(Activity, Resource.Color.colorSalmon)));
            }

            // With autoResetErrorText false, the error stays until ResetErrorText is called.
            // Otherwise any pending action, including a success dismiss, is cancelled before a
            // single reset is scheduled, so repeated errors restart the 2000 ms wait.
            if (autoResetErrorText)
            {
                // Remove the cancel sent after a success
                _handler?.RemoveCallbacksAndMessages(null);

                // After displaying an anoying message, return the original one
                _handler?.PostDelayed(ResetErrorTextRunnable, ERROR_TIMEOUT_MILLIS);
            }
        }

        public void ResetErrorText()
        {
            ResetErrorTextRunnable();
        }

        /// <summary>
        /// Shared by the timer and ResetErrorText. When locked out it dismisses and leaves the
        /// views untouched; otherwise it restores the hint text, its colour and the normal icon.
        /// </summary>
        private void ResetErrorTextRunnable()
        {
            if (_lockedOut)
            {
                Dismiss();
                return;
            }
            else
            {
                if (_errorTextView != null)
                {
                    _errorTextView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor
                        (Activity, Resource.Color.colorText_Light)));
                    _errorTextView.Text = _errorTextView.Resources.GetString(Resource.String.LoginFingerprintHint);
                }
            }
            _icon?.SetImageResource(Resource.Drawable.fingerprint_ic);
        }

        /// <summary>
        /// Unlike ShowError, this uses the icon, text view and handler without null checks, so
        /// OnCreateView must have run first. Pending resets are cleared so an earlier error timer
        /// cannot overwrite the success text before the 1500 ms dismiss.
        /// </summary>
        public void OnAuthenticationSucceeded()
        {
            _handler.RemoveCallbacksAndMessages(null);

            _icon.SetImageResource(Resource.Drawable.ic_fingerprint_success);
            _errorTextView.SetTextColor(new Android.Graphics.Color(ContextCompat.
                GetColor (Activity, Resource.Color.colorAccentSecondLight)));
            _errorTextView.Text = _errorTextView.Resources.GetString(Resource.String.LoginFingerprintAuthenticated);

            _handler.PostDelayed(this.Dismiss, SUCCESS_DELAY_MILLIS);
        }
    }
}
