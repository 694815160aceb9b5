/*
 * Shows one status bucket of leave requests (pending, approved or withdrawn) in an expandable
 * list, either for the user's own leave or for a manager's reportees, and lets a manager approve
 * or withdraw pending ones. A static factory filters and sorts the requests into a position-keyed
 * dictionary that travels through the fragment's arguments. OnCreateView reads that dictionary
 * back, records each employee's leave dates in shared static maps, and binds an adapter whose
 * checkbox changes switch between the approve-all toolbar and the approve/withdraw toolbar.
 * Approvals pass a negative-balance check and confirmation dialogs before one batch call is sent.
 * On success the analytics event prepared by the click handler is sent and the view moves to an
 * approve-leave fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using MyPay.AndroidApp.Controls.LeaveRequest;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace MyPay.AndroidApp.Fragments
{
    public class LeavePageFragment : BaseFragment
    {
        private View _view;
        private ExpandableListView _listView;
        private LeaveRequestBaseAdapter _adapter;
        /// <summary>
        /// Keys are the positions 0..n-1 given by ConvertToDataSource. Selected requests carry the
        /// same key, so ChangeLeaveRequestStatus and the warning dialog can look up the owning
        /// employee's name and code.
        /// </summary>
        private Dictionary<int, LeaveRequestData> _leaveRequestData;
        private Button _approveAllButton;
        private Button _approveButton;
        private Button _withdrawButton;
        private LinearLayout _buttonToolbar;
        private LinearLayout _approveAllButtonToolbar;
        private bool _isMyLeave;
        private string _leaveRequestStatus;
        /// <summary>
        /// One event object is reused across clicks: each click handler overwrites Action and
        /// Label, and the success callbacks send whatever the last click set.
        /// </summary>
        private GAEvent _gaEvent;

        /// <summary>
        /// These static maps outlive any one fragment and are keyed by employee name. In manager
        /// mode they are never cleared here, so the dates of a name already there are added to its
        /// list, as for two employees of the same name.
        /// </summary>
        public static Dictionary<string, List<string>> PendingLeaveRequests { get; set; } = new Dictionary<string, List<string>>();
        public static Dictionary<string, List<string>> ApprovedLeaveRequests { get; set; } = new Dictionary<string, List<string>>();
        public static Dictionary<string, List<string>> WithdrawnLeaveRequests { get; set; } = new Dictionary<string, List<string>>();

        public LeavePageFragment()
        {
            Title = "APPROVE LEAVE";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _view = inflater.Inflate(Resource.Layout.leave_page, null);

            _listView = _view.FindViewById<ExpandableListView>(Resource.Id.leaveRequestListView);
            _approveAllButton = _view.FindViewById<Button>(Resource.Id.leaveRequestApproveAllButton);
            _buttonToolbar = _view.FindViewById<LinearLayout>(Resource.Id.requestButtonToolbar);
            _approveAllButtonToolbar = _view.FindViewById<LinearLayout>(Resource.Id.requestAllButtonToolbar);
            _approveButton = _buttonToolbar.FindViewById<Button>(Resource.Id.requestApproveButton);
            _withdrawButton = _buttonToolbar.FindViewById<Button>(Resource.Id.requestWithdrawButton);

            // The dictionary comes back from the arguments in the form CreateLeavePageFragment
            // stored. Its lists already hold only requests of this fragment's status.
            _leaveRequestData = (Arguments.GetSerializable("LeaveRequests") as JavaObjectWrapper).Cast<Dictionary<int, LeaveRequestData>>();

            _gaEvent = new GAEvent { Category = GAEventCategory.LeaveRequest };

            // Above IceCreamSandwichMr1 (API 15) means API 16 or later. On older devices layout
            // changes are not animated.
            if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
            {
                var leaveRequestLayout = _view.FindViewById<LinearLayout>(Resource.Id.leaveRequestLinearLayout);
                leaveRequestLayout.LayoutTransition = new Android.Animation.LayoutTransition();
            }

            _isMyLeave = Arguments.GetBoolean("IsMyLeave", false);
            // In manager mode this must be set, because Equals is called on it just below and in
            // ConvertDataShare.
            _leaveRequestStatus = Arguments.GetString("LeaveRequestStatus");

            if (!_isMyLeave)
            {
                // Because the data was filtered to the Pending status at creation, this check is
                // true exactly when any employee has at least one request. The handlers are wired
                // only in manager mode with pending requests, so in every other mode the three
                // buttons do nothing when tapped.
                if (_leaveRequestStatus.Equals(LeaveStatus.Pending.ToString()) && _leaveRequestData.Values.SelectMany(listRequest => listRequest.LeaveRequests, (listRequest, request) => new { listRequest, request }).Where(pair => pair.request.Status.Equals(LeaveStatus.Pending.ToString())).Select(pair => pair.request).ToList().Count > 0)
                {
                    _approveAllButtonToolbar.Visibility = ViewStates.Visible;

                    _approveAllButton.Click += ApproveAllButtonOnClick;
                    _approveButton.Click += ApproveButtonOnClick;
                    _withdrawButton.Click += WithdrawButtonOnClick;
                }
            }

            SetupLeaveRequestListView();

            return _view;
        }

        private void SetupLeaveRequestListView()
        {
            HideProgressDialog();

            // Fills the shared static maps before the adapter is built. In my-leave mode only the
            // first entry is recorded, because of the break. In manager mode every employee with
            // at least one request is recorded.
            foreach (var data in _leaveRequestData.Values)
            {
                if (_isMyLeave)
                {
                    ConvertDataShare(data);
                    break;
                }
                else
                {
                    if (!_isMyLeave && data.LeaveRequests.Count > 0)
                    {
                        ConvertDataShare(data);
                    }
                }
            }

            _adapter = new LeaveRequestBaseAdapter(this.Activity, _leaveRequestData, _isMyLeave, _leaveRequestStatus);
            _listView.SetAdapter(_adapter);

            // Only groups with children are expanded, so an employee whose list filtered down to
            // nothing stays collapsed.
            for (int i = 0; i < _adapter.GroupCount; i++) {
                if (_adapter.GetChildrenCount(i) != 0) {
                    _listView.ExpandGroup(i);
                }
            }

            // Subscribed after binding, so the initial setup does not change the toolbars. From
            // then on, each checkbox change decides which toolbar shows.
            _adapter.CheckBoxChanged += UpdateButtonVisibility;
        }

        /// <summary>
        /// Collects one share string per request into the list for the current status and then
        /// stores it under the employee's name. Since the status is fixed for the fragment, at most
        /// one of the three lists is filled per call. A status outside the three produces no entry
        /// in any map.
        /// </summary>
        public void ConvertDataShare(LeaveRequestData data)
        {
            var pendingForList = new List<string>();
            var approvedForList = new List<string>();
            var withdrawnForList = new List<string>();

            foreach (LeaveRequestInfo itemRequest in data.LeaveRequests)
            {
                if (_leaveRequestStatus.Equals(LeaveStatus.Pending.ToString()))
                {
                    pendingForList.Add(itemRequest.GetLeaveDateShare());
                }
                else if (_leaveRequestStatus.Equals(LeaveStatus.Approved.ToString()))
                {
                    approvedForList.Add(itemRequest.GetLeaveDateShare());
                }
                else if (_leaveRequestStatus.Equals(LeaveStatus.Withdrawn.ToString()))
                {
                    withdrawnForList.Add(itemRequest.GetLeaveDateShare());
                }
            }

            if (_leaveRequestStatus.Equals(LeaveStatus.Pending.ToString()))
            {
                AddDataForListShare(data, pendingForList, PendingLeaveRequests);
            }
            else if (_leaveRequestStatus.Equals(LeaveStatus.Approved.ToString()))
            {
                AddDataForListShare(data, approvedForList, ApprovedLeaveRequests);
            }
            else if (_leaveRequestStatus.Equals(LeaveStatus.Withdrawn.ToString()))
            {
                AddDataForListShare(data, withdrawnForList, WithdrawnLeaveRequests);
            }
        }

        private void AddDataForListShare(LeaveRequestData data, List<string> listValueShare, Dictionary<string, List<string>> dictionaryShare)
        {
            // In my-leave mode the map is emptied first, so it holds only the latest employee's
            // dates.
            if (_isMyLeave)
            {
                dictionaryShare.Clear();
            }

            // TryAdd keeps an existing list. For example, if "A" already maps to ["d1"] and this
            // call brings ["d2"], the entry becomes ["d1", "d2"].
            if (!dictionaryShare.TryAdd(data.EmployeeName, listValueShare))
            {
                dictionaryShare[data.EmployeeName].AddRange(listValueShare);
            }
        }

        public static LeavePageFragment CreateLeavePageFragment(IList<LeaveRequestData> leaveRequestData, string leaveRequestStatus, bool isMyLeave)
        {
            LeavePageFragment fragment = new LeavePageFragment { Arguments = new Bundle() };
            // The dictionary is wrapped in JavaObjectWrapper so that it can be placed in the
            // Bundle as a serializable value.
            fragment.Arguments.PutSerializable("LeaveRequests", new JavaObjectWrapper(ConvertToDataSource(leaveRequestData, leaveRequestStatus)));
            fragment.Arguments.PutString("LeaveRequestStatus", leaveRequestStatus);
            fragment.Arguments.PutBoolean("IsMyLeave", isMyLeave);
            return fragment;
        }

        /// <summary>
        /// Copies each employee's data with its request list narrowed to the given status and
        /// sorted by StartDate. The key is the input position, so for three employees the keys are
        /// 0, 1 and 2. An employee with no matching requests still gets an entry with an empty
        /// list.
        /// </summary>
        public static Dictionary<int, LeaveRequestData> ConvertToDataSource(IList<LeaveRequestData> leaveRequestData, string leaveRequestStatus)
        {
            var result = new Dictionary<int, LeaveRequestData>();

            int i = 0;
            foreach (var data in leaveRequestData)
            {
                result[i] = new LeaveRequestData 
                { 
                    EmployeeCode = data.EmployeeCode, 
                    EmployeeName = data.EmployeeName, 
                    EmployeeId = data.EmployeeId,
                    IsProxyReportee = data.IsProxyReportee, 
                    LeaveRequests = data.LeaveRequests.Where(x => x.Status.Equals(leaveRequestStatus)).OrderBy(x => x.StartDate).ToList() 
                };

                i++;
            }

            return result;
        }

        /// <summary>
        /// Exactly one toolbar is visible after each call: the approve-all bar when nothing is
        /// checked, the approve/withdraw bar otherwise.
        /// </summary>
        public void UpdateButtonVisibility(bool allUnchecked)
        {
            if (allUnchecked)
            {
                _buttonToolbar.Visibility = ViewStates.Gone;
                _approveAllButtonToolbar.Visibility = ViewStates.Visible;
            }
            else
            {
                _approveAllButtonToolbar.Visibility = ViewStates.Gone;
                _buttonToolbar.Visibility = ViewStates.Visible;
            }
        }

        private void ApproveAllButtonOnClick(object sender, EventArgs e)
        {
            HideProgressDialog();

            _gaEvent.Action = GAEventAction.ApproveLeave;
            // The analytics event is only prepared here. It is sent by ApproveSuccess, so a
            // cancelled dialog or a failed call records nothing.
            _gaEvent.Label = _approveAllButton.Text;

            ApproveAll();
        }

        /// <summary>
        /// Overridden with an empty body, so this fragment does nothing at this stop hook.
        /// </summary>
        protected override void RemoveMenuOnStop()
        {

        }

        private void ApproveButtonOnClick(object sender, EventArgs e)
        {
            // The selection is read at click time, so later checkbox changes do not alter what the
            // dialogs will approve.
            var leaveRequestsToApprove = _adapter.GetSelectedLeaveRequests();

            _gaEvent.Action = GAEventAction.ApproveLeave;
            _gaEvent.Label = _approveButton.Text;

            ShowNegativeBalanceWarningDialog(leaveRequestsToApprove);
        }

        /// <summary>
        /// Finds requests whose projected balance, reduced by the leave taken, would drop below
        /// zero. If there are any, a warning is shown whose positive button approves the whole list
        /// passed in, not only the negative ones. If there are none, the list is approved at once,
        /// or the optional callback runs instead; ApproveAll uses that callback to add its own
        /// confirmation.
        /// </summary>
        private void ShowNegativeBalanceWarningDialog(IList<KeyValuePair<int, LeaveRequestInfo>> leaveRequestsToApprove, Action noNegativeBalanceRequest = null)
        {
            var negativeBalanceRequests = leaveRequestsToApprove.Where(x => x.Value.HasProjectedLeaveBalance && x.Value.GetProjectedBalanceReducedByLeaveTaken() < 0).ToList();

            if (negativeBalanceRequests.Count > 0)
            {
                var message = string.Empty;

                if (negativeBalanceRequests.Count == 1)
                {
                    // With a single negative request, the message names that request's leave type
                    // and projected balance.
                    message = $"The leave request would exceed this employee's {negativeBalanceRequests[0].Value.LeaveTypeSummary.Name} balance of {negativeBalanceRequests[0].Value.GetProjectedBalanceDisplayText()}.";
                }
                else
                {
                    // Distinct folds several requests from the same employee into one "Name
                    // (Code)" line.
                    var employees = string.Join("\n", negativeBalanceRequests.Select(x => $"{_leaveRequestData[x.Key].EmployeeName} ({_leaveRequestData[x.Key].EmployeeCode})").Distinct());

                    message = $"Are you sure you want to approve all leave requests? \n\nThe following employee(s) have negative leave balance: \n\n{employees}\nYou may withdraw or approve leave requests for an individual instead.";
                }

                new AlertDialog.Builder(Activity, Resource.Style.CustomAlertDialogStyle)
                    .SetTitle("Warning")
                    .SetMessage(message)
                    .SetNegativeButton(Resources.GetString(Resource.String.cancel).ToUpper(), (sender, e) => { })
                    .SetPositiveButton(negativeBalanceRequests.Count == 1 ? "Approve".ToUpper() : "APPROVE ALL", (sender, e) => ChangeLeaveRequestStatus(leaveRequestsToApprove, LeaveStatus.Approved))
                    .Show();
            }
            else if (noNegativeBalanceRequest == null)
            {
                ChangeLeaveRequestStatus(leaveRequestsToApprove, LeaveStatus.Approved);
            }
            else
            {
                noNegativeBalanceRequest();
            }
        }

        private void WithdrawButtonOnClick(object sender, EventArgs e)
        {
            // As with approve, the selection is captured before the prompt, and "Yes" withdraws
            // exactly these requests.
            var leaveRequestsToWithdraw = _adapter.GetSelectedLeaveRequests();

            _gaEvent.Action = GAEventAction.WithdrawLeave;
            _gaEvent.Label = _withdrawButton.Text;

            BaseActivity.ShowPrompt(
                "Withdraw Leave",
                "Are you sure you would like to withdraw the selected leave requests?",
                (dialog, args) => ChangeLeaveRequestStatus(leaveRequestsToWithdraw, LeaveStatus.Withdrawn), (dialog, args) => { }, "Yes", "No");
        }

        /// <summary>
        /// Turns each (key, request) pair into a MyPayLeaveRequest, using the key to fetch the
        /// employee's data, and stamps the target status on each. The same service call sends both
        /// approvals and withdrawals; only the status on each request and the success callback
        /// differ.
        /// </summary>
        private void ChangeLeaveRequestStatus(IList<KeyValuePair<int, LeaveRequestInfo>> leaveRequests, LeaveStatus status)
        {
            string statusString;
            Action<string> action;
            List<MyPayLeaveRequest> myPayLeaveRequests = new List<MyPayLeaveRequest>();

            foreach (var leaveRequest in leaveRequests)
            {
                myPayLeaveRequests.Add(MyPayLeaveRequest.Create(leaveRequest.Value, _leaveRequestData[leaveRequest.Key]));
            }

            switch (status)
            {
                case LeaveStatus.Approved:
                    statusString = "approve";
                    myPayLeaveRequests.ForEach(x => x.Status = LeaveStatus.Approved.ToString());
                    action = ApproveSuccess;
                    break;
                case LeaveStatus.Withdrawn:
                    statusString = "withdraw";
                    myPayLeaveRequests.ForEach(x => x.Status = LeaveStatus.Withdrawn.ToString());
                    action = WithdrawSuccess;
                    break;
                default:
                    // Any status other than Approved or Withdrawn throws here, before the
                    // empty-list check.
                    throw new NotSupportedException();
            }

            // An empty batch is never sent. The user is told instead, for example "There are no
            // leave requests to approve".
            if (myPayLeaveRequests.Count > 0)
            {
                ShowProgressDialog("Updating...");
                // The progress dialog shown above is hidden by the success callbacks; failures go
                // to HandleException.
                Leave.ApproveLeaveRequests(myPayLeaveRequests, action, HandleException);
            }
            else
            {
                ShowAlertDialog($"There are no leave requests to {statusString}", null);
            }
        }

        private void ApproveSuccess(string result)
        {
            HideProgressDialog();
            ShowToastMessage("Leave request(s) have been approved", null);
            BaseActivity.SendGAEvent(_gaEvent);
            // The data shown here is stale after the change, so a new ApproveLeaveFragment
            // replaces this view.
            ShowFragmentView(new ApproveLeaveFragment(), "APPROVE LEAVE");
        }

        private void WithdrawSuccess(string result)
        {
            HideProgressDialog();
            ShowToastMessage("Leave request(s) have been withdrawn", null);
            BaseActivity.SendGAEvent(_gaEvent);
            // Same flow as ApproveSuccess, but with the withdrawal message; the event sent carries
            // the WithdrawLeave action set by the click handler.
            ShowFragmentView(new ApproveLeaveFragment(), "APPROVE LEAVE");
        }

        /// <summary>
        /// Gathers every pending request across all employees, keeping each one's dictionary key.
        /// The negative-balance check runs first. If any balance would go negative, its warning
        /// replaces the plain confirmation below, and accepting it approves the whole list.
        /// </summary>
        private void ApproveAll()
        {
            var pendingRequestInfoList = new List<KeyValuePair<int, LeaveRequestInfo>>();

            foreach (var data in _leaveRequestData)
            {
                foreach (var requestInfo in data.Value.LeaveRequests)
                {
                    if (requestInfo.Status == LeaveStatus.Pending.ToString())
                    {
                        pendingRequestInfoList.Add(new KeyValuePair<int, LeaveRequestInfo>(data.Key, requestInfo));
                    }
                }
            }

            ShowNegativeBalanceWarningDialog(pendingRequestInfoList, () => ShowApproveAllWarning(pendingRequestInfoList));
        }

        /// <summary>
        /// Shown only when no request would go negative. Unlike the negative-balance warning, it
        /// uses the default dialog style.
        /// </summary>
        private void ShowApproveAllWarning(List<KeyValuePair<int, LeaveRequestInfo>> leaveRequests)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            builder.SetMessage("Approve all leave requests?");
            builder.SetPositiveButton("Approve", (sender, args) => ChangeLeaveRequestStatus(leaveRequests, LeaveStatus.Approved));
            builder.SetNegativeButton(Resource.String.cancel, (sender, args) => { });

            Dialog dialog = builder.Create();
            dialog.Show();
        }
    }
}
