namespace MyPay.AndroidApp.Helper.Fingerprint
{
    /// <summary>
    /// Authenticate reply handler.
    /// </summary>
    /// <param name="success">If set to true success.</param>
    /// <param name="error">Error message.</param>
    public delegate void AuthenticateReplyHandler(bool success, string error = null);
}
