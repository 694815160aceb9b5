/*
 * Callbacks for fingerprint authentication through AndroidX FingerprintManagerCompat: error, help,
 * success and failure, plus a failure carrying a plain message.
 */
using Java.Lang;

namespace MyPay.AndroidApp.Helper.Fingerprint
{
    internal interface IGoogleFingerAuthenticationCallback
    {
        void OnAuthenticationError(int errMsgId, ICharSequence errString);
        void OnAuthenticationHelp(int helpMsgId, ICharSequence helpString);
        void OnAuthenticationSucceeded(AndroidX.Core.Hardware.Fingerprint.FingerprintManagerCompat.AuthenticationResult result);
        void OnAuthenticationFailed();
        void OnFailedAuthentication(string message);
    }
}
