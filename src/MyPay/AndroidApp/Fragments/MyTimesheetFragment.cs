/*
 * Displays the signed-in employee's timesheet rows for one pay run, and lets them submit the
 * period, withdraw selected rows, open a row or start a new one. With new-timesheet access,
 * loading runs as a chain of callbacks. User info supplies the employee code and id, the online
 * pay runs choose a run, and that run's daily timesheet builds the row list. The timesheet config
 * then resolves each row's pay component and cost box before UpdateViewByStatus sets the message
 * and buttons. Without that access, an older layout is shown with a link chosen from the default
 * public-holiday country. The selected run's id, status and locked flag sit in fields that later
 * requests and the New menu state all read; a successful submit reloads the run, and a successful
 * withdraw replaces the fragment with a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using AndroidX.Core.Content;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.AndroidApp.Controls.TimeSheet;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Core.ServiceAccessLayer.API;
using Newtonsoft.Json.Linq;
using AndroidX.AppCompat.Widget;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// The fragment is its own toolbar click listener, so SetupMenuForToolbar can register this
    /// instance to receive taps on the New item.
    /// </summary>
    public class MyTimeSheetFragment : BaseFragment, AndroidX.AppCompat.Widget.Toolbar.IOnMenuItemClickListener
    {
        public MyTimeSheetFragment() : base()
        {
            Title = "MY TIMESHEET";
        }

        LinearLayout _layoutOldTimesheet, _layoutMainTimesheet;
        TextView _linkMyPay;
        Button _btnSubmitAllTimeSheet, _btnWithdrawTimeSheet;
        TextView _txtSelectPayRun, _txtMessageSubmit, _timeEntriesMessageText;
        ListView _listViewMyTimeSheet;
        MyTimeSheetListApdater _adapterTimesheet;
        LinearLayout _txtTimesheetBlank, _viewMessageSubmit, _timeEntriesMessageLayout;

        /// <summary>
        /// Static, so the value outlives a single fragment instance. It indexes
        /// _onlinePayRunsOrderedByStatus, whose slot 0 is always a status header row when the list
        /// is non-empty; the confirm button treats 0 as no choice.
        /// </summary>
        public static int PositionPayRunSelect { get; set; }
        /// <summary>
        /// Holds the runs from the server, minus Pending runs when an unlocked In Progress run
        /// exists. _onlinePayRunsOrderedByStatus is rebuilt from it, with header rows added, each
        /// time the run picker opens.
        /// </summary>
        private IList<OnlinePayRunInfo> _onlinePayRuns = new List<OnlinePayRunInfo>();
        private IList<OnlinePayRunInfo> _onlinePayRunsOrderedByStatus = new List<OnlinePayRunInfo>();
        /// <summary>
        /// Holds the rows of the loaded timesheet that have no Id. The detail screen receives them
        /// both when a row is opened and when a new entry is created.
        /// </summary>
        private IList<DailyTimesheetInfo> _listWorkPattern = new List<DailyTimesheetInfo>();
        private string _employeeCode, _employeeId;
        /// <summary>
        /// _payrunId keeps the selected run's id as a string, and every request parses it back with
        /// int.Parse. _jsonTimesheetInfo keeps the raw config JSON, which is searched again for
        /// each row.
        /// </summary>
        private string _payrunId, _jsonTimesheetInfo, _statusPayrun;
        private bool _isSalaried, _isLockedPayrun;
        IMenu _actionBarMenu;
        IList<DailyTimesheetInfo> _listDailyTimesheet;
        DailyTimesheet _dailyTimesheetData;
        /// <summary>
        /// Names of pay components missing from the config, and names of cost boxes flagged as
        /// inactive. Both sets are cleared and refilled on each config load; when either is
        /// non-empty, a warning is shown and submit is disabled.
        /// </summary>
        HashSet<string> _inactivePayComponents, _inactiveCostBoxes;
        /// <summary>
        /// Recomputed on each load. UpdateButtonVisibility reads them later, when checkboxes
        /// change, so they always describe the run last loaded.
        /// </summary>
        bool _allSubmitted, _allApproved, _hasTimeEntries;
        Android.Graphics.Color _myPayPrimary, _blueMessageSubmit, _greenMessageSubmit, _greenViewSubmit, _orangeMessageSubmit, _orangeViewSubmit;

        public override void OnResume()
        {
            base.OnResume();
            // Each resume sets up the toolbar menu again and enables New; the load callbacks can
            // disable it afterwards when the run's status or lock rules it out.
            if (MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                SetupMenuForToolbar(Resource.Menu.menu_main);
                _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(true);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Menu items are added only with new-timesheet access; otherwise the fragment
            // contributes no toolbar items.
            if (MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                inflater.Inflate(Resource.Menu.menu_main, menu);
            }
        }

        protected override void SetupMenuForToolbar(int? resId)
        {
            base.SetupMenuForToolbar(resId);
            if (MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                // The menu reference is stored because many later callbacks enable or disable the
                // New item through _actionBarMenu.
                _actionBarMenu = MyPaySupportActionBar.Menu;
                MyPaySupportActionBar.SetOnMenuItemClickListener(this);
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            // Only the New item is handled here; every other item is passed to the base options
            // handler.
            if (item.ItemId == Resource.Id.menu_new)
            {
                CreatNewTimeSheet();
                return true;
            }
            else
            {
                // If we get here, the user's action was not recognized.
                // Invoke the superclass to handle it.
                return base.OnOptionsItemSelected(item);
            }
        }

        private void InitView(View view)
        {
            // Colours are resolved once, so status messages can switch between the blue, green and
            // orange themes without looking up resources again.
            _myPayPrimary = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.MyPayPrimary));
            _blueMessageSubmit = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.BlueMessageSubmit));
            _greenMessageSubmit = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.GreenMessageSubmit));
            _greenViewSubmit = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.GreenViewSubmit));
            _orangeMessageSubmit = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.OrangeMessageSubmit));
            _orangeViewSubmit = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.OrangeViewSubmit));

            _layoutOldTimesheet = view.FindViewById<LinearLayout>(Resource.Id.layout_old_timesheet);
            _layoutMainTimesheet = view.FindViewById<LinearLayout>(Resource.Id.layout_main_timesheet);
            _linkMyPay = view.FindViewById<TextView>(Resource.Id.link_my_pay);
            _txtSelectPayRun = view.FindViewById<TextView>(Resource.Id.txt_select_payrun);
            _txtTimesheetBlank = view.FindViewById<LinearLayout>(Resource.Id.txt_timesheet_blank);
            _viewMessageSubmit = view.FindViewById<LinearLayout>(Resource.Id.view_message_submit);
            _txtMessageSubmit = view.FindViewById<TextView>(Resource.Id.txt_message_submit);
            _btnSubmitAllTimeSheet = view.FindViewById<Button>(Resource.Id.btn_submit_all_timesheet);
            _btnWithdrawTimeSheet = view.FindViewById<Button>(Resource.Id.btn_withdraw_timesheet);
            _listViewMyTimeSheet = view.FindViewById<ListView>(Resource.Id.list_my_timesheet);
            _timeEntriesMessageLayout = view.FindViewById<LinearLayout>(Resource.Id.time_entries_message_layout);
            _timeEntriesMessageText = view.FindViewById<TextView>(Resource.Id.time_entries_message_text);

            // Handlers are attached once, each time the view is created and bound.
            _btnSubmitAllTimeSheet.Click += OnClickSubmitAllTimesheet;
            _btnWithdrawTimeSheet.Click += OnClickWithdrawTimeSheet;
            _listViewMyTimeSheet.ItemClick += OnTimesheetItemClick;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.MyTimesheet, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            InitView(view);
            // The progress dialog stays up until a load callback, the blank view or a failure
            // handler hides it.
            ShowProgressDialog("Loading data...");
            if (MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                _layoutOldTimesheet.Visibility = ViewStates.Gone;
                _layoutMainTimesheet.Visibility = ViewStates.Visible;
                // A failure of either the user info request or the run list request goes to
                // GetListPayRunFailure, which shows the blank panel.
                MyPay.Core.ServiceAccessLayer.API.TimeSheet.GetUserInfo(ApiRequest.Username, GetUserInfo, GetListPayRunFailure);
            }
            else
            {
                _layoutOldTimesheet.Visibility = ViewStates.Visible;
                _layoutMainTimesheet.Visibility = ViewStates.Gone;
                PublicHolidays.GetCountries(GetCountryDataSuccess, HandleException);
            }
            // The inactive sets are created here; config loads clear and refill these same
            // instances rather than replacing them.
            _inactivePayComponents = new HashSet<string> { };
            _inactiveCostBoxes = new HashSet<string> { };
            return view;
        }

        private void OnTimesheetItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes _listDailyTimesheet directly. This matches the adapter's order
            // because the adapter is built from that same list after sorting. Taps on hidden rows
            // are ignored.
            DailyTimesheetInfo timesheetInfo = _listDailyTimesheet[e.Position];
            if (!timesheetInfo.CheckHidden)
            {
                UpdateFragmentForTimesheet(timesheetInfo, e.Position, true, _isSalaried);
            }
        }

        public void UpdateFragmentForTimesheet(DailyTimesheetInfo timesheetInfo, int positionSelectTimesheet, bool isMyTimesheet, bool isSalaried)
        {
            if (Context is HomeActivity activity)
            {
                // Opens the detail screen in existing-row mode (second flag false), passing the
                // work pattern rows, the run id, the employee identifiers and the row's position.
                activity.ShowTimeSheetDetailFragment(isMyTimesheet, false, timesheetInfo, _listWorkPattern, _payrunId, isSalaried, _employeeId, _employeeCode, positionSelectTimesheet);
            }
        }

        private void GetCountryDataSuccess(IList<CountryInfo> countries)
        {
            if (countries.IsNotNullValue())
            {
                // Every country is checked, so a later default match overwrites the link set by an
                // earlier one. If nothing matches, the link text stays as laid out.
                foreach (var country in countries)
                {
                    if (country.Name.Equals("New Zealand") && country.Default)
                    {
                        _linkMyPay.TextFormatted = Html.FromHtml("<a href =\"http://www.vendor-nz.example/Payroll-Software-HRIS/Employee-Self-Service\">http://www.vendor-nz.example</a>");
                    }
                    else if (country.Name.Equals("Australia") && country.Default)
                    {
                        _linkMyPay.TextFormatted = Html.FromHtml("<a href =\"http://www.vendor-au.example/Payroll-Software-HRIS/Employee-Self-Service\">http://www.vendor-au.example</a>");
                    }
                }
            }
            // The movement method is set whether or not a country matched, so any link in the text
            // responds to taps.
            _linkMyPay.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            HideProgressDialog();
        }

        public void UpdateTimeSheetUI(int payrunId, string employeeCode)
        {
            // Called from the run picker and after a submit. It stores the new run id, refreshes
            // the New item and reloads the rows. The caller must set _statusPayrun and
            // _isLockedPayrun for the new run first, because ShowNewButton and the row hiding read
            // them.
            ShowProgressDialog("Loading data...");
            _payrunId = payrunId.ToString();
            ShowNewButton(_statusPayrun, _isLockedPayrun);
            MyPay.Core.ServiceAccessLayer.API.TimeSheet.GetDailyEmployeeTimesheet(payrunId, employeeCode, GetListDailyTimesheet, HandleException);
        }

        private void SetupInactiveMessage(string message)
        {
            _viewMessageSubmit.Visibility = ViewStates.Visible;
            // Orange is the warning theme; disabling submit prevents sending rows that refer to
            // unavailable pay or costing.
            ChangeMessageColor(message, _orangeMessageSubmit, _orangeViewSubmit);
            _btnSubmitAllTimeSheet.Enabled = false;
        }

        private void ShowInactiveMessage()
        {
            // Pay component warnings take precedence. When both sets are non-empty, only the pay
            // components are listed. For example, a set holding A and B gives "...save/submit: A,
            // B".
            if (_inactivePayComponents.Any())
            {
                string message = $"The following type of pay(s) are not available at the moment. Please remove the row(s) and save/submit: " + string.Join(", ", _inactivePayComponents.ToList());
                SetupInactiveMessage(message);
            }
            else if (_inactiveCostBoxes.Any())
            {
                string message = $"The following costing(s) are not available at the moment. Please remove/edit the row(s) and save/submit: " + string.Join(", ", _inactiveCostBoxes.ToList());
                SetupInactiveMessage(message);
            }
        }

        public void UpdateViewByStatus()
        {
            // Hidden flags are computed first, because the submit button's enabled state below
            // depends on them.
            CheckHiddenTimesheet();
            // Only rows with an Id are stored entries; work pattern rows have no Id and do not
            // affect status. For example, statuses "2","2" count as all submitted, while "2","3"
            // match neither flag and reach the last branch. With no stored rows, both flags are
            // false.
            var listTimesheetHasId = _listDailyTimesheet.Where(x => x.Id.IsNotNullValue()).ToList();
            _allSubmitted = listTimesheetHasId.Any() && listTimesheetHasId.All(x => x.Status.Equals("2"));
            _allApproved = listTimesheetHasId.Any() && listTimesheetHasId.All(x => x.Status.Equals("3"));
            if (_dailyTimesheetData.IsEditable)
            {
                if (_allSubmitted)
                {
                    ShowReSubmitButton();
                    // When any row's submitted value has changed, the not-submitted message is
                    // shown, even though every stored row carries status "2".
                    var messageResourceId = _listDailyTimesheet.Any(x => x.SubmittedValueChanged) ?
                            Resource.String.emp_timesheet_show_main_message_week_not_submitted :
                            Resource.String.emp_timesheet_show_main_message_week_submitted;
                    var message = Resources.GetString(messageResourceId);
                    ChangeMessageColor(message, _myPayPrimary, _blueMessageSubmit);
                    _btnSubmitAllTimeSheet.Visibility = ViewStates.Gone;
                    ShowInactiveMessage();
                }
                else if (_allApproved)
                {
                    ShowReSubmitButton();
                    ChangeMessageColor(Resources.GetString(Resource.String.emp_timesheet_show_main_message_week_approved), _greenMessageSubmit, _greenViewSubmit);
                    _btnSubmitAllTimeSheet.Visibility = ViewStates.Gone;
                    // A fully approved period cannot take new entries, so New is disabled until
                    // another run is loaded.
                    _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(false);
                    _timeEntriesMessageLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    _viewMessageSubmit.Visibility = ViewStates.Gone;
                    // When time entries exist, submit is hidden and the time-entry message, shown
                    // during the config load, explains why. Submit is enabled only when at least
                    // one row is not hidden; for example, a list whose rows are all hidden leaves
                    // it disabled.
                    _btnSubmitAllTimeSheet.Visibility = _hasTimeEntries ? ViewStates.Gone : ViewStates.Visible;
                    _btnSubmitAllTimeSheet.Text = "Submit for Period";
                    _btnSubmitAllTimeSheet.Enabled = (!_hasTimeEntries && !_listDailyTimesheet.All(x => x.CheckHidden));
                    _btnWithdrawTimeSheet.Visibility = ViewStates.Gone;
                    ShowInactiveMessage();
                }
            }
            else
            {
                // Data that is not editable gets no time-entry message and no submit. Only the
                // orange status message remains.
                _timeEntriesMessageLayout.Visibility = ViewStates.Gone;
                if (_allApproved)
                {
                    UpdateViewByPayRunEditable(Resources.GetString(Resource.String.emp_timesheet_show_main_message_inactive_approved));
                    _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(false);
                }
                else
                {
                    // A salaried employee needs at least one stored row to count as having data,
                    // while an hourly employee needs any row. For example, a salaried list holding
                    // only work pattern rows gets the no-data message.
                    bool hasTimesheetData = _dailyTimesheetData.IsNotNullValue()
                        && ((!_dailyTimesheetData.IsSalaried && (_listDailyTimesheet.Count > 0))
                        || (_dailyTimesheetData.IsSalaried && listTimesheetHasId.Any()));
                    var messageResourceId = hasTimesheetData ? Resource.String.emp_timesheet_show_main_message_inactive_pending : Resource.String.emp_timesheet_show_main_message_inactive_pending_no_data;
                    UpdateViewByPayRunEditable(Resources.GetString(messageResourceId));
                }
            }
        }

        private void CheckHiddenTimesheet()
        {
            foreach (var timesheet in _listDailyTimesheet)
            {
                // A hidden row cannot be opened. Rows are hidden for salaried employees when the
                // pay component is blankable, for Closed or Finalised runs, for locked runs, for
                // approved rows (status "3"), and for rows with CheckTypeTimesheet set. A Closed
                // run therefore hides every row.
                timesheet.CheckHidden = (_isSalaried && timesheet.PayComponentData.IsTimesheetBlankable)
                    || _statusPayrun.Equals("Closed") || _statusPayrun.Equals("Finalised")
                    || timesheet.CheckTypeTimesheet || timesheet.Status.Equals("3") || _isLockedPayrun;
            }
        }

        private void ChangeMessageColor(string message, Android.Graphics.Color messageColor, Android.Graphics.Color backgroundColor)
        {
            _txtMessageSubmit.Text = message;
            _txtMessageSubmit.SetTextColor(messageColor);
            _viewMessageSubmit.SetBackgroundColor(backgroundColor);
        }

        private void UpdateViewByPayRunEditable(string message)
        {
            // Reuses ShowReSubmitButton to hide withdraw and show the message panel before the
            // orange theme is applied.
            ShowReSubmitButton();
            _txtMessageSubmit.Text = message;
            _txtMessageSubmit.SetTextColor(_orangeMessageSubmit);
            _viewMessageSubmit.SetBackgroundColor(_orangeViewSubmit);
            _btnSubmitAllTimeSheet.Visibility = ViewStates.Gone;
        }

        private void ShowReSubmitButton()
        {
            _btnWithdrawTimeSheet.Visibility = ViewStates.Gone;
            _viewMessageSubmit.Visibility = ViewStates.Visible;
        }

        private void GetUserInfo(UserInfo userInfo)
        {
            if (userInfo.IsNotNullValue())
            {
                // The employee code identifies the employee in timesheet requests, and the id is
                // passed only to the detail screen.
                _employeeCode = userInfo.EmployeeCode;
                _employeeId = userInfo.EmployeeId.ToString();
                MyPay.Core.ServiceAccessLayer.API.TimeSheet.GetEmployeeOnlinePayRuns(GetListPayRun, GetListPayRunFailure);
            }
            else
            {
                // Without user info, no run can be loaded, so the blank panel is shown and New is
                // disabled.
                ShowTimesheetBlankView();
                _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(false);
            }
        }

        protected void GetListPayRun(IList<OnlinePayRunInfo> listOnlinePayRun)
        {
            if (listOnlinePayRun.IsNotNullValue() && listOnlinePayRun.Count > 0)
            {
                _onlinePayRuns = listOnlinePayRun;
                // For example, runs {In Progress unlocked, Pending, Finalised} keep only the In
                // Progress and Finalised runs; if the In Progress run were locked, the Pending run
                // would stay.
                if (listOnlinePayRun.Any(x => x.Status.Equals("In Progress") && !x.Locked))
                {
                    _onlinePayRuns = listOnlinePayRun.Where(x => !x.Status.Equals("Pending")).ToList();
                }
                // The picker is attached here, once a run list exists to choose from.
                _txtSelectPayRun.Click += OnClickSelectPayRun;
                // The run with the latest period end date is selected first. The filter keeps at
                // least one run, so First() finds one.
                var onlinePayRun = _onlinePayRuns.OrderByDescending(x => x.PeriodEndDate).First();
                _txtSelectPayRun.Text = string.Format("PE {0}, Pay Run {1}", onlinePayRun.PeriodEndDate.ToString("d MMM yyyy"), onlinePayRun.Id);
                // Slot 1 is the first slot after a header in the ordered list.
                PositionPayRunSelect = 1;
                _payrunId = onlinePayRun.Id;
                _statusPayrun = onlinePayRun.Status;
                _isLockedPayrun = onlinePayRun.Locked;
                ShowNewButton(_statusPayrun, _isLockedPayrun);
                // int.Parse requires the run id to be numeric; a non-numeric id throws here.
                MyPay.Core.ServiceAccessLayer.API.TimeSheet.GetDailyEmployeeTimesheet(int.Parse(_payrunId), _employeeCode, GetListDailyTimesheet, HandleException);
            }
            else
            {
                ShowTimesheetBlankView();
                _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(false);
            }
        }

        private void ShowNewButton(string statusPayrun, bool isLockedPayrun)
        {
            // New is enabled only for an unlocked run that is In Progress or Pending. For example,
            // a locked Pending run or an unlocked Finalised run disables it.
            if (statusPayrun.Equals("In Progress") || statusPayrun.Equals("Pending"))
            {
                if (!isLockedPayrun)
                {
                    _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(true);
                    return;
                }
            }
            _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(false);
        }

        public bool GetListPayRunFailure(Exception ex, string result)
        {
            HideProgressDialog();
            // A "Not Found" result counts as having no data, so no error is raised and only the
            // blank panel and a disabled New item remain.
            if (!result.Equals("Not Found"))
            {
                BaseActivity.HandleException(ex, result);
            }
            _txtTimesheetBlank.Visibility = ViewStates.Visible;
            _actionBarMenu.FindItem(Resource.Id.menu_new).SetEnabled(false);
            return true;
        }

        protected void GetListDailyTimesheet(DailyTimesheet dailyTimesheetData)
        {
            // The data counts as blank when there are no value rows and no leave, or when every
            // value row is zero, which holds too when there are no value rows.
            if ((dailyTimesheetData.EmployeeDailyTimesheetValues.IsNullValue() || dailyTimesheetData.EmployeeDailyTimesheetValues.Count == 0) && (dailyTimesheetData.Leave.IsNullValue() || dailyTimesheetData.Leave.Count == 0))
            {
                ShowTimesheetBlankView();
            }
            else if (dailyTimesheetData.EmployeeDailyTimesheetValues.IsNullValue() || dailyTimesheetData.EmployeeDailyTimesheetValues.All(timesheet => timesheet.Value == 0))
            {
                ShowTimesheetBlankView();
            }
            else
            {
                // The fields below are updated only for non-blank data.
                _dailyTimesheetData = dailyTimesheetData;
                // Rows without an Id are kept as the work pattern, including rows whose value is
                // zero.
                _listWorkPattern = dailyTimesheetData.EmployeeDailyTimesheetValues.Where(timesheet => timesheet.Id.IsNullValue()).ToList();
                _isSalaried = dailyTimesheetData.IsSalaried;
                _txtTimesheetBlank.Visibility = ViewStates.Gone;
                _listViewMyTimeSheet.Visibility = ViewStates.Visible;
                // Zero-value rows are left out of the display list. Each leave record is then
                // appended as a row built from its day, its hours and a pay component named after
                // the leave type.
                _listDailyTimesheet = new List<DailyTimesheetInfo>(dailyTimesheetData.EmployeeDailyTimesheetValues.Where(timesheet => timesheet.Value != 0));
                if (dailyTimesheetData.Leave.IsNotNullValue() && (dailyTimesheetData.Leave.Count > 0))
                {
                    foreach (var leave in dailyTimesheetData.Leave)
                    {
                        var dailyTimesheetInfo = new DailyTimesheetInfo(leave.Day, leave.LeaveHours, new PayComponent(leave.LeaveTypeName), true);
                        _listDailyTimesheet.Add(dailyTimesheetInfo);
                    }
                }
                // The config request uses _payrunId, so that field must already hold this run's
                // id.
                MyPay.Core.ServiceAccessLayer.API.TimeSheet.GetTimeSheetConfig(int.Parse(_payrunId), GetTimeSheetConfigData, HandleException);
            }
        }

        private void ShowTimesheetBlankView()
        {
            // The blank view also hides the progress dialog, which ends any load path that reaches
            // it.
            _txtTimesheetBlank.Visibility = ViewStates.Visible;
            _listViewMyTimeSheet.Visibility = ViewStates.Gone;
            _viewMessageSubmit.Visibility = ViewStates.Gone;
            _btnSubmitAllTimeSheet.Visibility = ViewStates.Gone;
            _btnWithdrawTimeSheet.Visibility = ViewStates.Gone;
            _timeEntriesMessageLayout.Visibility = ViewStates.Gone;
            HideProgressDialog();
        }

        private void GetTimeSheetConfigData(string timeSheetConfigData)
        {
            _jsonTimesheetInfo = timeSheetConfigData;
            // The inactive sets describe the run being loaded only.
            _inactivePayComponents.Clear();
            _inactiveCostBoxes.Clear();
            foreach (var timesheet in _listDailyTimesheet)
            {
                // Rows that already carry a cost box display name skip resolution, so their pay
                // component data is left untouched.
                if (string.IsNullOrEmpty(timesheet.HomeCostBoxDisplayName))
                {
                    GetPayComponentData(timesheet);
                    GetHomeCostBoxDisplayName(timesheet);
                    if (timesheet.InactiveCosting && !string.IsNullOrEmpty(timesheet.HomeCostBoxDisplayName))
                    {
                        if (!_inactiveCostBoxes.Contains(timesheet.HomeCostBoxDisplayName))
                        {
                            // A name is added only when the helper succeeds in splitting the "->"
                            // path; otherwise the inactive costing does not appear in the warning.
                            if (MessageHelper.GetCostingLeafName(timesheet.HomeCostBoxDisplayName, "->", out string leafName))
                            {
                                _inactiveCostBoxes.Add(leafName);
                            }
                        }
                    }
                }
            }

            // Any row with a time entry switches the screen into the time-entry mode that
            // UpdateViewByStatus and UpdateButtonVisibility read.
            _hasTimeEntries = _listDailyTimesheet.Any(x => x.HasTimeEntry);
            _timeEntriesMessageLayout.Visibility = _hasTimeEntries ? ViewStates.Visible : ViewStates.Gone;

            // Sorting must come after resolution, because it orders by PayComponentData.Name. For
            // example, two rows on the same day are ordered by their pay component names.
            SortListTimesheet();
            // A new adapter is built on each load. Its CheckBoxChanged event reports whether every
            // row is unchecked, which drives the submit and withdraw buttons.
            _adapterTimesheet = new MyTimeSheetListApdater(Activity, _listDailyTimesheet, _isSalaried, _statusPayrun, _isLockedPayrun);
            _listViewMyTimeSheet.Adapter = _adapterTimesheet;
            _adapterTimesheet.CheckBoxChanged += UpdateButtonVisibility;
            UpdateViewByStatus();
            HideProgressDialog();
        }

        private void GetPayComponentData(DailyTimesheetInfo timeSheetInfo)
        {
            if (timeSheetInfo.PayComponentId.IsNotNullValue())
            {
                // The whole config is parsed again for each row. Components are matched by
                // comparing their Id as a string with the row's PayComponentId.
                var payComponentToken = JObject.Parse(_jsonTimesheetInfo)["PayComponents"].Values<JObject>()?.Where(component => component["Id"].Value<string>() == timeSheetInfo.PayComponentId).FirstOrDefault();
                if (payComponentToken == null)
                {
                    // A component missing from the config gets a placeholder built from the row's
                    // own name and is recorded as inactive, which blocks submit.
                    var payComponentData = new PayComponent(timeSheetInfo.PayComponentName);
                    timeSheetInfo.PayComponentData = payComponentData;
                    if (!_inactivePayComponents.Contains(payComponentData.Name))
                    {
                        _inactivePayComponents.Add(payComponentData.Name);
                    }
                }
                else
                {
                    timeSheetInfo.PayComponentData = payComponentToken.ToObject<PayComponent>();
                }
            }
        }

        private void GetHomeCostBoxDisplayName(DailyTimesheetInfo timeSheetInfo)
        {
            if (timeSheetInfo.HomeCostBoxId.IsNotNullValue())
            {
                // The cost box display name is pulled from the raw config JSON with a pattern, not
                // through the parsed object. The pattern matches a DisplayName followed directly
                // by an Id equal to this cost box id, and not by a longer id that starts with it. If
                // there is no match, Groups[1] is empty, so the display name becomes an empty string.
                var regex = new System.Text.RegularExpressions.Regex("\"DisplayName\":\"(((?!}).)*)\",\"Id\":" + timeSheetInfo.HomeCostBoxId + "\\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                var match = regex.Match(_jsonTimesheetInfo.ToString());
                var displayName = match.Groups[1];
                timeSheetInfo.HomeCostBoxDisplayName = displayName.ToString();
            }
        }

        private void AppendPayRunsToOrderedList(string status)
        {
            // Within a status, the latest period end comes first.
            var onlinePayRuns = _onlinePayRuns.Where(x => x.Status.Equals(status)).OrderByDescending(x => x.PeriodEndDate).ToList();
            if (onlinePayRuns.Any())
            {
                // A status with no runs adds nothing. Otherwise a header entry carrying only the
                // status is inserted ahead of its runs.
                _onlinePayRunsOrderedByStatus.Add(new OnlinePayRunInfo() { Status = status });
                onlinePayRuns.ForEach(x => _onlinePayRunsOrderedByStatus.Add(x));
            }
        }

        private void SortListPayRun()
        {
            // For example, one Pending run and two In Progress runs give [Pending header, the
            // Pending run, In Progress header, the later run, the earlier run]. Runs with any
            // other status are left out.
            _onlinePayRunsOrderedByStatus.Clear();
            AppendPayRunsToOrderedList("Pending");
            AppendPayRunsToOrderedList("In Progress");
            AppendPayRunsToOrderedList("Finalised");
            AppendPayRunsToOrderedList("Closed");
        }

        private void SortListTimesheet()
        {
            // Rows are ordered by day, and rows on the same day by pay component name.
            _listDailyTimesheet = _listDailyTimesheet.OrderBy(timesheet => timesheet.Day).ThenBy(timesheet => timesheet.PayComponentData.Name).ToList();
        }

        private void OnClickSelectPayRun(object sender, EventArgs e)
        {
            if (_txtSelectPayRun.Text.IsNotNullValue())
            {
                SortListPayRun();
                var viewPayRun = Activity.LayoutInflater.Inflate(Resource.Layout.My_Timesheet_SelectPayRun, null);
                Button btnCancelSelect = (Button)viewPayRun.FindViewById(Resource.Id.btn_cancel_select);
                Button btnConfirmSelect = (Button)viewPayRun.FindViewById(Resource.Id.btn_confirm_select);
                ListView lsvPayrun = (ListView)viewPayRun.FindViewById(Resource.Id.lsv_payrun);
                // Evaluates to -1 when the current run is not in the ordered list, for example a
                // Pending run removed by the filter.
                var positionInit = _onlinePayRunsOrderedByStatus.IndexOf(_onlinePayRunsOrderedByStatus.FirstOrDefault(x => x.Id == _payrunId));
                var myPayRunListAdapter = new PayRunListAdapter(base.Activity, _onlinePayRunsOrderedByStatus, positionInit, "");
                lsvPayrun.Adapter = myPayRunListAdapter;
                // The dialog style depends on the platform level: one style below Lollipop and
                // another from Lollipop onward.
                var dialogBuilder = Build.VERSION.SdkInt < BuildVersionCodes.Lollipop ? new AlertDialog.Builder(base.Activity, Resource.Style.TimeSheetDialog) : new AlertDialog.Builder(base.Activity, Resource.Style.TimeSheetDialog_V21);
                dialogBuilder.SetView(viewPayRun);
                // The dialog cannot be dismissed by tapping outside it, so only the two buttons
                // close it.
                dialogBuilder.SetCancelable(false);
                var dialogPayRun = dialogBuilder.Create();
                btnCancelSelect.Click += (object obj, EventArgs ev) => { dialogPayRun.Dismiss(); };
                btnConfirmSelect.Click += (object obj, EventArgs ev) =>
                {
                    // When PositionPayRunSelect is 0 (the header slot), the dialog closes without
                    // loading anything.
                    if (PositionPayRunSelect != 0)
                    {
                        _txtSelectPayRun.Text = string.Format("PE {0}, Pay Run {1}", _onlinePayRunsOrderedByStatus[PositionPayRunSelect].PeriodEndDate.ToString("d MMM yyyy"), _onlinePayRunsOrderedByStatus[PositionPayRunSelect].Id);
                        _statusPayrun = _onlinePayRunsOrderedByStatus[PositionPayRunSelect].Status;
                        _isLockedPayrun = _onlinePayRunsOrderedByStatus[PositionPayRunSelect].Locked;
                        UpdateTimeSheetUI(int.Parse(_onlinePayRunsOrderedByStatus[PositionPayRunSelect].Id), _employeeCode);
                    }
                    dialogPayRun.Dismiss();
                };
                dialogPayRun.Show();
            }
        }

        public void UpdateButtonVisibility(bool allUnchecked)
        {
            if (allUnchecked)
            {
                // Submit comes back only in the case where UpdateViewByStatus's final branch would
                // show it: editable data, not all submitted, not all approved and no time entries.
                var show = _dailyTimesheetData.IsEditable && !_allApproved && !_allSubmitted && !_hasTimeEntries;
                _btnSubmitAllTimeSheet.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
                _btnWithdrawTimeSheet.Visibility = ViewStates.Gone;
            }
            else
            {
                _btnSubmitAllTimeSheet.Visibility = ViewStates.Gone;
                // While any row is checked, withdraw replaces submit.
                _btnWithdrawTimeSheet.Visibility = ViewStates.Visible;
            }
        }

        private void OnClickSubmitAllTimesheet(object sender, EventArgs e)
        {
            var button = sender as Button;
            // The analytics event is sent on every tap, before the button text is checked.
            BaseActivity.SendGAEvent(new GAEvent()
            {
                Action = GAEventAction.SubmitTimesheet,
                Category = GAEventCategory.MyTimesheet,
                Label = "Submit Timesheet"
            });

            var employeeIds = new List<string>
                {
                    _employeeCode
                };
            var submitTimesheetModel = new MyPay.Core.BusinessLayer.Model.TimeSheet.SubmitTimesheetModel(_dailyTimesheetData, employeeIds);
            // The text check matches the label set in UpdateViewByStatus, so submission runs only
            // from that state.
            if (button.Text.Equals("Submit for Period"))
            {
                ShowWarningDialog(submitTimesheetModel, Resources.GetString(Resource.String.emp_timesheet_show_main_message_submit_all_period), Resources.GetString(Resource.String.emp_timesheet_show_main_message_submit_dialog));
            }
        }

        private void ShowWarningDialog(MyPay.Core.BusinessLayer.Model.TimeSheet.SubmitTimesheetModel submitTimesheetModel, string title, string message)
        {
            BaseActivity.ShowPrompt(title, message,
                (sender, args) =>
                {
                    // Only the positive choice submits; the negative choice does nothing.
                    SubmitAllTimeSheet(submitTimesheetModel);
                },
                (sender, args) =>
                {
                },
                "Yes",
                "No");
        }

        private void OnClickWithdrawTimeSheet(object sender, EventArgs e)
        {
            var dailyTimesheetsToDelete = new EmployeeTimesheetDeleteModel();
            IList<DateTime> timeEntryDays = new List<DateTime>();
            foreach (var timesheetInfo in _adapterTimesheet.GetSelectedDailyTimesheet())
            {
                // Rows without an Id have nothing stored to delete and are skipped. Each day with
                // a time entry is listed once; for example, two checked rows on the same day give
                // one date.
                if (!string.IsNullOrEmpty(timesheetInfo.Id))
                {
                    dailyTimesheetsToDelete.EmployeeTimesheetValueIdsToDelete.Add(int.Parse(timesheetInfo.Id));
                    if (timesheetInfo.HasTimeEntry && !timeEntryDays.Contains(timesheetInfo.Day))
                    {
                        timeEntryDays.Add(timesheetInfo.Day);
                    }
                }
            }

            var title = Resources.GetString(Resource.String.emp_timesheet_show_main_title_delete_all);
            var message = Resources.GetString(Resource.String.emp_timesheet_show_main_message_delete);
            var positiveText = "Yes";
            var negativeText = "No";

            //Warn message if withdraw timesheet of timesheet
            if (timeEntryDays.Any())
            {
                // The "d" format gives the short date pattern of the current culture.
                message = "Time entries already exist on the following days. If you choose to continue they will be deleted: " + string.Join(", ", timeEntryDays.Select(x => x.ToString("d")));
                positiveText = "OK";
                negativeText = "Cancel";
            }

            BaseActivity.ShowPrompt(title, message,
                (dialog, args) =>
                {
                    DeleteTimeSheet(dailyTimesheetsToDelete);
                },
                (dialog, args) =>
                {
                },
                positiveText,
                negativeText);
        }

        private void DeleteTimeSheet(MyPay.Core.BusinessLayer.Model.TimeSheet.EmployeeTimesheetDeleteModel dailyTimesheetsToDelete)
        {
            // With no ids to delete, an alert is shown and no request is sent.
            if (dailyTimesheetsToDelete.EmployeeTimesheetValueIdsToDelete.Count > 0)
            {
                ShowProgressDialog("Updating...");
                MyPay.Core.ServiceAccessLayer.API.TimeSheet.DeleteTimeSheet(int.Parse(_payrunId), dailyTimesheetsToDelete, DeleteTimesheetSuccess, HandleException);
            }
            else
            {
                ShowAlertDialog(Resources.GetString(Resource.String.emp_timesheet_show_main_message_at_least_one_delete), null);
            }
        }

        private void DeleteTimesheetSuccess(string result)
        {
            HideProgressDialog();
            // A "400" result is reported with the same alert as an empty selection.
            if (result.Equals("400"))
            {
                ShowAlertDialog(Resources.GetString(Resource.String.emp_timesheet_show_main_message_at_least_one_delete), null);
            }
            else
            {
                ShowToastMessage(Resources.GetString(Resource.String.emp_timesheet_show_main_message_withdraw_timesheet_success), null);
                // A fresh fragment replaces this one and reloads everything from user info onward,
                // so the withdrawn rows disappear.
                ShowFragmentView(new MyTimeSheetFragment(), "MY TIMESHEET");
            }
        }

        private void SubmitAllTimeSheet(MyPay.Core.BusinessLayer.Model.TimeSheet.SubmitTimesheetModel submitTimesheetModel)
        {
            ShowProgressDialog("Updating...");
            MyPay.Core.ServiceAccessLayer.API.TimeSheet.SubmitAllTimeSheet(int.Parse(_payrunId), submitTimesheetModel, SubmitAllSuccess, HandleException);
        }

        private void SubmitAllSuccess(string message)
        {
            // After a submit, the current run is reloaded so the status message and buttons
            // reflect the new state; the reload hides its own progress dialog when done.
            HideProgressDialog();
            UpdateTimeSheetUI(int.Parse(_payrunId), _employeeCode);
        }

        private void CreatNewTimeSheet()
        {
            if (Activity is HomeActivity activity)
            {
                // New-entry mode: the second flag is true, no row is passed, and the position is
                // -1.
                activity.ShowTimeSheetDetailFragment(true, true, null, _listWorkPattern, _payrunId, _isSalaried, _employeeId, _employeeCode, -1);
            }
        }
    }
}
