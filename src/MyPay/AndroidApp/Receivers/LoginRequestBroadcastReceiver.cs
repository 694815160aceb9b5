namespace MyPay.AndroidApp.Receivers
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using MyPay.AndroidApp.Helper;
    using MyPay.AndroidApp.Services;
    using MyPay.Common.Model.MFA;
    using MyPay.Core.API;
    using MyPay.Core.ServiceAccessLayer.API;
    using System;

    [BroadcastReceiver(Exported = false)]
    public class LoginRequestBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            if (notificationManager != null)
            {
                // Cancels the request notification as soon as APPROVE is tapped, whatever happens
                // with the approval afterwards.
                notificationManager.Cancel(FcmService.GetNotificationId(Common.Model.PushNotification.PushNotificationType.TwoFactorAuthenticationRequest));
            }

            var otp = intent.GetStringExtra("OTP");

            var application = context.ApplicationContext as MyPayApplication;
            if (application != null)
            {
                var mfaRequest = new MfaRequest
                {
                    UserCode = application.Username,
                    DeviceId = application.UniqueID,
                    DeviceCode = Auth.GetDeviceCode(application.UniqueID, application.SsaToken),
                    DeviceModel = MfaHelper.GetDeviceModel(),
                    OperatingSystem = MfaHelper.GetOperatingSystem(),
                    OTP = otp
                };

                // Failures are dropped, as a receiver has no screen to show them on; the API calls
                // its error handler without a null check, e.g. when offline, so one is given.
                Func<Exception, string, bool> onError = (e, message) => true;

                // Sets ApiRequest.BaseUrl through a callback. GetEnvironment waits for the answer,
                // so the URL is set before ApproveAuth below is sent.
                Authorize.GetEnvironment(application.Username, url => ApiRequest.BaseUrl = url, onError);

                var retryCounter = 0;
                Action<MfaResponse> onApproveAuth = null;
                // A failed result that comes with a token means the device code was stale. The
                // code is rebuilt from the new token and retried, at most 3 times, making up to 4
                // attempts in total.
                onApproveAuth = response =>
                {
                    if (!response.Result && !string.IsNullOrEmpty(response.Token))
                    {
                        if (retryCounter < MFA.MAX_RETRY_COUNT)
                        {
                            retryCounter++;
                            mfaRequest.DeviceCode = Auth.GetDeviceCode(mfaRequest.DeviceId, response.Token);
                            MFA.ApproveAuth(mfaRequest, onApproveAuth, onError);
                        }
                    }
                    else if (!string.IsNullOrEmpty(response.Token))
                    {
                        // Any other response that carries a token stores it; one without keeps the
                        // stored token, which later device codes are made from.
                        application.SsaToken = response.Token;
                    }
                };
                MFA.ApproveAuth(mfaRequest, onApproveAuth, onError);
            }
        }
    }
}
