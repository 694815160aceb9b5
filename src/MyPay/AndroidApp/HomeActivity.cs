/*
 * Runs the signed-in part of the app. OnCreate sends a user with no session to the login along
 * with any push extras. Otherwise it builds the toolbar and drawer, stores the login flag and
 * username, starts listening for local notification broadcasts and asks for the leave types. Every
 * change of screen goes through UpdateContentFragment, which replaces the one tagged fragment once
 * LeaveCurrentScreen lets the profile screen hold the user back. The drawer, the back key, a push
 * bundle and the public Show methods all pick screens this way. The drawer's menu titles also
 * serve as keys for analytics labels and for the fragmentType a push names.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.LocalBroadcastManager.Content;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Payslip;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Core.BusinessLayer.Model.TimeSheet;

namespace MyPay.AndroidApp
{
    /// <summary>
    /// The signed-in hub: a toolbar, one content screen at a time (added under CurrentFragmentTag)
    /// and a drawer with the screens the user may open. It opens on the PIN set-up when asked, on
    /// the screen a tapped push names, or else on HOME. Coming back to it from outside the app
    /// asks for the login again, unless the app itself sent the user out (the BackFrom flags).
    /// </summary>
    [Activity(Label = "Home", Exported = false, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan, Theme = "@style/MyPayTheme")]
    public class HomeActivity : BaseActivity
    {
        /// <summary>
        /// CurrentFragment finds the screen by this tag, so every replace must use it; otherwise
        /// the back and notification logic lose track of the screen.
        /// </summary>
        public const string CurrentFragmentTag = "CurrentContentFragment";

        const string IncomingNotificationAction = "MyPayIncomingNotification";
        /// <summary>
        /// Key of the unread count in the preferences file; this class only reads it, with a
        /// default of 0.
        /// </summary>
        const string BadgeNumberKey = "SharePrefNotificationBadgeNumber";
        const string MenuHome = "HOME";
        const string MenuPayslip = "PAYSLIP";
        const string MenuMyLeave = "MY LEAVE";
        const string MenuApproveLeave = "APPROVE LEAVE";
        const string MenuMyTimesheet = "MY TIMESHEET";
        const string MenuApproveTimesheet = "APPROVE TIMESHEET";
        const string MenuEmployeeInfo = "EMPLOYEE INFO";
        const string MenuPayrollSetup = "PAYROLL SETUP";
        const string MenuNotifications = "NOTIFICATIONS";
        const string MenuSettings = "SETTINGS";
        const string MenuLogout = "LOGOUT";

        /// <summary>
        /// Drawer order. SetupDrawer filters this list, so a drawer position indexes _drawerItems,
        /// not MenuTitles. The same strings are matched against a push's fragmentType.
        /// </summary>
        private static readonly string[] MenuTitles =
        {
            MenuHome, MenuPayslip, MenuMyLeave, MenuApproveLeave, MenuMyTimesheet, MenuApproveTimesheet,
            MenuEmployeeInfo, MenuPayrollSetup, MenuNotifications, MenuSettings, MenuLogout
        };

        private ListView _drawerList;
        /// <summary>
        /// The titles actually shown, in drawer order: looked up by IndexOf to select an item and
        /// by position on a click.
        /// </summary>
        private List<string> _drawerItems;
        /// <summary>
        /// Created only after the login check in OnCreate, so it stays null when OnCreate sent the
        /// user to the login.
        /// </summary>
        private NotificationReceiver _notificationReceiver;

        /// <summary>
        /// The tab of the leave screens (pending, approved, withdrawn) last shown.
        /// </summary>
        public static int CurrentTabPosition { get; set; }

        /// <summary>
        /// Set before the app opens a screen of another activity or app that the user comes back
        /// from without logging in again.
        /// </summary>
        public static bool BackFromReportee { get; set; }

        /// <summary>
        /// Works like BackFromReportee: OnRestart reads all four flags together and clears them at
        /// once, so a flag covers a single return.
        /// </summary>
        public static bool BackFromChangeRequest { get; set; }

        public static bool BackFromShare { get; set; }

        public static bool BackFromPhoto { get; set; }

        public Toolbar MyPaySupportActionBar { get; private set; }

        /// <summary>
        /// Both views are found in OnCreate and stay null when OnCreate returned early, hence the
        /// null check in OnResume.
        /// </summary>
        public TextView TextViewNotificationCounter { get; private set; }

        /// <summary>
        /// Whether the user has a leave type to request leave with; false until the leave types
        /// have come.
        /// </summary>
        public bool UserHasLeave { get; private set; }

        private BaseFragment CurrentFragment
        {
            // Null when no fragment is added yet or the tagged one is no BaseFragment. Commit only
            // schedules the transaction, so just after UpdateContentFragment this can still return
            // the previous screen.
            get { return SupportFragmentManager.FindFragmentByTag(CurrentFragmentTag) as BaseFragment; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A tapped push can start the app here with no session: the login comes first and
            // hands the push back.
            if (!ApiRequest.IsLoggedIn)
            {
                NavigateToLogin(GetPushExtras(Intent));
                // Returning before SetContentView leaves every view field null; OnResume and
                // OnDestroy guard for this.
                return;
            }

            SetContentView(Resource.Layout.activity_home);
            MyPaySupportActionBar = FindViewById<Toolbar>(Resource.Id.home_toolbar);
            TextViewNotificationCounter = FindViewById<TextView>(Resource.Id.notification_counter);
            _drawerList = FindViewById<ListView>(Resource.Id.drawer_list);

            SetSupportActionBar(MyPaySupportActionBar);
            MyPaySupportActionBar.SetNavigationIcon(Resource.Drawable.ic_menu);
            MyPaySupportActionBar.NavigationClick += (sender, e) => ToggleDrawer();
            // Needs _drawerList, found above.
            SetupDrawer();

            // The push service shows messages only for the user logged in now.
            SharedPreferencesHelper.SaveBooleanValue(this, GetString(Resource.String.isLoggedIn), true);
            SharedPreferencesHelper.SaveStringValue(this, GetString(Resource.String.username), ApiRequest.Username);

            _notificationReceiver = new NotificationReceiver(this);
            // The filter takes only broadcasts with IncomingNotificationAction sent through
            // LocalBroadcastManager within this process.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(_notificationReceiver, new IntentFilter(IncomingNotificationAction));

            // Asked without waiting: UserHasLeave is set only in LeaveTypesLoaded and stays false
            // until then.
            Core.API.Leave.GetAvailableLeaveTypes(LeaveTypesLoaded, (ex, message) => true);

            // Runs last, so the drawer items already exist for UpdateContentFragment to select
            // one.
            if (!ShowScreenFromIntent(Intent))
            {
                UpdateContentFragment(new LandingPageFragment(), MenuHome);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // With SingleTop a new launch of this activity at the top arrives here instead of
            // OnCreate; storing it keeps Intent current for later reads.
            Intent = intent;

            if (!ApiRequest.IsLoggedIn)
            {
                NavigateToLogin(GetPushExtras(intent));
                return;
            }

            // Unlike OnCreate there is no fallback to HOME: when the intent names no screen, the
            // current one stays.
            ShowScreenFromIntent(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (TextViewNotificationCounter != null)
            {
                UpdateNotificationCounter();
            }
        }

        /// <summary>
        /// The user comes back to the app: unless the app itself sent them out, they log in again.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();

            // E.g. back from a photo picker with BackFromPhoto true, the login is skipped. On the
            // next return from the background all four flags are false and the login is shown.
            var sentOutByApp = BackFromReportee || BackFromChangeRequest || BackFromShare || BackFromPhoto;
            BackFromReportee = false;
            BackFromChangeRequest = false;
            BackFromShare = false;
            BackFromPhoto = false;

            if (!sentOutByApp)
            {
                // null: there is no push to hand on.
                NavigateToLogin(null);
            }
        }

        protected override void OnDestroy()
        {
            // Null when OnCreate went to the login before registering.
            if (_notificationReceiver != null)
            {
                LocalBroadcastManager.GetInstance(this).UnregisterReceiver(_notificationReceiver);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Closes the drawer, else pops a screen put on the back stack, else goes to the screen
        /// the registry names, else to HOME, and closes the app from HOME.
        /// </summary>
        public override void OnBackPressed()
        {
            // The drawer is a plain ListView toggled by Visibility, so the back key closes it by
            // hiding it.
            if (_drawerList != null && _drawerList.Visibility == ViewStates.Visible)
            {
                _drawerList.Visibility = ViewStates.Gone;
                return;
            }

            // UpdateContentFragment adds no back stack entries, so any entry here comes from
            // another transaction.
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStack();
                return;
            }

            var current = CurrentFragment;
            string menuTitle = null;
            // With no current fragment the registry is not asked, backFragment is null and
            // menuTitle stays null.
            var backFragment = current == null ? null : FragmentRegistry.GetBackFragmentToShow(current, out menuTitle);
            if (backFragment != null)
            {
                UpdateContentFragment(backFragment, menuTitle);
            }
            else if (!(current is LandingPageFragment))
            {
                UpdateContentFragment(new LandingPageFragment(), MenuHome);
            }
            else
            {
                // Only from HOME with nothing else to undo; the base handling finishes the
                // activity.
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Shows fragment as the content, its title in the toolbar and the drawer item named
        /// menuTitle as selected. The employee info screen is asked first, for its unsaved changes.
        /// </summary>
        public void UpdateContentFragment(BaseFragment fragment, string menuTitle)
        {
            // The whole change runs inside the callback. If the profile screen keeps the user,
            // nothing below runs.
            LeaveCurrentScreen(() =>
            {
                HideKeyboard();
                // Hidden on every change of screen, so a screen that needs this view must show it
                // again itself.
                FindViewById(Resource.Id.payroll_summary_date).Visibility = ViewStates.Gone;
                // Replace removes the old fragment and nothing goes on the back stack, so back
                // follows the registry and HOME rules in OnBackPressed.
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.home_content, fragment, CurrentFragmentTag)
                    .Commit();
                // The toolbar is the support action bar, so the activity title shows there.
                Title = fragment.Title;

                _drawerList.Visibility = ViewStates.Gone;
                // menuTitle may be absent from the drawer, e.g. null, an unknown push type or an
                // item left out for lack of access info; IndexOf then gives -1 and no item is
                // selected.
                var drawerPosition = _drawerItems.IndexOf(menuTitle);
                if (drawerPosition >= 0)
                {
                    _drawerList.SetSelection(drawerPosition);
                }
            });
        }

        /// <summary>
        /// The given payslip, or the latest for null.
        /// </summary>
        public void ShowPayslipFragment(EmployeePayslip payslip)
        {
            UpdateContentFragment(new PayslipFragment(payslip), MenuPayslip);
        }

        public void ShowPayrollSetupFragment(Bundle arguments)
        {
            // arguments may be null; the fragment gets them as given.
            UpdateContentFragment(new PayrollSetupFragment { Arguments = arguments }, MenuPayrollSetup);
        }

        public void ShowLeaveRequestFragment(MyPayLeaveRequest leaveRequest, bool isMyLeave, bool isNewLeave)
        {
            // isMyLeave decides which drawer item is selected as well as the fragment's mode.
            UpdateContentFragment(new LeaveRequestFragment(leaveRequest, isMyLeave, isNewLeave), isMyLeave ? MenuMyLeave : MenuApproveLeave);
        }

        /// <summary>
        /// My leave, opened on the tab of the given status.
        /// </summary>
        public void ShowMyLeaveFragment(LeaveStatus tab)
        {
            var arguments = new Bundle();
            // The status is stored as its int value.
            arguments.PutInt(MyPayArgument.LeaveDetailsDefaultTab, (int)tab);
            UpdateContentFragment(new MyLeaveFragment { Arguments = arguments }, MenuMyLeave);
        }

        /// <summary>
        /// A timesheet entry to add (initialTimesheet null, position -1) or to change.
        /// </summary>
        public void ShowTimeSheetDetailFragment(bool isMyTimesheet, bool isNewTimesheet, DailyTimesheetInfo initialTimesheet, IList<DailyTimesheetInfo> workPattern, string payRunId, bool isSalaried, string employeeId, string employeeCode, int position)
        {
            var arguments = new Bundle();
            arguments.PutString(MyPayArgument.PayRunId, payRunId);
            arguments.PutString(MyPayArgument.EmployeeId, employeeId);
            arguments.PutString(MyPayArgument.EmployeeCode, employeeCode);
            arguments.PutBoolean(MyPayArgument.IsNewTimesheet, isNewTimesheet);
            arguments.PutBoolean(MyPayArgument.IsSalaried, isSalaried);
            arguments.PutInt(MyPayArgument.SelectTimesheet, position);
            // The .NET objects are wrapped so that PutSerializable takes them; a null
            // initialTimesheet for a new entry is wrapped as well.
            arguments.PutSerializable(MyPayArgument.InitialTimesheet, new JavaObjectWrapper(initialTimesheet));
            arguments.PutSerializable(MyPayArgument.TimesheetWorkPattern, new JavaObjectWrapper(workPattern));

            // isNewTimesheet goes both to the constructor and into the bundle above.
            var fragment = new TimeSheetDetailFragment(isNewTimesheet, isMyTimesheet) { Arguments = arguments };
            UpdateContentFragment(fragment, isMyTimesheet ? MenuMyTimesheet : MenuApproveTimesheet);
        }

        public void ShowApproveTimesheetDetailFragment(string payRunId, string payRunStatus, bool payRunLocked, Row timesheet)
        {
            var arguments = new Bundle();
            arguments.PutString(MyPayArgument.PayRunId, payRunId);
            arguments.PutString(MyPayArgument.PayrunStatus, payRunStatus);
            arguments.PutBoolean(MyPayArgument.PayrunLocked, payRunLocked);
            // The row is wrapped like the timesheets in ShowTimeSheetDetailFragment.
            arguments.PutSerializable(MyPayArgument.ApproveTimesheet, new JavaObjectWrapper(timesheet));

            UpdateContentFragment(new ApproveTimeSheetDetailFragment { Arguments = arguments }, MenuApproveTimesheet);
        }

        /// <summary>
        /// The employee info screen may keep the user there to save changes; any other screen is
        /// left at once.
        /// </summary>
        private void LeaveCurrentScreen(Action leave)
        {
            if (CurrentFragment is MyProfileFragment profileFragment)
            {
                // leave runs only inside this callback and only when proceed is true; on false the
                // user stays and the change is dropped.
                profileFragment.OnExitScreen(proceed =>
                {
                    if (proceed)
                    {
                        leave();
                    }
                });
            }
            else
            {
                leave();
            }
        }

        /// <summary>
        /// The screens that need the access info are left out when there is none.
        /// </summary>
        private void SetupDrawer()
        {
            // Read once: the drawer is built only here, from OnCreate, and is not rebuilt if
            // access info appears later.
            var hasAccessInfo = MyPayApplication.MyPayAccessInfo != null;
            _drawerItems = new List<string>();
            foreach (var menuTitle in MenuTitles)
            {
                // E.g. with no access info the drawer holds 7 of the 11 titles: HOME, PAYSLIP, MY
                // LEAVE, APPROVE LEAVE, NOTIFICATIONS, SETTINGS, LOGOUT.
                var needsAccessInfo = menuTitle == MenuMyTimesheet || menuTitle == MenuApproveTimesheet
                    || menuTitle == MenuEmployeeInfo || menuTitle == MenuPayrollSetup;
                if (hasAccessInfo || !needsAccessInfo)
                {
                    _drawerItems.Add(menuTitle);
                }
            }

            _drawerList.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, _drawerItems);
            // Subscribed once, since SetupDrawer runs once per activity.
            _drawerList.ItemClick += DrawerItemClick;
        }

        private void ToggleDrawer()
        {
            _drawerList.Visibility = _drawerList.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
        }

        private void DrawerItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes the filtered _drawerItems, which matches the adapter's list.
            var menuTitle = _drawerItems[e.Position];
            _drawerList.Visibility = ViewStates.Gone;

            if (menuTitle == MenuLogout)
            {
                // Logging out also waits for the profile screen, so its unsaved changes are asked
                // about first.
                LeaveCurrentScreen(() => Logout(null));
                return;
            }

            // Only PAYSLIP, MY LEAVE, APPROVE LEAVE and both timesheet items send an event; the
            // other titles give null.
            var gaEvent = GetNavigationDrawerEvent(menuTitle);
            if (gaEvent != null)
            {
                SendGAEvent(gaEvent);
            }

            // HOME reaches the landing page through the default case of CreateFragment.
            UpdateContentFragment(CreateFragment(menuTitle), menuTitle);
        }

        private static BaseFragment CreateFragment(string menuTitle)
        {
            // HOME, LOGOUT and any unknown title fall to the default. E.g. a push with an unknown
            // fragmentType opens the landing page, and no drawer item is selected for it.
            switch (menuTitle)
            {
                case MenuPayslip:
                    return new PayslipFragment();
                case MenuMyLeave:
                    return new MyLeaveFragment();
                case MenuApproveLeave:
                    return new ApproveLeaveFragment();
                case MenuMyTimesheet:
                    return new MyTimeSheetFragment();
                case MenuApproveTimesheet:
                    return new ApproveTimeSheetFragment();
                case MenuEmployeeInfo:
                    return new MyProfileFragment();
                case MenuPayrollSetup:
                    return new PayrollSetupFragment();
                case MenuNotifications:
                    return new NotificationsFragment();
                case MenuSettings:
                    return new SettingsFragment();
                default:
                    return new LandingPageFragment();
            }
        }

        private static GAEvent GetNavigationDrawerEvent(string menuTitle)
        {
            switch (menuTitle)
            {
                case MenuPayslip:
                    return new GAEvent { Action = GAEventAction.Click, Category = GAEventCategory.Payslip, Label = GAConstants.PayslipNavDrawerLabel };
                case MenuMyLeave:
                    return new GAEvent { Action = GAEventAction.Click, Category = GAEventCategory.MyLeave, Label = GAConstants.MyLeaveNavDrawerLabel };
                case MenuApproveLeave:
                    return new GAEvent { Action = GAEventAction.Click, Category = GAEventCategory.ApproveLeave, Label = GAConstants.ApproveLeaveNavDrawerLabel };
                case MenuMyTimesheet:
                    return new GAEvent { Action = GAEventAction.Click, Category = GAEventCategory.MyTimesheet, Label = GAConstants.MyTimesheetNavDrawerLabel };
                case MenuApproveTimesheet:
                    return new GAEvent { Action = GAEventAction.Click, Category = GAEventCategory.ApproveTimesheet, Label = GAConstants.ApproveTimesheetNavDrawerLabel };
                default:
                    return null;
            }
        }

        private static string GetDeepLinkLabel(string menuTitle)
        {
            // Only these four screens send a deep link event; a push to any other screen is shown
            // without one.
            switch (menuTitle)
            {
                case MenuPayslip:
                    return GAConstants.PayslipDeepLinkLabel;
                case MenuMyLeave:
                    return GAConstants.MyLeaveDeepLinkLabel;
                case MenuApproveLeave:
                    return GAConstants.ApproveLeaveDeepLinkLabel;
                case MenuNotifications:
                    return GAConstants.NotificationsDeepLinkLabel;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The PIN set-up after a password login, else the screen a tapped push names; false when
        /// the intent asks for neither.
        /// </summary>
        private bool ShowScreenFromIntent(Intent intent)
        {
            // Checked first, so the PIN set-up wins over a push bundle in the same intent.
            if (intent.GetBooleanExtra(MyPayArgument.SetupPin, false))
            {
                var arguments = new Bundle();
                arguments.PutBoolean(MyPayArgument.IsFromPinPrompt, true);
                // The password from the login intent is passed on to the PIN screen.
                arguments.PutString(MyPayArgument.PasswordKey, intent.GetStringExtra(MyPayArgument.PasswordKey));
                // Settings is selected in the drawer while the PIN screen is shown.
                UpdateContentFragment(new ChangePinFragment { Arguments = arguments }, MenuSettings);
                return true;
            }

            var pushBundle = intent.GetBundleExtra(NotificationConstants.PushBundleKey);
            if (pushBundle == null)
            {
                return false;
            }

            // A push without fragmentType opens HOME.
            var menuTitle = pushBundle.GetString("fragmentType", MenuHome);
            var fragment = CreateFragment(menuTitle);
            var pushArguments = pushBundle.GetBundle("pushFragmentArgs");
            // A missing or empty bundle is ignored and the fragment keeps its own Arguments.
            if (pushArguments != null && pushArguments.KeySet().Count > 0)
            {
                fragment.Arguments = pushArguments;
            }

            var label = GetDeepLinkLabel(menuTitle);
            if (label != null)
            {
                SendGAEvent(new GAEvent { Action = GAEventAction.DeepLink, Category = GAEventCategory.Notification, Label = label });
            }

            // The push's own title selects the drawer item, so an unknown one selects nothing.
            UpdateContentFragment(fragment, menuTitle);
            return true;
        }

        private static Bundle GetPushExtras(Intent intent)
        {
            // The intent may be null here, and then null is returned.
            var pushBundle = intent?.GetBundleExtra(NotificationConstants.PushBundleKey);
            if (pushBundle == null)
            {
                return null;
            }

            var extras = new Bundle();
            // Stored under the same key that ShowScreenFromIntent reads, so the bundle can come
            // back in a later intent unchanged.
            extras.PutBundle(NotificationConstants.PushBundleKey, pushBundle);
            return extras;
        }

        private void LeaveTypesLoaded(IList<LeaveTypeSummary> leaveTypes)
        {
            // A null or empty list gives false.
            UserHasLeave = leaveTypes != null && leaveTypes.Count > 0;
        }

        /// <summary>
        /// Shows the number of unread notifications the push service counted, except on the
        /// notifications screen, which shows them all.
        /// </summary>
        private void UpdateNotificationCounter()
        {
            // 0 when the push service has stored no count yet.
            var count = SharedPreferencesHelper.ReadIntValue(this, BadgeNumberKey, 0);
            // E.g. a count of 3 on the payslip screen shows "3"; on the notifications screen, or
            // with a count of 0, the counter is hidden.
            if (count > 0 && !(CurrentFragment is NotificationsFragment))
            {
                TextViewNotificationCounter.Text = count.ToString();
                TextViewNotificationCounter.Visibility = ViewStates.Visible;
            }
            else
            {
                TextViewNotificationCounter.Visibility = ViewStates.Gone;
            }
        }

        private void OnIncomingNotification()
        {
            // The notifications screen refreshes itself; the counter below then stays hidden
            // because that screen is current.
            if (CurrentFragment is NotificationsFragment notificationsFragment)
            {
                notificationsFragment.OnReceivedNotification();
            }

            UpdateNotificationCounter();
        }

        /// <summary>
        /// Hears the push service's local broadcast for each message it accepts.
        /// </summary>
        private class NotificationReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Held for the receiver's lifetime; OnDestroy unregisters the receiver.
            /// </summary>
            private readonly HomeActivity _activity;

            public NotificationReceiver(HomeActivity activity)
            {
                _activity = activity;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // The intent's content is not read; each broadcast only refreshes the screen and
                // the counter.
                _activity.OnIncomingNotification();
            }
        }
    }
}
