namespace MyPay.AndroidApp.Helper.Fingerprint
{
    /// <summary>
    /// Zero, the default value, means unsupported, so an unset status reads as having no usable
    /// sensor.
    /// </summary>
    public enum FingerprintStatus
    {
        /// At least one finger print sensor is not supported on this device 
        NotSupportTouchId = 0,
        /// Fingerprint sensor is available and operational 
        HasTouchId = 1,
        /// The user has enrolled at least one finger to unlock the device 
        HasEnrolledTouchId = 2,
    }
}
