namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// Exception messages class
    /// </summary>
    public static class ExceptionMessages
    {
        /// <summary>
        /// Unknown exception message
        /// </summary>
        public const string UnknownException = "Unexpected Error";
        /// <summary>
        /// Corrupted data exception message
        /// </summary>
        public const string CorruptedDataException = "Bad Data";
    }
}
