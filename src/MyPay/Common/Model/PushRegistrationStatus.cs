/*
 * Reports push registration success or failure at the platform or backend.
 */
using MyPay.Common.Model.PushNotification;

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
