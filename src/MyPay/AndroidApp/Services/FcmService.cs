/*
 * Registers this device's FCM token with the push backend and saves the installation id the
 * backend returns. RegisterDevice stores the context and an optional callback in static fields,
 * which the later success and error handlers read, so it has to run before they fire. The callback
 * hears the first outcome only and is then cleared; when no token can be found, nothing is sent
 * and it is never called. UnregisterBackend works apart from this state, passing its own callbacks
 * straight through.
 */
namespace MyPay.AndroidApp.Services
{
	using System;
	using Android.Content;
	using Android.Util;
	using MyPay.AndroidApp.Helper;
	using MyPay.Common.Model;
	using MyPay.Core.API;
	using WindowsAzure.Messaging;
    using Firebase.Messaging;

    public class FcmService
	{
        private static NotificationHub hub;
        /// <summary>
        /// A second RegisterDevice before an outcome arrives replaces this, so only the later
        /// caller is told.
        /// </summary>
        private static Action<PushRegistrationStatus, object> _registerCallback;
        private static Context _context;
        private const string LogBackendRegistered = "Registered with backend";

        public static void RegisterDevice(Context context, Action<PushRegistrationStatus, object> callback = null)
        {
            _context = context;
            _registerCallback = callback;

            // A token saved by the messaging service's OnNewToken is used first; the helper below
            // fills the gap when none is stored.
            var fcmToken = SharedPreferencesHelper.ReadStringValue(_context, "FCMToken", null);
            fcmToken = RolloutMissingFcmTokenFix(fcmToken);

            if (!string.IsNullOrEmpty(fcmToken))
            {
                RegisterBackend(fcmToken);
            }
        }

        private static string RolloutMissingFcmTokenFix(string fcmToken)
        {
            // This will get the FCM token directly from the FCM library and save it into shared preferences so the
            // rest of the push notification flow can work
            if (!string.IsNullOrEmpty(fcmToken))
            {
                return fcmToken;
            }

            // Asks the Firebase library for the current token and stores it under the same key, so
            // the next RegisterDevice finds it saved.
            fcmToken = (string)FirebaseMessaging.Instance.GetToken().Result;
            SharedPreferencesHelper.SaveStringValue(_context, "FCMToken", fcmToken);

            return fcmToken;
        }

        public static void RegisterBackend(string fcmToken)
        {
            // Installation id 0 and platform "gcm" are sent on every call; the backend's reply
            // carries the id to keep.
            var request = new PushDeviceRegistration
            {
                InstallationId = 0,
                Platform = "gcm",
                ApplicationType = "MyPay",
                Handle = fcmToken,
                DeviceName = Android.OS.Build.Model
            };

            PushNotification.CreateOrUpdateDeviceRegistration(
                request,
                OnBackendRegistered,
                HandleRegistrationError
            );
        }

        public static int GetNotificationId(Common.Model.PushNotification.PushNotificationType type)
        {
            //The key is used as the notification's ID which is show be unique and different for each type.  This will ensure we still see the last notification sent to the user for each type.
            return (int)type;
        }

        static void OnBackendRegistered(string response)
        {
            Log.Debug("MyBroadcastReceiver-FCM", LogBackendRegistered);

            // Only an integer reply is saved, under the key named by the prevDevId string
            // resource; success is reported either way.
            if (int.TryParse(response, out int installationId))
            {
                var prefs = _context.GetSharedPreferences("MyPayPreferences", FileCreationMode.Private);
                var prefEditor = prefs.Edit();
                prefEditor.PutInt(_context.Resources.GetString(Resource.String.prevDevId), installationId);
                prefEditor.Commit();
            }

            InvokeRegisterCallback(PushRegistrationStatus.Success, response);
        }

        static bool HandleRegistrationError(Exception exception, string message)
        {
            Log.Error("MyBroadcastReceiver-FCM", message);
            // The caller gets a new Exception holding the message, with the original as its inner
            // exception.
            InvokeRegisterCallback(PushRegistrationStatus.PushBackendFail, new Exception(message, exception));

            return true; //handled = true
        }

        public static void UnregisterBackend(Action<string> callback, Func<Exception, string, bool> errorHandler, int installationId)
        {
            PushNotification.DeleteDeviceRegistration(
                new DeleteModel
                {
                    ApplicationType = "MyPay",
                    Id = installationId
                },
                callback,
                errorHandler
            );
        }

        private static void InvokeRegisterCallback(PushRegistrationStatus status, object args)
        {
            if (_registerCallback != null)
            {
                _registerCallback(status, args);

                _registerCallback = null;
            }
        }
    }
}
