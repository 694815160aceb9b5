using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using MyPay.AndroidApp.Helper.Fingerprint.UI;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.AndroidApp.Helper.Fingerprint
{
    /// <summary>
    /// The app's one fingerprint helper. InitFingerprint makes the current instance for an
    /// activity and ReleaseFingerprint drops it; ShowAuthenticateFingerDialog shows the fingerprint
    /// dialog and runs one authentication through it.
    /// </summary>
    public class FingerprintHelper
    {
        private const int FingerprintPermissionRequestCode = 2001;
        private static readonly FingerprintHelper _instance = new FingerprintHelper();

        private FragmentActivity _activityWaitingForPermission;
        private Action _onRecognizedWaitingForPermission;

        private FingerprintHelper()
        {
        }

        public GoogleFingerAuthentication CurrentInstance { get; private set; }

        public static FingerprintHelper GetInstance()
        {
            return _instance;
        }

        public void InitFingerprint(Activity activity)
        {
            CurrentInstance?.StopAuthenticate();
            CurrentInstance = new GoogleFingerAuthentication(activity);
        }

        /// <summary>
        /// An authentication that is running belongs to the screen that started it, which stops it
        /// itself, so it is left running.
        /// </summary>
        public void ReleaseFingerprint()
        {
            if (CurrentInstance?.IsAuthenticating != true)
            {
                CurrentInstance = null;
            }
        }

        /// <summary>
        /// Goes on with the dialog that waited for the fingerprint permission, once it is granted.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode != FingerprintPermissionRequestCode || _activityWaitingForPermission == null)
            {
                return;
            }

            var activity = _activityWaitingForPermission;
            var onRecognized = _onRecognizedWaitingForPermission;
            _activityWaitingForPermission = null;
            _onRecognizedWaitingForPermission = null;
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                ShowAuthenticateFingerDialog(activity, onRecognized);
            }
        }

        /// <summary>
        /// Does nothing while the dialog is already showing. A device without a usable sensor or
        /// without an enrolled finger gets a toast instead of the dialog. A finger that is not
        /// recognised shows an error that resets; an error that ends the authentication closes
        /// the dialog after showing it.
        /// </summary>
        public void ShowAuthenticateFingerDialog(FragmentActivity activity, Action onRecognized)
        {
            if (activity.SupportFragmentManager.FindFragmentByTag(FingerprintDialogFragment.TAG) != null)
            {
                return;
            }

            if (ContextCompat.CheckSelfPermission(activity, Manifest.Permission.UseFingerprint) != Permission.Granted)
            {
                _activityWaitingForPermission = activity;
                _onRecognizedWaitingForPermission = onRecognized;
                ActivityCompat.RequestPermissions(activity, new[] { Manifest.Permission.UseFingerprint }, FingerprintPermissionRequestCode);
                return;
            }

            InitFingerprint(activity);
            var authentication = CurrentInstance;
            switch (authentication.GetDeviceTouchIdStatus())
            {
                case FingerprintStatus.NotSupportTouchId:
                    Toast.MakeText(activity, UIConstants.FingerprintNotSupported, ToastLength.Long).Show();
                    return;
                case FingerprintStatus.HasTouchId:
                    Toast.MakeText(activity, UIConstants.NoEnrolledFingerprint, ToastLength.Long).Show();
                    return;
            }

            var dialog = new FingerprintDialogFragment();
            dialog.Show(activity.SupportFragmentManager, FingerprintDialogFragment.TAG);
            authentication.StartAuthenticate((success, error) =>
            {
                dialog.UpdateDialogMessage(success, error, !success && !authentication.IsAuthenticating);
                if (success)
                {
                    onRecognized?.Invoke();
                }
            });
        }
    }
}
