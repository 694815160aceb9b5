/*
 * Shows the user's notifications in a list and lets them delete all of them at once. Creating the
 * view counts as reading them, so the launcher badge, the home activity's counter and the stored
 * badge number are all set to zero before the list is requested. GetNotificationSuccess builds the
 * adapter, wires item taps and shows a "Clear All" control that sits in the host activity's
 * layout, not in this fragment's view. OnReceivedNotification repeats the reset and reload while
 * the fragment is open. OnStop hides that shared control and drops its listener, because it would
 * otherwise stay visible on other screens.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using MyPay.AndroidApp.Controls;
using MyPay.AndroidApp.Helper;
using MyPay.AndroidApp.Helper.Notifications;
using MyPay.Core;
using MyPay.Core.API;

namespace MyPay.AndroidApp.Fragments
{
    internal class NotificationsFragment : BaseFragment, View.IOnClickListener
    {
        private TextView _clearAll;
        private ListView _listView;

        public NotificationsFragment()
        {
            Title = "NOTIFICATIONS";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.notifications, null);
            _listView = view.FindViewById<ListView>(Resource.Id.listViewNotifications);
            AppBadgeHelper.SetBadge(Activity, 0);

            (Activity as HomeActivity).TextViewNotificationCounter.Visibility = ViewStates.Gone;
            SharedPreferencesHelper.SaveIntValue(Activity, "SharePrefNotificationBadgeNumber", 0);

            // The dialog stays up until GetNotificationSuccess hides it. If the request fails,
            // HandleException is called instead.
            ShowProgressDialog("Loading data...");
            PushNotification.GetNotifications(GetNotificationSuccess, HandleException);
            return view;
        }

        private void GetNotificationSuccess(IList<Core.Notification> notifications)
        {
            HideProgressDialog();

            // The adapter's own item callback is empty. Taps reach the adapter only through
            // ListViewOnItemClick.
            var adapter = new MyPayNotificationsAdapter(Activity, notifications, notification => { });
            _listView.Divider = null;
            _listView.Adapter = adapter;
            // Removing the handler before adding it keeps a single subscription when a reload runs
            // this method again. Without the removal, each reload would add a handler, and one tap
            // would call OnItemClick several times.
            _listView.ItemClick -= ListViewOnItemClick;
            _listView.ItemClick += ListViewOnItemClick;

            var metrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);

            // The control is looked up on the Activity and configured again on every successful
            // load.
            _clearAll = Activity.FindViewById<TextView>(Resource.Id.clearNotifications);
            _clearAll.Background = null;
            _clearAll.Text = "Clear All";
            _clearAll.SetOnClickListener(this);
            _clearAll.Visibility = ViewStates.Visible;
        }

        private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            (_listView.Adapter as MyPayNotificationsAdapter).OnItemClick(e.Position);
        }

        public override void OnStop()
        {
            base.OnStop();

            // _clearAll is still null if the fragment stops before the first load has succeeded.
            if (_clearAll != null)
            {
                _clearAll.SetOnClickListener(null);
                _clearAll.Visibility = ViewStates.Gone;
            }   
        }

        /// <summary>
        /// Unlike OnCreateView, this does not touch the home activity's counter TextView.
        /// </summary>
        public void OnReceivedNotification()
        {
            SharedPreferencesHelper.SaveIntValue(Activity, "SharePrefNotificationBadgeNumber", 0);
            AppBadgeHelper.SetBadge(Activity, 0);

            ShowProgressDialog("Loading data...");
            PushNotification.GetNotifications(GetNotificationSuccess, HandleException);
        }

        public void OnClick(View v)
        {
            // Only the Clear All control registers this fragment as its listener.
            if (v.Id == Resource.Id.clearNotifications)
            {
                // show confirmation dialog
                var alertDialogClearData = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme);
                alertDialogClearData.SetMessage("Do you want to clear all notifications?");

                alertDialogClearData.SetNegativeButton(Resource.String.No, (sender, args) =>
                {
                    //nothing to do
                });

                // Deletion happens only after the user confirms. No progress dialog is shown while
                // it runs.
                alertDialogClearData.SetPositiveButton("Clear All", (sender, args) =>
                {
                    Core.API.PushNotification.DeleteNotifications(DeleteNotificationsSuccess, HandleException);
                });

                alertDialogClearData.Create().Show();
            }
        }

        /// <summary>
        /// The result string is ignored. The list is not reloaded; it is swapped for an adapter
        /// over an empty list, and Clear All stays visible.
        /// </summary>
        private void DeleteNotificationsSuccess(string result)
        {
            _listView.Adapter = new MyPayNotificationsAdapter(Activity, new List<Core.Notification>(), notification => { });
        }
    }
}
