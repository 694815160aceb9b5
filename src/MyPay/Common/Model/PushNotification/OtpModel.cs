namespace MyPay.Common.Model.PushNotification
{
    /// <summary>
    /// This is a one-time code received through push, together with the browser that requested the
    /// sign-in.
    /// </summary>
    public class OtpModel
    {
        /// <summary>
        /// Gets or sets the otp
        /// </summary>
        public string OTP { get; set; }
        /// <summary>
        /// Gets or sets the browser
        /// </summary>
        public string Browser { get; set; }
    }
}
