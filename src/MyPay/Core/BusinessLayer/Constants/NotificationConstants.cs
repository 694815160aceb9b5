namespace MyPay.Core.BusinessLayer.Constants {
    /// <summary>
    /// Notification constants.
    /// </summary>
    public static class NotificationConstants {
       
        /// <summary>
        /// Gets the Notification hub access details connection string.
        /// Live Endpoint
        /// </summary>
        public const string ListenConnectionString = "Endpoint=sb://notificationhub-ns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";
        
        /// <summary>
        /// Gets the Notification hub endpointidentifier
        /// </summary>
        public const string NotificationHubEndPoint = "sb://notificationhub-ns.example";
        
        /// <summary>
        /// Gets the Notification hub shared accesskey
        /// </summary>
        public const string SharedAccessKey         = "YOUR_SHARED_ACCESS_KEY";
        
        /// <summary>
        /// Gets the notification hub name.
        /// </summary>
        public const string NotificationHubName     = "pushnotificationsmypayhub";
        
        /// <summary>
        /// Gets the push application name.
        /// </summary>
        public const string PushApplicationName     = "MyPay"; 

        ///
        /// FCM Push Constants
        ///
        public const string FCMTestConnectionStringForMyPay = "Endpoint=sb://push-test.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_TEST_SHARED_ACCESS_KEY";
        /// <summary>
        /// Test hub name. It goes with FCMTestConnectionStringForMyPay above, so change both
        /// together when moving between test and live.
        /// </summary>
        public const string FCMNotificationHubName     = "mypay-test";
        /// <summary>
        /// Live hub name. It goes with FCMLiveConnectionStringForNotificationHub below, and a hub
        /// name that does not match its connection string points registration at the wrong hub.
        /// </summary>
        public const string FCMLiveNotificationHubName = "mypay";
        /// <summary>
        /// Uses the DefaultListenSharedAccessSignature policy, like the other connection strings
        /// here. Its endpoint is not the one in NotificationHubEndPoint, so the two are not
        /// interchangeable.
        /// </summary>
        public const string FCMLiveConnectionStringForNotificationHub = "Endpoint=sb://push-live.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LIVE_SHARED_ACCESS_KEY";
        
        /// <summary>
        /// Push multi factor authentication data.
        /// </summary>
        public const string PushMfaData                    = "data";
        
        /// <summary>
        /// Push notification message.
        /// </summary>
        public const string PushNotificationMessage        = "message";
        
        /// <summary>
        /// Push bundle key.
        /// </summary>
        public const string PushBundleKey                  = "pushBundle";
        
        /// <summary>
        /// Push notification type.
        /// </summary>
        public const string PushNotificationType           = "type";
        
        /// <summary>
        /// Push notification entity identifier.
        /// </summary>
        public const string PushNotificationEntityId       = "id";

        /// <summary>
        /// Push notification title.
        /// </summary>
        public const string PushNotificationTitle          = "title";

        /// <summary>
        /// Push target username.
        /// </summary>
        public const string PushTargetUsername             = "targetUsername";

        /// <summary>
        /// Push subscription bundle key.
        /// </summary>
        public const string PushSubscriptionBundleKey      = "subscription";

        /// <summary>
        /// Push template name.
        /// </summary>
        public const string PushTemplateName               = "alert";

        /// <summary>
        /// Push otp key.
        /// </summary>
        public const string PushOtpKey                     = "otp";

        /// <summary>
        /// Push browser key.
        /// </summary>
        public const string PushBrowserKey                 = "browser";

        /// <summary>
        /// Push message body.
        /// </summary>
        public const string PushMessageBody                = "body";
    }
}
