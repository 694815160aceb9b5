using Android.Content;

namespace MyPay.AndroidApp.Helper.Notifications
{
    /// <summary>
    /// Shows the number of unread notifications on the app's launcher icon.
    /// </summary>
    public static class AppBadgeHelper
    {
        const string ActionBadgeCountUpdate = "android.intent.action.BADGE_COUNT_UPDATE";
        const string ExtraBadgeCount = "badge_count";

        /// <summary>
        /// Tells the launcher the new count through its badge broadcast; 0 removes the badge.
        /// </summary>
        public static void SetBadge(Context context, int count)
        {
            var intent = new Intent(ActionBadgeCountUpdate);
            intent.PutExtra(ExtraBadgeCount, count);
            context.SendBroadcast(intent);
        }
    }
}
