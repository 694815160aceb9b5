/*
 * Binds a list of notifications to list rows and handles taps on them. GetView fills each row from
 * the notification at that position, and OnItemClick changes the same notification objects: it
 * sets Read at once, then asks the server to mark it. For a login-request notification, a tap
 * opens an approve dialog. Approving sends an MFA request that may be repeated with a device code
 * built from each refused answer's token. The activity's onClick callback runs last, whether or
 * not a dialog was shown.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using MyPay.Common.Model.MFA;
using MyPay.Common.Model.PushNotification;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.ServiceAccessLayer.API;
using Notification = MyPay.Core.Notification;

namespace MyPay.AndroidApp.Helper.Notifications
{
    /// <summary>
    /// Rows of the notifications list: title, message, day, and a marker while unread. Tapping a
    /// row marks it read; a login request asks whether to approve the web login it names.
    /// </summary>
    public class MyPayNotificationsAdapter : BaseAdapter<Notification>
    {
        private readonly Activity _activity;
        /// <summary>
        /// This is the caller's own list, not a copy. Changes the caller makes to it show up after
        /// NotifyDataSetChanged.
        /// </summary>
        private readonly IList<Notification> _notifications;
        private readonly Action<Notification> _onClick;

        public MyPayNotificationsAdapter(Activity activity, IList<Notification> notifications, Action<Notification> onClick)
        {
            _activity = activity;
            // A null list is treated as empty, so Count is 0 and nothing is drawn.
            _notifications = notifications ?? new List<Notification>();
            _onClick = onClick;
        }

        public override int Count => _notifications.Count;

        public override Notification this[int position] => _notifications[position];

        public override Java.Lang.Object GetItem(int position)
        {
            // The typed indexer returns the notification itself. This override must return a
            // Java.Lang.Object, so the notification goes through JavaObjectWrapper.
            return new JavaObjectWrapper(_notifications[position]);
        }

        public override long GetItemId(int position)
        {
            return _notifications[position].Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is; a new one is inflated without attaching it,
            // because the list view adds it to the parent.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.notification_item, parent, false);
            var notification = _notifications[position];
            view.FindViewById<TextView>(Resource.Id.notification_title).Text = notification.Title;
            view.FindViewById<TextView>(Resource.Id.notification_message).Text = notification.Message;
            view.FindViewById<TextView>(Resource.Id.notification_date).Text = notification.ToDateNotificationString();
            // The marker is set for both read states, because a recycled row may still show the
            // previous notification's marker.
            view.FindViewById(Resource.Id.notification_unread).Visibility = notification.Read ? ViewStates.Gone : ViewStates.Visible;
            return view;
        }

        /// <summary>
        /// The row shows as read at once; if the server cannot mark it, it shows as unread again.
        /// </summary>
        public void OnItemClick(int position)
        {
            var notification = _notifications[position];
            // Only unread rows reach the server; tapping a read row skips straight to the login
            // check and the callback.
            if (!notification.Read)
            {
                notification.Read = true;
                NotifyDataSetChanged();
                PushNotification.UpdateNotification(notification.Id, result => { }, (e, message) =>
                {
                    // The server could not mark the row, so the optimistic change is undone and
                    // the row is redrawn as unread.
                    notification.Read = false;
                    NotifyDataSetChanged();
                    return true;
                });
            }

            // The dialog opens whatever the read state, so a login request can be approved on a
            // later tap.
            if (notification.Type == PushNotificationType.TwoFactorAuthenticationRequest)
            {
                ShowLoginRequest(notification);
            }

            _onClick?.Invoke(notification);
        }

        /// <summary>
        /// A login request without its one-time code can only be read, not approved.
        /// </summary>
        private void ShowLoginRequest(Notification notification)
        {
            var otp = GetData(notification, "OTP");
            if (string.IsNullOrEmpty(otp))
            {
                return;
            }

            // Cancel only closes the dialog. APPROVE uses the otp captured here.
            new AlertDialog.Builder(_activity)
                .SetTitle(UIConstants.LoginRequestTitle)
                .SetMessage(UIConstants.LoginRequestMessage(notification.Message, GetData(notification, "Browser")))
                .SetNegativeButton("Cancel", (sender, e) => { })
                .SetPositiveButton("APPROVE", (sender, e) => ApproveLoginRequest(otp))
                .Create()
                .Show();
        }

        /// <summary>
        /// Approves as this device, as the APPROVE action of the push does: a refused answer that
        /// carries a new token is retried with a device code made from it, up to
        /// MFA.MAX_RETRY_COUNT times.
        /// </summary>
        private void ApproveLoginRequest(string otp)
        {
            var application = (MyPayApplication)_activity.ApplicationContext;
            var mfaRequest = new MfaRequest
            {
                UserCode = ApiRequest.Username,
                DeviceId = application.UniqueID,
                DeviceCode = Auth.GetDeviceCode(application.UniqueID, application.SsaToken),
                DeviceModel = MfaHelper.GetDeviceModel(),
                OperatingSystem = MfaHelper.GetOperatingSystem(),
                OTP = otp
            };

            // Captured by the callback below, so the count carries over every retry of this one
            // approval.
            var retryCounter = 0;
            Func<Exception, string, bool> onError = (e, message) =>
            {
                // A call that errors is not retried; it only shows the failure toast.
                Toast.MakeText(_activity, UIConstants.LoginRequestFailed, ToastLength.Long).Show();
                return true;
            };
            // Declared null first so that the lambda can pass itself as the handler for its own
            // retry.
            Action<MfaResponse> onApproveAuth = null;
            onApproveAuth = response =>
            {
                // For example, with MAX_RETRY_COUNT 2, two refusals that carry tokens lead to two
                // retries. A third refusal finds the counter at 2, so the loop stops and the
                // failure toast is shown.
                if (!response.Result && !string.IsNullOrEmpty(response.Token) && retryCounter < MFA.MAX_RETRY_COUNT)
                {
                    retryCounter++;
                    mfaRequest.DeviceCode = Auth.GetDeviceCode(mfaRequest.DeviceId, response.Token);
                    MFA.ApproveAuth(mfaRequest, onApproveAuth, onError);
                    return;
                }
                // Only the last answer's token is kept. Tokens from refusals that were retried are
                // used just to build the next device code.
                if (!string.IsNullOrEmpty(response.Token))
                {
                    application.SsaToken = response.Token;
                }
                Toast.MakeText(_activity, response.Result ? UIConstants.LoginRequestSuccess : UIConstants.LoginRequestFailed, ToastLength.Long).Show();
            };
            MFA.ApproveAuth(mfaRequest, onApproveAuth, onError);
        }

        private static string GetData(Notification notification, string key)
        {
            // Null when Data is missing, the key is absent, or the value is null.
            return notification.Data != null && notification.Data.TryGetValue(key, out var value) ? value?.ToString() : null;
        }
    }
}
