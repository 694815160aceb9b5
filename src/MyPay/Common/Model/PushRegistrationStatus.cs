using Microsoft.AppCenter.Analytics;
using MyPay.Common.Model.PushNotification;
using MyPay.ViewModel.Authorisation;
using Java.Lang;
using MyPay.Core.BusinessLayer.Constants;
using MyPayAndroid;

namespace MyPay.Common.Model
{
    /// <summary>
    /// Push registration status.
    /// </summary>
    public enum PushRegistrationStatus
    {
        Success = 0,
        PushPlatformFail = 1,
        PushBackendFail = 2
    }
}
