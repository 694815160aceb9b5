/*
 * Shows a manager the timesheets of their reportees for one pay group and pay run, and lets them
 * approve all rows or only the selected rows, or notify employees to fill theirs in. With
 * new-timesheet access, loading is a chain of callbacks: pay runs, then user info for the company
 * code, then the reportee summary that fills the list. Pay-group and pay-run choices go through
 * dialogs that read the static selection positions and rebuild the status-ordered run list. Every
 * summary load recomputes the warnings about inactive pay components or costings, which can
 * disable approval. Without that access, the fragment shows an older layout with a self-service
 * link chosen from the default country.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text;
using MyPay.AndroidApp.Controls.TimeSheet;
using MyPay.Core;
using MyPay.Core.ServiceAccessLayer;
using API = MyPay.Core.ServiceAccessLayer.API;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Common.Model.LeaveRequest;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// Implements the toolbar menu-click listener so that the notify action added in
    /// SetupMenuForToolbar reaches OnMenuItemClick.
    /// </summary>
    public class ApproveTimeSheetFragment : BaseFragment, AndroidX.AppCompat.Widget.Toolbar.IOnMenuItemClickListener
    {
        private LinearLayout _layoutOldApproveTimesheet;
        private LinearLayout _layoutMainApproveTimesheet;
        private LinearLayout _layoutAprroveTimesheetBlank;
        private LinearLayout _layoutAprroveButton;
        private LinearLayout _warningMessage;
        private TextView _warningMessageText;
        private TextView _txtLinkApproveMyPay;
        private TextView _txtSelectPayGroupApprove;
        private TextView _txtSelectPayrunAprrove;
        private ListView _lvApproveTimesheet;
        private Button _btnApproveTimesheet;
        private ApproveTimesheetListAdapter _adapterApproveTimesheet;
        /// <summary>
        /// Rows of the loaded summary, sorted by status and then trimmed name; list view positions
        /// index straight into this list.
        /// </summary>
        private IList<Row> _listApproveTimesheet;

        /// <summary>
        /// Map from the name of an inactive or deleted pay component to the names of employees
        /// whose rows use it; rebuilt on every CheckInactive call.
        /// </summary>
        private Dictionary<string, HashSet<string>> _inactivePayComponents;
        /// <summary>
        /// Map from an inactive costing leaf name to employee names, built like
        /// _inactivePayComponents.
        /// </summary>
        private Dictionary<string, HashSet<string>> _inactiveCostBoxes;
        /// <summary>
        /// Runs of the currently selected pay group, in the order the service returned them.
        /// </summary>
        private List<OnlinePayRunInfo> _onlinePayRuns = new List<OnlinePayRunInfo>();
        /// <summary>
        /// Runs of the selected group grouped by status, each group led by a header entry that
        /// carries only a Status; rebuilt by SortListPayRun.
        /// </summary>
        private IList<OnlinePayRunInfo> _onlinePayRunsOrderedByStatus = new List<OnlinePayRunInfo>();

        /// <summary>
        /// Pay groups in first-appearance order; PositionPayGroupSelect is an index into this list.
        /// </summary>
        private IList<PayGroup> _listApprovePayGroup = new List<PayGroup>();
        /// <summary>
        /// Keyed by the same PayGroup instances stored in _listApprovePayGroup, so a lookup with an
        /// element of that list finds its runs.
        /// </summary>
        private Dictionary<PayGroup, IList<OnlinePayRunInfo>> _dictionaryPayRunByGroup = new Dictionary<PayGroup, IList<OnlinePayRunInfo>>();

        /// <summary>
        /// Static, so both positions are shared by every instance and outlive the fragment view.
        /// The default is 1 because index 0 of _onlinePayRunsOrderedByStatus is always a status
        /// header.
        /// </summary>
        public static int PositionPayRunSelect { get; set; } = 1;
        public static int PositionPayGroupSelect { get; set; }
        private string _payrunId;
        private string _payrunStatus;
        private string _paygroupId;
        private string _companyCode;
        /// <summary>
        /// Set to true when a select dialog's OK is pressed. It makes a group change reset the run
        /// position to 1 and makes a run change reload the timesheets.
        /// </summary>
        private bool _isShowDialog = false;
        /// <summary>
        /// True when approval must stay disabled whatever rows are checked; set by
        /// GetListTimesheetApprove.
        /// </summary>
        private bool _allApprovedOrLocked = false;

        private IMenu _actionBarMenu = null;

        public ApproveTimeSheetFragment()
        {
            this.Title = "APPROVE TIMESHEET";
        }

        /// <summary>
        /// The notify menu is set up again on every resume, and only for users with new-timesheet
        /// access.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (this.MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                SetupMenuForToolbar(Resource.Menu.timesheet_notifyFromApproveTimesheetFragmnet_menu);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (this.MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                inflater.Inflate(Resource.Menu.timesheet_notifyFromApproveTimesheetFragmnet_menu, menu);
            }
        }

        /// <summary>
        /// Keeps the toolbar's menu and registers this fragment as its click listener, so the
        /// notify item is handled by OnMenuItemClick.
        /// </summary>
        protected override void SetupMenuForToolbar(int? resId)
        {
            base.SetupMenuForToolbar(resId);
            if (this.MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                _actionBarMenu = MyPaySupportActionBar.Menu;
                MyPaySupportActionBar.SetOnMenuItemClickListener(this);
            }
        }

        /// <summary>
        /// Only the notify item is handled here, and it only opens a confirmation; any other item
        /// goes to the base OnOptionsItemSelected.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_notifyTimesheet)
            {
                ShowConfirmNotifyDialog("Are you sure you want to notify employees to enter their timesheets?");
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Binds the view fields and hooks the approve button and list item clicks; every later
        /// callback relies on these fields, so this must run before any request is started.
        /// </summary>
        private void InitView(View view)
        {
            _warningMessage = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutWarning);
            _warningMessageText = view.FindViewById<TextView>(Resource.Id.textViewWarningMessage);
            _layoutMainApproveTimesheet = view.FindViewById<LinearLayout>(Resource.Id.layoutMainApproveTimesheet);
            _layoutOldApproveTimesheet = view.FindViewById<LinearLayout>(Resource.Id.layoutOldApproveTimesheet);
            _layoutAprroveTimesheetBlank = view.FindViewById<LinearLayout>(Resource.Id.linearlayoutBlank);
            _layoutAprroveButton = view.FindViewById<LinearLayout>(Resource.Id.buttonLayout);
            _txtSelectPayGroupApprove = view.FindViewById<TextView>(Resource.Id.edittextSelectPayGroupApprove);
            _txtSelectPayrunAprrove = view.FindViewById<TextView>(Resource.Id.edittextSelectPayrunApprove);
            _lvApproveTimesheet = view.FindViewById<ListView>(Resource.Id.lvTimesheet);
            _btnApproveTimesheet = view.FindViewById<Button>(Resource.Id.btnApproveTimesheet);
            _txtLinkApproveMyPay = view.FindViewById<TextView>(Resource.Id.txtLinkApproveMyPay);

            _btnApproveTimesheet.Click += OnClickApproveTimesheet;
            _lvApproveTimesheet.ItemClick += OnApproveTimesheetItemClick;
        }

        /// <summary>
        /// The layout is inflated with a null parent and returned once the fields are bound, which
        /// happens before either request below can call back.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ApproveTimesheet_Layout, null);

            base.OnCreateView(inflater, container, savedInstanceState);
            
            InitView(view);

            if (this.MyPayApplication.MyPayAccessInfo.HasAccessToNewTimesheets)
            {
                _layoutMainApproveTimesheet.Visibility = ViewStates.Visible;
                _layoutOldApproveTimesheet.Visibility = ViewStates.Gone;

                // The progress dialog stays up through the whole callback chain and is hidden by
                // whichever step ends it.
                ShowProgressDialog("Loading data...");
                API.TimeSheet.GetManagerOnlinePayRuns(GetListPayRun, GetListPayRunFailure);
            }
            else
            {
                _layoutMainApproveTimesheet.Visibility = ViewStates.Gone;
                _layoutOldApproveTimesheet.Visibility = ViewStates.Visible;

                // The older path starts no progress dialog, though GetCountryDataSuccess still
                // hides one.
                MyPay.Core.API.PublicHolidays.GetCountries(GetCountryDataSuccess, HandleException);
            }

            return view;
        }

        /// <summary>
        /// Checks every country; the link text is replaced only when New Zealand or Australia is
        /// flagged as default, otherwise the layout's own text stays. LinkMovementMethod is set in
        /// all cases so an anchor in the text can be tapped.
        /// </summary>
        private void GetCountryDataSuccess(IList<CountryInfo> countries)
        {
            if (countries.IsNotNullValue())
            {
                foreach (var country in countries)
                {
                    if (country.Name.Equals("New Zealand") && country.Default)
                    {
                        _txtLinkApproveMyPay.TextFormatted = Html.FromHtml("<a href =\"http://www.vendor-nz.example/Payroll-Software-HRIS/Employee-Self-Service\">http://www.vendor-nz.example</a>");
                    }
                    else if (country.Name.Equals("Australia") && country.Default)
                    {
                        _txtLinkApproveMyPay.TextFormatted = Html.FromHtml("<a href =\"http://www.vendor-au.example/Payroll-Software-HRIS/Employee-Self-Service\">http://www.vendor-au.example</a>");
                    }
                }
            }
            _txtLinkApproveMyPay.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            
            HideProgressDialog();
        }

        /// <summary>
        /// Entry point of the load chain. Within any pay group that has an unlocked "In Progress"
        /// run, its "Pending" runs are hidden. Example: group A with run 10 In Progress and
        /// unlocked plus run 11 Pending, and group B with run 12 Pending, leaves runs 10 and 12.
        /// </summary>
        protected void GetListPayRun(IList<OnlinePayRunInfo> listOnlinePayRun)
        {
            if (listOnlinePayRun.IsNotNullValue() && listOnlinePayRun.Count > 0)
            {
                IList<OnlinePayRunInfo> payRunsToShow = listOnlinePayRun;
                IList<string> dontIncludePending = listOnlinePayRun.Where(x =>x.Status.Equals("In Progress") && !x.Locked).Select(x => x.PayGroupId).Distinct().ToList();
                if (dontIncludePending.Count > 0) {
                    payRunsToShow = listOnlinePayRun.Where(x => !x.Status.Equals("Pending") || !dontIncludePending.Contains(x.PayGroupId)).ToList();
                }                

                // The selector click handlers are attached only once at least one run exists, so
                // with no runs the selectors stay inactive.
                _txtSelectPayGroupApprove.Click += OnClickSelectPayGroup;
                _txtSelectPayrunAprrove.Click += OnClickSelectPayRun;

                GetListPayGroup(payRunsToShow);
                // The list holds at least one run at this point, so there is at least one group.
                // The first group comes from the order of the first appearance of each PayGroupId
                // in the filtered list.
                var firstGroup = _dictionaryPayRunByGroup.First();
                _onlinePayRuns = new List<OnlinePayRunInfo>(firstGroup.Value);
                // The initial run is the one with the latest period end in the first group.
                var firstPayRun = _onlinePayRuns.OrderByDescending(x => x.PeriodEndDate).First();

                // Both positions still at their defaults means no earlier choice is stored;
                // otherwise the stored positions are applied through UpdateUISelectPayGroup, which
                // with _isShowDialog false keeps the run position and does not reload.
                if (PositionPayRunSelect == 1 && PositionPayGroupSelect == 0)
                {
                    _txtSelectPayGroupApprove.Text = string.Format("Pay Group: {0}", firstGroup.Key.PayGroupName);                    
                    _txtSelectPayrunAprrove.Text = string.Format("PE {0}, Pay Run {1}", firstPayRun.PeriodEndDate.ToString("d MMM yyyy"), firstPayRun.Id);

                    //Set init value
                    _payrunId = firstPayRun.Id;
                    _payrunStatus = firstPayRun.Status;
                    _paygroupId = firstPayRun.PayGroupId;
                }
                else
                {
                    UpdateUISelectPayGroup();
                }

                // The summary request needs the company code from the user info, so the timesheets
                // are only loaded in GetUserInfo.
                API.TimeSheet.GetUserInfo(MyPay.Core.API.ApiRequest.Username, GetUserInfo, GetListPayRunFailure);
            }
            else
            {
                ShowBlankPage(true);
                HideProgressDialog();
            }
        }

        /// <summary>
        /// Each distinct PayGroupId, in the order it first appears, becomes a new PayGroup named
        /// after its first run; its runs keep their input order. Entries are appended, so both
        /// collections grow with each call.
        /// </summary>
        private void GetListPayGroup(IList<OnlinePayRunInfo> listOnlinePayRun)
        {
            foreach (IGrouping<string, OnlinePayRunInfo> payRunGroup in listOnlinePayRun.GroupBy(payrun => payrun.PayGroupId).ToList())
            {
                PayGroup payGroup = new PayGroup 
                {
                    PayGroupId = payRunGroup.First().PayGroupId,
                    PayGroupName = payRunGroup.First().PayGroup
                };
                IList<OnlinePayRunInfo> onlinePayRunByPayGroup = new List<OnlinePayRunInfo>();
                foreach (OnlinePayRunInfo onlinePayRun in payRunGroup) onlinePayRunByPayGroup.Add(onlinePayRun);
                _dictionaryPayRunByGroup.Add(payGroup, onlinePayRunByPayGroup);
                _listApprovePayGroup.Add(payGroup);
            }
        }

        /// <summary>
        /// Adds nothing when no run has the status; otherwise adds a header entry carrying only
        /// that status, then its runs with the newest period end first.
        /// </summary>
        private void AppendPayRunsToOrderedList(string status)
        {
            var payRuns = _onlinePayRuns.Where(x => x.Status.Equals(status)).OrderByDescending(x => x.PeriodEndDate).ToList();
            if (payRuns.Any())
            {
                _onlinePayRunsOrderedByStatus.Add(new OnlinePayRunInfo() { Status = status });
                payRuns.ForEach(x => _onlinePayRunsOrderedByStatus.Add(x));
            }
        }

        /// <summary>
        /// The order is Pending, In Progress, Finalised, Closed, and runs with any other status are
        /// left out. Example: runs 5 Pending and 6 and 7 Closed, with 7 ending later, give [Pending
        /// header, 5, Closed header, 7, 6].
        /// </summary>
        private void SortListPayRun()
        {
            _onlinePayRunsOrderedByStatus.Clear();
            AppendPayRunsToOrderedList("Pending");
            AppendPayRunsToOrderedList("In Progress");
            AppendPayRunsToOrderedList("Finalised");
            AppendPayRunsToOrderedList("Closed");
        }

        #region Select Pay Run & Pay Group

        /// <summary>
        /// The label gets text only once a selection has been shown, so the dialog cannot open
        /// before the data has loaded.
        /// </summary>
        private void OnClickSelectPayGroup(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_txtSelectPayGroupApprove.Text))
            {
                ShowDialogForSelect("PayGroup");
            }
        }

        /// <summary>
        /// The ordered list is rebuilt first so that dialog positions match the current group's
        /// runs.
        /// </summary>
        private void OnClickSelectPayRun(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_txtSelectPayrunAprrove.Text))
            {
                SortListPayRun();
                ShowDialogForSelect("PayRunApprove");
            }
        }

        /// <summary>
        /// Both choices share one dialog layout; only the pay-group dialog replaces the title.
        /// </summary>
        private void ShowDialogForSelect(string typeSelect)
        {
            View alertLayout = this.Activity.LayoutInflater.Inflate(Resource.Layout.ApproveTimesheet_Select_PayRun_Dialog, null);

            var titleDialog = alertLayout.FindViewById<TextView>(Resource.Id.textViewTitleDialog);

            if (!typeSelect.Equals("PayRunApprove"))
            {
                titleDialog.Text = "Select Pay Group";
            }

            var btnCancelDialog = alertLayout.FindViewById<Button>(Resource.Id.buttonCancelDialog);
            var btnOkDialog = alertLayout.FindViewById<Button>(Resource.Id.buttonOkDialog);
            var lvPayRun = alertLayout.FindViewById<ListView>(Resource.Id.lvPayRun);

            CreateAdapter(typeSelect, lvPayRun);
            CreateViewDialog(alertLayout, btnCancelDialog, btnOkDialog, typeSelect);
        }

        /// <summary>
        /// The highlighted row is the index of the current run or group. It is -1 when nothing
        /// matches, since FirstOrDefault then gives null and neither list holds null entries.
        /// </summary>
        private void CreateAdapter(string typeSelect, ListView lvPayRun)
        {
            if (typeSelect.Equals("PayRunApprove"))
            {
                var positionSelected = _onlinePayRunsOrderedByStatus.IndexOf(_onlinePayRunsOrderedByStatus.FirstOrDefault(payrun => payrun.Id == _payrunId));
                PayRunListAdapter payRunListAdapter = new PayRunListAdapter(this.Activity, _onlinePayRunsOrderedByStatus, positionSelected, typeSelect);
                lvPayRun.Adapter = payRunListAdapter;
            }
            else
            {
                var positionSelected = _listApprovePayGroup.IndexOf(_listApprovePayGroup.FirstOrDefault(payGroup => payGroup.PayGroupId == _paygroupId));
                PayGroupListAdapter payGroupListAdapter = new PayGroupListAdapter(this.Activity, _listApprovePayGroup, positionSelected);
                lvPayRun.Adapter = payGroupListAdapter;
            }
        }

        /// <summary>
        /// The theme depends on the platform level. The dialog is not cancelable, so only its two
        /// buttons close it.
        /// </summary>
        private void CreateViewDialog(View alertLayout, Button btnCancelDialog, Button btnOkDialog, string typeSelect)
        {
            AlertDialog.Builder dialogBuilder;

            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                dialogBuilder = new AlertDialog.Builder(this.Activity, Resource.Style.MyDialogTheme);
            }
            else
            {
                dialogBuilder = new AlertDialog.Builder(this.Activity, Resource.Style.MyPayMobileDialogTheme);
            }

            dialogBuilder.SetView(alertLayout);
            dialogBuilder.SetCancelable(false);
            var dialogPayRun = dialogBuilder.Create();

            InitEventButtonInDialog(dialogPayRun, btnCancelDialog, btnOkDialog, typeSelect);
        }

        /// <summary>
        /// OK applies whatever the static positions hold when it is pressed; this method never sets
        /// them itself.
        /// </summary>
        private void InitEventButtonInDialog(AlertDialog dialogPayRun, Button btnCancelDialog, Button btnOkDialog, string typeSelect)
        {
            btnCancelDialog.Click += delegate (object obj, EventArgs ev)
            {
                _isShowDialog = false;
                dialogPayRun.Dismiss();
            };

            btnOkDialog.Click += delegate (object obj, EventArgs ev)
            {
                _isShowDialog = true;
                if (typeSelect.Equals("PayRunApprove"))
                {
                    UpdateUISelectPayRun();

                }
                else
                {
                    UpdateUISelectPayGroup();
                }
                dialogPayRun.Dismiss();
            };
            dialogPayRun.Show();
        }

        /// <summary>
        /// PositionPayGroupSelect must be a valid index into _listApprovePayGroup, or the indexer
        /// throws.
        /// </summary>
        private void UpdateUISelectPayGroup()
        {
            _txtSelectPayGroupApprove.Text = string.Format("Pay Group: {0}", _listApprovePayGroup[PositionPayGroupSelect].PayGroupName);
            _paygroupId = _listApprovePayGroup[PositionPayGroupSelect].PayGroupId;
            UpdateListPayRunByPayGroup();
        }

        /// <summary>
        /// After a dialog choice the run position goes back to 1, the newest run of the first
        /// status present. Otherwise the stored position is kept, which lets a reopened fragment
        /// return to the earlier run.
        /// </summary>
        private void UpdateListPayRunByPayGroup()
        {
            if (_isShowDialog)
            {
                PositionPayRunSelect = 1;
            }

            _onlinePayRuns.Clear();
            _onlinePayRuns = new List<OnlinePayRunInfo>(_dictionaryPayRunByGroup[_listApprovePayGroup[PositionPayGroupSelect]]);
            
            SortListPayRun();
            UpdateUISelectPayRun();
        }

        /// <summary>
        /// Position 0 is the first status header and is ignored. Timesheets are reloaded only after
        /// a dialog choice, because the initial load goes through GetUserInfo instead.
        /// </summary>
        private void UpdateUISelectPayRun()
        {
            if (PositionPayRunSelect != 0)
            {
                _txtSelectPayrunAprrove.Text = string.Format("PE {0}, Pay Run {1}", _onlinePayRunsOrderedByStatus[PositionPayRunSelect].PeriodEndDate.ToString("d MMM yyyy"), _onlinePayRunsOrderedByStatus[PositionPayRunSelect].Id);
                _payrunId = _onlinePayRunsOrderedByStatus[PositionPayRunSelect].Id.ToString();
                _payrunStatus = _onlinePayRunsOrderedByStatus[PositionPayRunSelect].Status;
                if (_isShowDialog)
                {
                    UpdateListTimesheetByPayRun();
                }
            }
        }

        #endregion

        /// <summary>
        /// Shared failure handler for the load chain. Results containing "Not Found" or "Internal
        /// Error" show no error, only the blank page; every failure hides progress and returns
        /// true.
        /// </summary>
        public bool GetListPayRunFailure(Exception ex, string result)
        {
            HideProgressDialog();

            if (!result.Contains("Not Found") && !result.Contains("Internal Error"))
            {
                BaseActivity.HandleException(ex, result);
            }
            
            ShowBlankPage(true);
            return true;
        }

        /// <summary>
        /// The company code is kept for later summary requests, including the reload after an
        /// approval; _payrunId must parse as an integer.
        /// </summary>
        private void GetUserInfo(UserInfo userInfo)
        {
            if (userInfo.IsNotNullValue())
            {
                _companyCode = userInfo.CompanyCode;
                API.TimeSheet.GetReporteeTimesheetSummary(int.Parse(_payrunId), _companyCode, GetListTimesheetApprove, GetListPayRunFailure);
            }
            else
            {
                ShowBlankPage(true);
                HideProgressDialog();
            }
        }

        /// <summary>
        /// A null result or one without rows shows the blank page. Progress is hidden in every
        /// case, which ends the load chain.
        /// </summary>
        protected void GetListTimesheetApprove(ReporteeTimesheet reporteeTimesheetData)
        {
            if (reporteeTimesheetData.IsNotNullValue())
            {
                if (reporteeTimesheetData.Rows.IsNotNullValue() && reporteeTimesheetData.Rows.Count > 0)
                {
                    _listApproveTimesheet = new List<Row>(reporteeTimesheetData.Rows.OrderBy(timesheet => timesheet.Status).ThenBy(timesheet => timesheet.Name.Trim()).ToList());

                    // A new adapter starts with nothing checked, so the button goes back to the
                    // approve-all mode.
                    _btnApproveTimesheet.Text = "Approve All";
                    // Approval is blocked when every row is daily-approved or the selected run is
                    // locked. This uses First, so _payrunId must exist in _onlinePayRuns.
                    _allApprovedOrLocked = _listApproveTimesheet.All(timesheet => timesheet.Status == TimesheetStatus.DailyApproved)
                                          || _onlinePayRuns.First(payrun => payrun.Id == _payrunId).Locked;
                    _layoutAprroveButton.Visibility = ViewStates.Visible;

                    // The adapter reports check changes through CheckBoxChanged, which drives the
                    // button mode.
                    _adapterApproveTimesheet = new ApproveTimesheetListAdapter(this.Activity, _listApproveTimesheet);
                    _adapterApproveTimesheet.CheckBoxChanged += CheckBoxChanged;
                    _lvApproveTimesheet.Adapter = _adapterApproveTimesheet;

                    ShowBlankPage(false);
                    CheckInactive(_listApproveTimesheet);
                }
                else
                {
                    ShowBlankPage(true);
                }
            }
            else
            {
                ShowBlankPage(true);
            }

            HideProgressDialog();
        }

        /// <summary>
        /// Rebuilds both warning maps from the given rows, then starts from a hidden warning and
        /// the button enabled unless _allApprovedOrLocked. Only one warning shows: inactive pay
        /// components win over inactive costings, and either disables the button.
        /// </summary>
        private void CheckInactive(IList<Row> approveTimesheetRows) {
            _inactivePayComponents = new Dictionary<string, HashSet<string>>();
            _inactiveCostBoxes = new Dictionary<string, HashSet<string>>();

            foreach (var approveTimesheetRow in approveTimesheetRows)
            {
                AddInvalidComponentsForWarning(approveTimesheetRow);
                AddInvalidCostBoxesForWarning(approveTimesheetRow);
            }

            _warningMessageText.Text = string.Empty;
            _warningMessage.Visibility = ViewStates.Gone;
            _btnApproveTimesheet.Enabled = !_allApprovedOrLocked;

            if (_inactivePayComponents.Any())
            {
                string warningMessage = "The following type of pay(s) are not available at the moment. Please ask your reportee(s) to remove the row(s) and save/submit: " + MessageHelper.CreateInactiveWarningMessage(_inactivePayComponents);
                _warningMessageText.Text = warningMessage;
                _warningMessage.Visibility = ViewStates.Visible;
                _btnApproveTimesheet.Enabled = false;
            }
            else if (_inactiveCostBoxes.Any())
            {
                string warningMessage = "The following costing(s) are not available at the moment. Please ask your reportee(s) to remove/edit the row(s) and save/submit: " + MessageHelper.CreateInactiveWarningMessage(_inactiveCostBoxes);
                _warningMessageText.Text = warningMessage;
                _warningMessage.Visibility = ViewStates.Visible;
                _btnApproveTimesheet.Enabled = false;
            }
        }

        /// <summary>
        /// Counts only rows flagged with an inactive, non-empty cost box for which
        /// MessageHelper.GetCostingLeafName reports success with the "&gt;&gt;" separator; its out
        /// value becomes the key.
        /// </summary>
        private void AddInvalidCostBoxesForWarning(Row row)
        {
            var costBox = row.CostBox;
            string leafName;
            if (row.InactiveCostBox && !string.IsNullOrEmpty(costBox) && MessageHelper.GetCostingLeafName(costBox, ">>", out leafName))
            {
                AddInvalidToDictionary(ref _inactiveCostBoxes, leafName, row.Name);
            }
        }

        /// <summary>
        /// Each cell whose header is inactive or deleted adds that header's name with the row's
        /// employee name.
        /// </summary>
        private void AddInvalidComponentsForWarning(Row row)
        {
            foreach (Leavecell pgcpCell in row.PgcpInfo.PGCPCells)
            {
                if (pgcpCell.Header.InactiveOrDeleted)
                {
                    AddInvalidToDictionary(ref _inactivePayComponents, pgcpCell.Header.Name, row.Name);
                }
            }
        }

        /// <summary>
        /// Creates the set on first use of a key. Two rows with the same name and component leave
        /// one name under that key.
        /// </summary>
        private void AddInvalidToDictionary(ref Dictionary<string, HashSet<string>> dictionary, string key, string value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, new HashSet<string>());
            }

            if (!dictionary[key].Contains(value))
            {
                dictionary[key].Add(value);
            }
        }

        /// <summary>
        /// Switches between the blank layout and the approve button layout; the list view itself is
        /// left as it is.
        /// </summary>
        private void ShowBlankPage(bool isShow)
        {
            if (isShow)
            {
                _layoutAprroveTimesheetBlank.Visibility = ViewStates.Visible;
                _layoutAprroveButton.Visibility = ViewStates.Gone;
            }
            else
            {
                _layoutAprroveTimesheetBlank.Visibility = ViewStates.Gone;
                _layoutAprroveButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Reloads the summary for the newly chosen run; GetListTimesheetApprove hides the progress
        /// dialog again.
        /// </summary>
        private void UpdateListTimesheetByPayRun()
        {
            ShowProgressDialog("Loading data...");
            API.TimeSheet.GetReporteeTimesheetSummary(int.Parse(_payrunId), _companyCode, GetListTimesheetApprove, GetListPayRunFailure);
        }

        /// <summary>
        /// e.Position indexes _listApproveTimesheet because the adapter was built from that list.
        /// The detail view gets the selected run's lock flag and opens only when the host is a
        /// HomeActivity.
        /// </summary>
        private void OnApproveTimesheetItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var clickTimesheet = _listApproveTimesheet[e.Position];
            var thisHomeActivity = this.Context as HomeActivity;
            if (thisHomeActivity.IsNotNullValue())
            {
                thisHomeActivity.ShowApproveTimesheetDetailFragment(_payrunId, _payrunStatus, _onlinePayRuns.FirstOrDefault(payrun => payrun.Id == _payrunId).Locked, clickTimesheet);
            }
        }

        /// <summary>
        /// Called by the adapter with the checked rows. While approval is blocked nothing changes,
        /// so the button stays in approve-all mode and disabled.
        /// </summary>
        public void CheckBoxChanged(IList<Row> approveTimesheetChecked)
        {
            if (_allApprovedOrLocked) return;

            // Clearing every check goes back to approve-all mode and checks all rows again for
            // inactive items.
            if (approveTimesheetChecked.Count == 0)
            {
                _btnApproveTimesheet.Text = "Approve All";
                CheckInactive(_listApproveTimesheet);
                return;
            }

            // Each checked row is widened to every row of the same EmployeeId. Example: checking
            // one of an employee's two rows checks both rows for inactive items.
            _btnApproveTimesheet.Text = "Approve Selected";
            var allEmployeeSelected = (approveTimesheetChecked
                                                         .SelectMany(checkedRow => _listApproveTimesheet, (checkedRow, row) => new { checkedRow, row })
                                                         .Where(pair => pair.checkedRow.EmployeeId == pair.row.EmployeeId)
                                                         .Select(pair => pair.row))
                                                         .Distinct()
                                                         .ToList();

            CheckInactive(allEmployeeSelected);
        }

        /// <summary>
        /// The mode comes from the button text set in GetListTimesheetApprove and CheckBoxChanged.
        /// In both modes an analytics event is sent and the request model is built before the user
        /// confirms.
        /// </summary>
        private void OnClickApproveTimesheet(object sender, EventArgs e)
        {
            Button thisButton = sender as Button;

            var approveTimesheetModel = new ApproveTimesheetModel();
            approveTimesheetModel.DailyTimesheet.EmployeeDailyTimesheetValues = new List<DailyTimesheetInfo>();

            if (thisButton.Text.Equals("Approve All"))
            {
                this.BaseActivity.SendGAEvent(new MyPay.Core.BusinessLayer.GoogleAnalytics.GAEvent() { Action = MyPay.Core.BusinessLayer.GoogleAnalytics.GAEventAction.ApproveAllTimesheets, Category = MyPay.Core.BusinessLayer.GoogleAnalytics.GAEventCategory.ApproveTimesheet, Label = "Approve All Timesheets" });

                foreach (Row approveTimesheet in _listApproveTimesheet)
                {
                    CheckNotSubmitTimesheet(approveTimesheetModel, approveTimesheet);
                }

                ShowWarningDialog(approveTimesheetModel, "Approve All", "Are you sure you want to approve all timesheet(s)?");
            }
            else
            {
                this.BaseActivity.SendGAEvent(new MyPay.Core.BusinessLayer.GoogleAnalytics.GAEvent() { Action = MyPay.Core.BusinessLayer.GoogleAnalytics.GAEventAction.ApproveTimsheet, Category = MyPay.Core.BusinessLayer.GoogleAnalytics.GAEventCategory.ApproveTimesheet, Label = "Approve Timesheet" });

                foreach (Row approveTimesheet in _adapterApproveTimesheet.GetSelectedApproveTimesheet())
                {
                    CheckNotSubmitTimesheet(approveTimesheetModel, approveTimesheet);
                }

                ShowWarningDialog(approveTimesheetModel, "Approve", "Are you sure you want to approve this timesheet?");
            }
        }

        /// <summary>
        /// Each row adds its employee code, so an employee with several rows adds the code once per
        /// row.
        /// </summary>
        private void CheckNotSubmitTimesheet(ApproveTimesheetModel approveTimesheetModel, Row approveTimesheet)
        {
            approveTimesheetModel.EmployeeCodes.Add(approveTimesheet.EmployeeCode);

            // Only draft rows contribute their unsubmitted daily values. Those values are sent
            // together with the approval.
            if (approveTimesheet.Status == TimesheetStatus.Draft
                && approveTimesheet.UnsubmittedTimesheetValues.IsNotNullValue()
                && approveTimesheet.UnsubmittedTimesheetValues.Count > 0)
            {
                foreach (DailyTimesheetInfo unsubmittedTimesheetValue in approveTimesheet.UnsubmittedTimesheetValues)
                {
                    approveTimesheetModel.DailyTimesheet.EmployeeDailyTimesheetValues.Add(unsubmittedTimesheetValue);
                }
            }
        }

        /// <summary>
        /// Confirming sends the request; cancel does nothing. typeApprove is the label of the
        /// confirm button.
        /// </summary>
        private void ShowWarningDialog(ApproveTimesheetModel approveTimesheetModel, string typeApprove, string message)
        {
            BaseActivity.ShowPrompt("Warning", message,
                                          (sender, args) =>
                                          {
                                              ApproveTimesheet(approveTimesheetModel);
                                          },
                                          (sender, args) =>
                                          {
                                              return;
                                          }, typeApprove, "Cancel");
        }

        /// <summary>
        /// Failures go to NotifyTimesheetFailure, which hides progress and may show an error but
        /// leaves the list on screen.
        /// </summary>
        private void ApproveTimesheet(ApproveTimesheetModel approveTimesheetModel)
        {
            ShowProgressDialog("Loading data...");

            API.TimeSheet.ApproveTimesheet(int.Parse(_payrunId), approveTimesheetModel, AprroveTimesheetSuccess, NotifyTimesheetFailure);
        }

        /// <summary>
        /// The progress dialog stays up until the summary reload completes in
        /// GetListTimesheetApprove, which rebuilds the list and checks.
        /// </summary>
        private void AprroveTimesheetSuccess(string result)
        {
            Toast.MakeText(Context, "Timesheet has been approved.", ToastLength.Short).Show();
            API.TimeSheet.GetReporteeTimesheetSummary(int.Parse(_payrunId), _companyCode, GetListTimesheetApprove, GetListPayRunFailure);
        }

        #region Notify employees timesheet

        /// <summary>
        /// The analytics event is sent as soon as the dialog opens, whether or not the user
        /// confirms.
        /// </summary>
        private void ShowConfirmNotifyDialog(string message)
        {
            this.BaseActivity.SendGAEvent(new MyPay.Core.BusinessLayer.GoogleAnalytics.GAEvent() { Action = MyPay.Core.BusinessLayer.GoogleAnalytics.GAEventAction.SendEmailNotifyTimesheets, Category = MyPay.Core.BusinessLayer.GoogleAnalytics.GAEventCategory.ApproveTimesheet, Label = "Send Email To Notify Timesheets" });

            BaseActivity.ShowPrompt("Warning", message,
                                          (sender, args) =>
                                          {
                                              // Nothing is sent while no pay run is loaded.
                                              if (_payrunId != null)
                                              {
                                                  NotifyEmployeesTimesheet((int.Parse(_payrunId)));
                                              }
                                          },
                                          (sender, args) =>
                                          {
                                              return;
                                          }, "Yes", "No");
        }

        /// <summary>
        /// Sends the notify request for the given run id and shows progress until either callback
        /// hides it.
        /// </summary>
        private void NotifyEmployeesTimesheet(int payrunId)
        {
            ShowProgressDialog("Loading data...");

            API.TimeSheet.NotifyEmployeesTimesheet(payrunId, NotifyTimesheetSuccess, NotifyTimesheetFailure);
        }

        /// <summary>
        /// Same filtering as GetListPayRunFailure, but without the blank page, so the current list
        /// stays visible.
        /// </summary>
        private bool NotifyTimesheetFailure(Exception ex, string result)
        {
            HideProgressDialog();

            if (!result.Contains("Not Found") && !result.Contains("Internal Error"))
            {
                BaseActivity.HandleException(ex, result);
            }
            return true;
        }

        private void NotifyTimesheetSuccess(string result)
        {
            HideProgressDialog();
            Toast.MakeText(Context, "Employees have been notified.", ToastLength.Short).Show();
        }
        #endregion
    }
}
