/*
 * Turns incoming FCM data messages into system notifications for the user signed in on this
 * device. A message passes only when the saved login flag is set and its targetUsername matches
 * the saved username; it then bumps the badge count, sends a local "MyPayIncomingNotification"
 * broadcast and builds the notification. Tapping opens HomeActivity with extras naming the section
 * to show, chosen by message type, and a two-factor request carrying OTP data also gets an APPROVE
 * action that sends the code to LoginRequestBroadcastReceiver.
 */
namespace MyPay.AndroidApp.Services
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Media;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using AndroidX.Core.App;
    using AndroidX.Core.Content;
    using AndroidX.LocalBroadcastManager.Content;
    using Firebase.Messaging;
    using MyPay.AndroidApp.Helper;
    using MyPay.AndroidApp.Helper.Notifications;
    using MyPay.Common.Model.PushNotification;
    using MyPay.Core;
    using Newtonsoft.Json;
    using System;

    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyPayFirebaseMessagingService : FirebaseMessagingService
    {
        private const string LogGCMReceived = "Received message";

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // Stores a refreshed token under the "FCMToken" key that FcmService.RegisterDevice
            // reads; the backend learns of it only at the next registration.
            SharedPreferencesHelper.SaveStringValue(this, "FCMToken", token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Info("MyBroadcastReceiver-FCM", LogGCMReceived);

            string pushData = null;

            var username = message.Data["targetUsername"];
            var loggedInUsername = SharedPreferencesHelper.ReadStringValue(this, Resources.GetString(Resource.String.username), string.Empty);
            var isLoggedIn = SharedPreferencesHelper.ReadBooleanValue(this, GetString(Resource.String.isLoggedIn), false);

            // Compared without regard to case; a message for another user, or any message while
            // logged out, stops here before the badge is touched.
            if (!isLoggedIn || !username.Equals(loggedInUsername, StringComparison.OrdinalIgnoreCase))
            {
                //do not create notification as it is not for us.
                return;
            }

            var type = message.Data["type"].ToEnum<PushNotificationType>();
            var messageText = message.Data["message"];
            var title = message.Data["title"];
            // Of the keys read, only data is checked for presence; the others are read directly.
            if (message.Data.ContainsKey("data"))
            {
                pushData = message.Data["data"];
            }

            // The count is kept in shared preferences and rises by one for each accepted message,
            // even when CreateNotification then shows nothing.
            var badgeNumber = SharedPreferencesHelper.ReadIntValue(this, "SharePrefNotificationBadgeNumber", 0);
            badgeNumber++;
            AppBadgeHelper.SetBadge(this, badgeNumber);
            SharedPreferencesHelper.SaveIntValue(this, "SharePrefNotificationBadgeNumber", badgeNumber);

            // An id that is not an integer becomes -1.
            if (!int.TryParse(message.Data["id"], out int id))
            {
                id = -1;
            }

            // Passing the FCM push notification to the local BroadcastReceiver
            LocalBroadcastManager.GetInstance(this).SendBroadcast(new Intent("MyPayIncomingNotification"));
            CreateNotification(this, title, messageText, type, id, pushData);
        }

        private void CreateNotification(Context context, string title, string message, PushNotificationType type, int id, string data)
        {
            // A blank message or a None type shows no notification, though the badge and broadcast
            // have already happened.
            if (string.IsNullOrWhiteSpace(message) || type.Equals(PushNotificationType.None))
            {
                return;
            }

            var manager = GetSystemService(NotificationService) as NotificationManager;
            var pendingIntent = GetContentIntent(context, type);

            var builder = new NotificationCompat.Builder(context);
            builder.SetAutoCancel(true);
            builder.SetColor(new Color(ContextCompat.GetColor(context, Resource.Color.dc_teaberry)));
            builder.SetContentTitle(title);
            builder.SetContentText(message);
            builder.SetSmallIcon(Resource.Drawable.ic_notification);
            builder.SetContentIntent(pendingIntent);
            builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));

            // must set a channel for push notifications to work with Android 8.0
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Creating a channel whose id already exists only updates its name, so doing this
                // for every message still leaves one channel, id 100.
                var notificationChannel = new NotificationChannel("100", GetString(Resource.String.app_name), NotificationImportance.Default);
                manager.CreateNotificationChannel(notificationChannel);
                builder.SetChannelId(notificationChannel.Id);
            }

            // The expanded view shows the whole message rather than one truncated line.
            builder.SetStyle(new NotificationCompat.BigTextStyle().BigText(message));

            AddActions(builder, context, data, type);

            var localNotification = builder.Build();
            // IDs come from the type, so a new message of a type replaces the one already shown
            // for it, while different types stack.
            manager.Notify(GetNotificationId(type), localNotification);
        }

        // Builds the tap target: a "pushBundle" extra holds fragmentType, the section name, and a
        // nested "pushFragmentArgs" bundle; ApprovedLeave, for example, gives "MY LEAVE" with
        // LeaveDetailsTab 1, and EmployeeWithdrawLeave gives "MY LEAVE" with tab 2.
        private PendingIntent GetContentIntent(Context context, PushNotificationType type)
        {
            var intent = new Intent(this, typeof(HomeActivity));
            var bundle = new Bundle();
            var detailsBundle = new Bundle();

            switch (type)
            {
                case PushNotificationType.PendingLeave:
                    bundle.PutString("fragmentType", "APPROVE LEAVE");
                    break;

                case PushNotificationType.Payslip:
                    bundle.PutString("fragmentType", "PAYSLIP");
                    break;

                case PushNotificationType.ApprovedLeave:
                    detailsBundle.PutInt("LeaveDetailsTab", 1);
                    bundle.PutString("fragmentType", "MY LEAVE");
                    break;

                case PushNotificationType.EmployeeUpdateLeave:
                    bundle.PutString("fragmentType", "MY LEAVE");
                    break;

                case PushNotificationType.EmployeeWithdrawLeave:
                    detailsBundle.PutInt("LeaveDetailsTab", 2);
                    bundle.PutString("fragmentType", "MY LEAVE");
                    break;

                case PushNotificationType.ApproverUpdateLeave:
                    bundle.PutString("fragmentType", "APPROVE LEAVE");
                    break;

                case PushNotificationType.ApproverWithdrawLeave:
                    detailsBundle.PutInt("LeaveDetailsTab", 2);
                    bundle.PutString("fragmentType", "APPROVE LEAVE");
                    break;

                case PushNotificationType.TwoFactorAuthenticationRequest:
                    bundle.PutString("fragmentType", "NOTIFICATIONS");
                    break;

                default:
                    bundle.PutString("fragmentType", "HOME");
                    break;
            }

            // Always added, and empty for types that set no tab.
            bundle.PutBundle("pushFragmentArgs", detailsBundle);
            intent.PutExtra("pushBundle", bundle);

            // ClearTop with SingleTop hands the intent to a running HomeActivity instead of
            // stacking a new one, and NewTask is needed to start it from outside an activity.
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop | ActivityFlags.NewTask);

            // The type id as request code keeps one PendingIntent per type, and UpdateCurrent
            // swaps in the latest extras; Android 12 and later require a mutability flag such as
            // Immutable.
            return PendingIntent.GetActivity(context, GetNotificationId(type), intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }

        // Returns the same value as FcmService.GetNotificationId, which
        // LoginRequestBroadcastReceiver uses to cancel the two-factor notification.
        public static int GetNotificationId(PushNotificationType type)
        {
            //The key is used as the notification's ID which is show be unique and different for each type.  This will ensure we still see the last notification sent to the user for each type.
            return (int)type;
        }

        // Only TwoFactorAuthenticationRequest gets a button; every other type is left with none.
        private void AddActions(NotificationCompat.Builder builder, Context context, string data, PushNotificationType type)
        {
            switch (type)
            {
                case PushNotificationType.TwoFactorAuthenticationRequest:

                    var intent = new Intent(context, typeof(Receivers.LoginRequestBroadcastReceiver));
                    if (!string.IsNullOrEmpty(data))
                    {
                        // The data is JSON for an OtpModel; its OTP travels in the "OTP" extra
                        // that the receiver reads.
                        var otp = JsonConvert.DeserializeObject<OtpModel>(data);

                        intent.PutExtra("OTP", otp.OTP);
                        // Request code 1 is fixed, so a newer request's OTP replaces the extra in
                        // any earlier pending APPROVE intent.
                        var approvePendingIntent = PendingIntent.GetBroadcast(context, 1, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
                        builder.AddAction(Resource.Drawable.ic_notification, "APPROVE", approvePendingIntent);
                    }

                    break;
            }
        }
    }
}
