namespace MyPay.Core.ServiceAccessLayer {
    /// <summary>
    /// Service constants.
    /// </summary>
    public static class ServiceConstants {
        /// <summary>
        /// To indicate if to use production url for release
        /// </summary>
        /// <value>The is live.</value>
        public const bool IS_LIVE = true;

        /// <summary>
        /// My pay.
        /// </summary>
        public static class MyPay {
            /// <summary>
            /// Base URL
            /// </summary>
            public const string BaseUrl = "https://payroll-live.example/MyPayApi";

            /// <summary>
            /// Base URL for test environment
            /// </summary>
            public const string TestEnvironmentUrl = "http://dev-host.example/MyPay.API.Web";
        }
    }
}
