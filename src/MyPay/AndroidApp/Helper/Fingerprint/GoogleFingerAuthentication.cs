using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;
using AndroidX.Core.Hardware.Fingerprint;
using Java.Lang;

namespace MyPay.AndroidApp.Helper.Fingerprint
{
    /// <summary>
    /// Fingerprint authentication through the platform fingerprint manager. Each reply goes to the
    /// handler given to StartAuthenticate: a success, a failure the user can retry (finger not
    /// recognised, sensor help), or an error that ends the authentication, such as a lock-out.
    /// </summary>
    public class GoogleFingerAuthentication : FingerprintManagerCompat.AuthenticationCallback, IGoogleFingerAuthenticationCallback
    {
        private const string NotRecognisedMessage = "Fingerprint not recognised. Try again.";

        /// <summary>
        /// FINGERPRINT_ERROR_CANCELED, the error that follows StopAuthenticate.
        /// </summary>
        private const int ErrorCanceled = 5;

        private readonly Context _context;
        private readonly FingerprintManagerCompat _fingerprintManager;
        private CancellationSignal _cancellationSignal;
        private AuthenticateReplyHandler _replyHandler;

        public GoogleFingerAuthentication(Context context)
        {
            _context = context;
            _fingerprintManager = FingerprintManagerCompat.From(context);
        }

        /// <summary>
        /// True from StartAuthenticate until a success, an error or StopAuthenticate.
        /// </summary>
        public bool IsAuthenticating => _cancellationSignal != null;

        public bool IsSupportedTouchId()
        {
            return GetDeviceTouchIdStatus() != FingerprintStatus.NotSupportTouchId;
        }

        /// <summary>
        /// Without the fingerprint permission the sensor cannot be used, so it counts as missing.
        /// </summary>
        public FingerprintStatus GetDeviceTouchIdStatus()
        {
            if (ContextCompat.CheckSelfPermission(_context, Manifest.Permission.UseFingerprint) != Permission.Granted
                || !_fingerprintManager.IsHardwareDetected)
            {
                return FingerprintStatus.NotSupportTouchId;
            }
            return _fingerprintManager.HasEnrolledFingerprints ? FingerprintStatus.HasEnrolledTouchId : FingerprintStatus.HasTouchId;
        }

        public void StartAuthenticate(AuthenticateReplyHandler replyHandler)
        {
            StopAuthenticate();
            _replyHandler = replyHandler;
            _cancellationSignal = new CancellationSignal();
            _fingerprintManager.Authenticate(null, 0, _cancellationSignal, this, null);
        }

        /// <summary>
        /// Nothing is reported after a stop.
        /// </summary>
        public void StopAuthenticate()
        {
            var cancellationSignal = _cancellationSignal;
            _cancellationSignal = null;
            _replyHandler = null;
            cancellationSignal?.Cancel();
        }

        public override void OnAuthenticationSucceeded(FingerprintManagerCompat.AuthenticationResult result)
        {
            EndAuthentication()?.Invoke(true);
        }

        public override void OnAuthenticationFailed()
        {
            OnFailedAuthentication(NotRecognisedMessage);
        }

        public override void OnAuthenticationHelp(int helpMsgId, ICharSequence helpString)
        {
            OnFailedAuthentication(helpString?.ToString());
        }

        public override void OnAuthenticationError(int errMsgId, ICharSequence errString)
        {
            if (errMsgId == ErrorCanceled)
            {
                return;
            }
            EndAuthentication()?.Invoke(false, errString?.ToString());
        }

        public void OnFailedAuthentication(string message)
        {
            _replyHandler?.Invoke(false, message);
        }

        private AuthenticateReplyHandler EndAuthentication()
        {
            var replyHandler = _replyHandler;
            _cancellationSignal = null;
            _replyHandler = null;
            return replyHandler;
        }
    }
}
