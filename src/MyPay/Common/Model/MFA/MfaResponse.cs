namespace MyPay.Common.Model.MFA
{
    /// <summary>
    /// This is the server reply to two-factor calls. Which fields are set depends on the call.
    /// </summary>
    public class MfaResponse
    {
        /// <summary>
        /// Gets or sets the result
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Gets or sets the otp
        /// </summary>
        public string OTP { get; set; }
        /// <summary>
        /// Gets or sets the token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Gets or sets the response code
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Gets or sets the image
        /// </summary>
        public string Image { get; set; }
        /// <summary>
        /// Gets or sets the MFA token
        /// </summary>
        public string MfaToken { get; set; }
    }
}
