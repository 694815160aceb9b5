/*
 * Builds the screen through a chain of callbacks. OnCreateView restores the request and its flags
 * from Arguments, then the leave types load, then the leave reasons, then the user's details for a
 * new request of their own. ShowLeaveRequest then fills every field and starts the default-amount
 * and projected-balance lookups. Pickers, date dialogs, the amount dialog and the proxy dialog all
 * write into the shared _leaveRequest and redraw only the fields they change. Saving validates,
 * warns when the projected balance would go negative, saves as new or as an update, assigns the
 * approver as proxy where needed, and returns to the matching list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using MyPay.AndroidApp.Controls.LeaveRequest;
using MyPay.AndroidApp.Controls.MyProfile;
using MyPay.AndroidApp.CustomControls;
using MyPay.AndroidApp.Fragments.Dialogs;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Core.BusinessLayer.Model.AssignProxy;
using MyPay.Core.ServiceAccessLayer.API;
using TimeSheetApi = MyPay.Core.ServiceAccessLayer.API.TimeSheet;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// One leave request, new or existing, the user's own or (for a manager) a reportee's: leave
    /// type, dates, amount in the type's unit, reason, status, comment and a photo attachment,
    /// with the balance the type is projected to hold when the leave starts. A manager asking for
    /// leave names an approver, who is made their proxy for the leave's dates. Withdrawn leave is
    /// only shown.
    /// </summary>
    public class LeaveRequestFragment : BaseFragment, Toolbar.IOnMenuItemClickListener,
        LeaveAmountDialogFragment.IHoursDialogListener, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Request code for the storage permission; OnRequestPermissionsResult ignores any other
        /// code.
        /// </summary>
        private const int RequestPermissionReadExternal = 1002;

        private View _view;
        private TextView _leaveTypeText;
        private TextView _startDateText;
        private TextView _endDateText;
        private TextView _amountText;
        private TextView _balanceText;
        private TextView _reasonText;
        private TextView _statusText;
        private TextView _approverText;
        private TextView _attachmentText;
        private EditText _commentEditText;

        private MyPayLeaveRequest _leaveRequest;
        private bool _isMyLeave;
        private bool _isNewLeave;
        private bool _useLeaveReasons;
        private bool _isEditable;
        /// <summary>
        /// The status the request had when it was opened. It decides _isEditable, and PickStatus
        /// offers it next to Withdrawn.
        /// </summary>
        private string _initialStatus;
        private IList<LeaveTypeSummary> _leaveTypes = new List<LeaveTypeSummary>();
        private IList<LeaveReasonsForLeaveType> _leaveReasons = new List<LeaveReasonsForLeaveType>();
        /// <summary>
        /// Null while loading, or when no balance matches the type. In that case the balance row is
        /// hidden and the negative-balance warning in SaveLeaveRequest is skipped.
        /// </summary>
        private AccruedLeave _projectedBalance;

        private bool _needsApprover;
        /// <summary>
        /// Set only from GetUserInfo for a manager's new request of their own; PickApprover looks
        /// up proxies for this person.
        /// </summary>
        private int _personId;
        /// <summary>
        /// Zero means no approver has been chosen yet. Validate requires a nonzero value whenever
        /// _needsApprover is set.
        /// </summary>
        private int _approverPersonId;
        private string _approverName;
        private AssignProxyShowDialog _assignProxyDialog;

        /// <summary>
        /// The index ticked in the open picker, or -1 when nothing is ticked. OnClick applies the
        /// pick only when this is 0 or more.
        /// </summary>
        private int _pickerCheckedItem;
        /// <summary>
        /// Callback of the most recently shown picker. Each ShowPicker call replaces it, so only
        /// one pick can be pending at a time.
        /// </summary>
        private Action<int> _onPicked;

        /// <summary>
        /// The leave reasons are the user's own (the reasons route takes no employee), so they
        /// are offered on the user's own leave only.
        /// </summary>
        public LeaveRequestFragment(MyPayLeaveRequest leaveRequest, bool isMyLeave, bool isNewLeave)
        {
            Title = isNewLeave ? "NEW LEAVE" : "LEAVE REQUEST";
            Arguments = new Bundle();
            // The request is wrapped and stored in Arguments. OnCreateView reads it back from
            // there rather than keeping the object passed to the constructor.
            Arguments.PutSerializable(MyPayArgument.InitialLeaveRequest, new JavaObjectWrapper(leaveRequest));
            Arguments.PutBoolean(MyPayArgument.IsMyLeave, isMyLeave);
            Arguments.PutBoolean(MyPayArgument.IsNewLeave, isNewLeave);
            Arguments.PutBoolean(MyPayArgument.UseLeaveReasons, isMyLeave);
            // The employee-name label is shown only for a reportee's leave, so the user's own
            // leave stores null here.
            Arguments.PutString(MyPayArgument.NameApproveLeave, isMyLeave ? null : leaveRequest.EmployeeName);
            Arguments.PutString(MyPayArgument.LeaveRequestStatus, leaveRequest.Status);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _view = inflater.Inflate(Resource.Layout.leave_request, container, false);

            _leaveRequest = (Arguments.GetSerializable(MyPayArgument.InitialLeaveRequest) as JavaObjectWrapper).Cast<MyPayLeaveRequest>();
            _isMyLeave = Arguments.GetBoolean(MyPayArgument.IsMyLeave);
            _isNewLeave = Arguments.GetBoolean(MyPayArgument.IsNewLeave);
            _useLeaveReasons = Arguments.GetBoolean(MyPayArgument.UseLeaveReasons);
            _initialStatus = Arguments.GetString(MyPayArgument.LeaveRequestStatus);
            // An existing Withdrawn request is read-only; a new request is always editable. The
            // status string is compared with the enum name.
            _isEditable = _isNewLeave || _initialStatus != LeaveStatus.Withdrawn.ToString();

            InitView();

            ShowProgressDialog("Loading data...");
            // Passes 0 for the user's own leave and the reportee's EmployeeId otherwise. The same
            // rule is used for the work-pattern and balance calls.
            Leave.GetAvailableLeaveTypes(LeaveTypesLoaded, HandleException, _isMyLeave ? 0 : _leaveRequest.EmployeeId);

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The save menu is shown and wired up only when the request can change; otherwise the
            // toolbar menu is cleared.
            if (_isEditable)
            {
                SetupMenuForToolbar(Resource.Menu.save_menu);
                MyPaySupportActionBar.SetOnMenuItemClickListener(this);
            }
            else
            {
                SetupMenuForToolbar(null);
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_save)
            {
                SaveLeaveRequest();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void InitView()
        {
            _leaveTypeText = _view.FindViewById<TextView>(Resource.Id.leaveRequestLeaveType);
            _startDateText = _view.FindViewById<TextView>(Resource.Id.leaveRequestStartDate);
            _endDateText = _view.FindViewById<TextView>(Resource.Id.leaveRequestEndDate);
            _amountText = _view.FindViewById<TextView>(Resource.Id.leaveRequestAmount);
            _balanceText = _view.FindViewById<TextView>(Resource.Id.leaveRequestBalance);
            _reasonText = _view.FindViewById<TextView>(Resource.Id.leaveRequestReason);
            _statusText = _view.FindViewById<TextView>(Resource.Id.leaveRequestStatus);
            _approverText = _view.FindViewById<TextView>(Resource.Id.leaveRequestApprover);
            _attachmentText = _view.FindViewById<TextView>(Resource.Id.leaveRequestAttachment);
            _commentEditText = _view.FindViewById<EditText>(Resource.Id.leaveRequestComment);

            if (!_isMyLeave)
            {
                var employeeNameText = _view.FindViewById<TextView>(Resource.Id.leaveRequestEmployeeName);
                employeeNameText.Text = Arguments.GetString(MyPayArgument.NameApproveLeave);
                employeeNameText.Visibility = ViewStates.Visible;
            }

            // Disabled views take no clicks, and each picker checks _isEditable again itself. The
            // attachment text is not in this list, so it stays tappable in every state.
            foreach (var view in new View[] { _leaveTypeText, _startDateText, _endDateText, _amountText, _reasonText, _statusText, _approverText, _commentEditText })
            {
                view.Enabled = _isEditable;
            }

            _leaveTypeText.Click += delegate { PickLeaveType(); };
            _startDateText.Click += delegate { PickDate(true); };
            _endDateText.Click += delegate { PickDate(false); };
            _amountText.Click += delegate { EditAmount(); };
            _reasonText.Click += delegate { PickReason(); };
            _statusText.Click += delegate { PickStatus(); };
            _approverText.Click += delegate { PickApprover(); };
            // Because the attachment text is always enabled, a withdrawn request's photo can still
            // be viewed.
            _attachmentText.Click += delegate { ViewAttachment(); };
            _view.FindViewById<Button>(Resource.Id.leaveRequestChoosePhoto).Click += delegate { ChoosePhoto(); };
            _view.FindViewById<Button>(Resource.Id.leaveRequestTakePhoto).Click += delegate { TakePhoto(); };
        }

        #region Loading

        private void LeaveTypesLoaded(IList<LeaveTypeSummary> leaveTypes)
        {
            // A null result is treated as no types, so the lookups that follow see an empty list
            // rather than null.
            _leaveTypes = leaveTypes ?? new List<LeaveTypeSummary>();
            if (_useLeaveReasons)
            {
                Leave.GetLeaveReasons(LeaveReasonsLoaded, HandleException);
                return;
            }

            // Without reasons, the chain still passes through LeaveReasonsLoaded with an empty
            // list, so every path reaches ShowLeaveRequest the same way.
            LeaveReasonsLoaded(new List<LeaveReasonsForLeaveType>());
        }

        /// <summary>
        /// Only a manager's own new leave needs an approver; anyone else's leave goes to their
        /// manager. Without the user's details the leave is taken as an employee's.
        /// </summary>
        private void LeaveReasonsLoaded(IList<LeaveReasonsForLeaveType> leaveReasons)
        {
            _leaveReasons = leaveReasons ?? new List<LeaveReasonsForLeaveType>();
            if (_isMyLeave && _isNewLeave)
            {
                // If this call fails, the screen still appears, just without the approver row.
                TimeSheetApi.GetUserInfo(ApiRequest.Username, userInfo =>
                {
                    _personId = userInfo.PersonId;
                    ShowLeaveRequest(userInfo.IsManager);
                }, (ex, message) =>
                {
                    ShowLeaveRequest(false);
                    return true;
                });
                return;
            }

            ShowLeaveRequest(false);
        }

        /// <summary>
        /// A new request keeps its leave type only where the type may be requested, and its amount
        /// is worked out from the work pattern.
        /// </summary>
        private void ShowLeaveRequest(bool needsApprover)
        {
            HideProgressDialog();
            _needsApprover = needsApprover;

            var leaveType = GetLeaveType();
            // An existing request whose type is missing from the list keeps its stored id and unit
            // unchanged.
            if (leaveType != null)
            {
                // The unit always comes from the type list, so Amount and ShowAmount read the
                // right field.
                _leaveRequest.Unit = leaveType.Unit;
            }
            else if (_isNewLeave)
            {
                // A type id of 0 makes Validate ask for a type, and it skips the balance lookup.
                _leaveRequest.LeaveTypeId = 0;
                _leaveRequest.Unit = null;
            }

            ShowLeaveType();
            ShowDates();
            ShowAmount();
            ShowReason();
            ShowApprover();
            ShowAttachment();
            _commentEditText.Text = _leaveRequest.Comment;
            // The status row stays hidden for a new request.
            if (!_isNewLeave)
            {
                _statusText.Text = _leaveRequest.Status;
                _view.FindViewById(Resource.Id.leaveRequestStatusContainer).Visibility = ViewStates.Visible;
            }

            if (_isNewLeave)
            {
                // Only a new request gets its amount worked out here. An existing request keeps
                // its saved amount until its type or dates are changed, since those changes call
                // LoadDefaultAmount too.
                LoadDefaultAmount();
            }

            LoadProjectedBalance();
        }

        /// <summary>
        /// The amount the leave's dates take by the work pattern: the working days, and their
        /// hours, or for a type kept in weeks those hours over the standard hours of a week (known
        /// for the user only).
        /// </summary>
        private void LoadDefaultAmount()
        {
            // Nothing is worked out for read-only leave, for leave without a unit, or when the
            // start is after the end, so the amount shown stays as it was.
            if (!_isEditable || string.IsNullOrEmpty(_leaveRequest.Unit) || _leaveRequest.StartDate > _leaveRequest.EndDate)
            {
                return;
            }

            Leave.GetWorkPatternByDay(_leaveRequest.StartDate, _leaveRequest.EndDate, workPattern =>
            {
                // Days with zero hours are left out of both the count and the sum. For example, a
                // Monday-to-Sunday range with 7.6 hours on five days gives LeaveDays 5 and 38
                // hours.
                var workingDays = workPattern.Where(x => x.Hours > 0).ToList();
                var hours = workingDays.Sum(x => x.Hours);
                _leaveRequest.LeaveDays = workingDays.Count;
                // For any unit other than weeks, the hours become AmountTaken. For Days, Amount
                // reads LeaveDays instead, so both values are set either way.
                if (_leaveRequest.Unit != MyPayConstants.Weeks)
                {
                    _leaveRequest.AmountTaken = hours;
                }
                else if (_isMyLeave)
                {
                    // For a reportee's leave kept in weeks, AmountTaken is left unchanged; only
                    // LeaveDays is updated.
                    Leave.GetStandardHoursPerWeekForCurrentUser(_leaveRequest.StartDate, standardHours =>
                    {
                        // For example, 38 hours over a 38-hour standard week gives 1, and 19 hours
                        // gives 0.5. A zero standard week gives 0 instead of dividing by zero;
                        // four decimal places are kept.
                        _leaveRequest.AmountTaken = standardHours.Hours == 0 ? 0 : Math.Round(hours / standardHours.Hours, 4);
                        ShowAmount();
                    }, HandleException);
                }

                // The new day count is shown at once; an amount in weeks is shown again when the
                // standard hours arrive.
                ShowAmount();
            }, HandleException, _isMyLeave ? 0 : _leaveRequest.EmployeeId);
        }

        private void LoadProjectedBalance()
        {
            // The old balance is dropped first, so a stale figure never shows while the new one
            // loads or when no type is set.
            _projectedBalance = null;
            ShowBalance();
            if (_leaveRequest.LeaveTypeId == 0)
            {
                return;
            }

            // The balance is projected at the start date for the current type and passed the
            // request's own Id. If the call fails, HandleExceptionNoAlert hides the progress
            // dialog without an alert and the balance row stays hidden.
            Leave.GetProjectedLeaveBalance(_leaveRequest.StartDate, _leaveRequest.LeaveTypeId, balances =>
            {
                // Only the entry for the current type is kept, or null when none matches.
                _projectedBalance = balances?.FirstOrDefault(x => x.LeaveTypeId == _leaveRequest.LeaveTypeId);
                ShowBalance();
            }, HandleExceptionNoAlert, _leaveRequest.Id, 0, _isMyLeave ? 0 : _leaveRequest.EmployeeId);
        }

        #endregion

        #region Showing

        private LeaveTypeSummary GetLeaveType()
        {
            return _leaveTypes.FirstOrDefault(x => x.LeaveTypeId == _leaveRequest.LeaveTypeId);
        }

        private IList<string> GetReasons()
        {
            return _leaveReasons.FirstOrDefault(x => x.LeaveTypeId == _leaveRequest.LeaveTypeId)?.Reasons ?? new List<string>();
        }

        /// <summary>
        /// The amount in the leave's unit: days for a type kept in days, else the amount taken.
        /// </summary>
        private decimal Amount
        {
            // For example, with LeaveDays 3 and AmountTaken 22.8, the unit Days reads 3 and any
            // other unit reads 22.8. The setter writes to the same field the getter reads.
            get { return _leaveRequest.Unit == MyPayConstants.Days ? _leaveRequest.LeaveDays : _leaveRequest.AmountTaken; }
            set
            {
                if (_leaveRequest.Unit == MyPayConstants.Days)
                {
                    _leaveRequest.LeaveDays = value;
                }
                else
                {
                    _leaveRequest.AmountTaken = value;
                }
            }
        }

        private void ShowLeaveType()
        {
            // Without a matching type, the placeholder text is shown.
            _leaveTypeText.Text = GetLeaveType()?.Name ?? UIConstants.LeaveTypePlaceHolderName;
        }

        private void ShowDates()
        {
            _startDateText.Text = _leaveRequest.StartDate.ToLeaveRequestDateString();
            _endDateText.Text = _leaveRequest.EndDate.ToLeaveRequestDateString();
        }

        private void ShowAmount()
        {
            // No unit means no type has been chosen yet, so the amount stays blank.
            _amountText.Text = string.IsNullOrEmpty(_leaveRequest.Unit) ? string.Empty
                : new LeaveRequestInfo { Unit = _leaveRequest.Unit, LeaveDays = _leaveRequest.LeaveDays, AmountTaken = _leaveRequest.AmountTaken }.GetLeaveAmountDisplayText();
        }

        private void ShowBalance()
        {
            _view.FindViewById(Resource.Id.leaveRequestBalanceContainer).Visibility = _projectedBalance == null ? ViewStates.Gone : ViewStates.Visible;
            _balanceText.Text = _projectedBalance == null ? string.Empty : GetBalanceDisplayText();
        }

        private string GetBalanceDisplayText()
        {
            // The format "#,##0.##" turns 1234.5 into "1,234.5" and 7 into "7", followed by the
            // balance's own unit.
            return $"{_projectedBalance.Balance.ToString("#,##0.##")} {_projectedBalance.Unit}";
        }

        private void ShowReason()
        {
            // The reason row shows when the type has reasons to pick from, or when the request
            // already carries a reason.
            var hasReasons = _useLeaveReasons && GetReasons().Count > 0;
            _view.FindViewById(Resource.Id.leaveRequestReasonContainer).Visibility =
                hasReasons || !string.IsNullOrEmpty(_leaveRequest.Reason) ? ViewStates.Visible : ViewStates.Gone;
            _reasonText.Text = _leaveRequest.Reason;
        }

        private void ShowApprover()
        {
            _view.FindViewById(Resource.Id.leaveRequestApproverContainer).Visibility = _needsApprover ? ViewStates.Visible : ViewStates.Gone;
            _approverText.Text = _approverName;
        }

        /// <summary>
        /// A photo attached here is shown by its name and size; one already saved with the request
        /// is fetched when viewed.
        /// </summary>
        private void ShowAttachment()
        {
            if (_leaveRequest.AttachmentFileInfo != null)
            {
                _attachmentText.Text = $"{_leaveRequest.AttachmentFileInfo.Name} ({_leaveRequest.AttachmentFileInfo.Length.ToFileSizeString()})";
                _attachmentText.Visibility = ViewStates.Visible;
            }
            else if (_leaveRequest.HasLeaveDocument)
            {
                _attachmentText.Text = "View attachment";
                _attachmentText.Visibility = ViewStates.Visible;
            }
            else
            {
                _attachmentText.Visibility = ViewStates.Gone;
            }

            // Photos can be added only to the user's own leave, and only while it is editable.
            _view.FindViewById(Resource.Id.leaveRequestAttachButtons).Visibility = _isMyLeave && _isEditable ? ViewStates.Visible : ViewStates.Gone;
        }

        #endregion

        #region Editing

        /// <summary>
        /// The pickers go through RadioListDialogFragment, which reports the ticked item and OK to
        /// this screen as the current fragment.
        /// </summary>
        private void ShowPicker(string title, string[] items, int checkedItem, Action<int> onPicked)
        {
            // The state is kept on the fragment because the answer arrives through OnClick, not
            // through a callback tied to one dialog.
            _pickerCheckedItem = checkedItem;
            _onPicked = onPicked;

            var dialog = new RadioListDialogFragment { Arguments = new Bundle() };
            dialog.Arguments.PutString(MyPayArgument.DialogTitle, title);
            dialog.Arguments.PutStringArray(MyPayArgument.RadioListItems, items);
            dialog.Arguments.PutInt(MyPayArgument.RadioCheckedItem, checkedItem);
            dialog.Show(Activity.SupportFragmentManager, null);
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // Android passes a list position (0 or more) when an item is ticked and a negative
            // button constant for buttons. For example, ticking item 2 and then OK calls
            // _onPicked(2); Cancel, or OK with nothing ticked, changes nothing.
            if (which >= 0)
            {
                _pickerCheckedItem = which;
            }
            else if (which == (int)DialogButtonType.Positive && _pickerCheckedItem >= 0)
            {
                _onPicked?.Invoke(_pickerCheckedItem);
            }
        }

        private void PickLeaveType()
        {
            if (!_isEditable)
            {
                return;
            }

            var leaveType = GetLeaveType();
            // The current type's list index is ticked, or -1 when the request has no valid type.
            ShowPicker(UIConstants.LeaveTypePickerTitle, _leaveTypes.Select(x => x.Name).ToArray(), leaveType == null ? -1 : _leaveTypes.IndexOf(leaveType), position =>
            {
                _leaveRequest.LeaveTypeId = _leaveTypes[position].LeaveTypeId;
                _leaveRequest.Unit = _leaveTypes[position].Unit;
                // The reason is kept only if the new type offers it too.
                if (!GetReasons().Contains(_leaveRequest.Reason))
                {
                    _leaveRequest.Reason = null;
                }

                ShowLeaveType();
                ShowReason();
                ShowAmount();
                // A new type can change the unit, so the amount is worked out again and the
                // balance is reloaded.
                LoadDefaultAmount();
                LoadProjectedBalance();
            });
        }

        private void PickDate(bool isStartDate)
        {
            if (!_isEditable)
            {
                return;
            }

            var date = isStartDate ? _leaveRequest.StartDate : _leaveRequest.EndDate;
            // The cast on the first branch gives the conditional expression a delegate type. The
            // minimum and maximum dates are passed as default.
            new DatePickerDialogFragment(BaseActivity, date, $"{(isStartDate ? "From" : "To")}: {date.ToString("dd MMM yyyy")}",
                isStartDate ? (EventHandler<Android.App.DatePickerDialog.DateSetEventArgs>)SetStartDate : SetEndDate,
                isStartDate ? CustomDatePickerDialog.DatePickerDialogType.From : CustomDatePickerDialog.DatePickerDialogType.To,
                default(DateTime), default(DateTime)).Show(Activity.SupportFragmentManager, null);
        }

        private void SetStartDate(object sender, Android.App.DatePickerDialog.DateSetEventArgs e)
        {
            _leaveRequest.StartDate = e.Date;
            DatesChanged();
            // Only the start date reloads the balance, because the balance is projected at the
            // start date.
            LoadProjectedBalance();
        }

        private void SetEndDate(object sender, Android.App.DatePickerDialog.DateSetEventArgs e)
        {
            _leaveRequest.EndDate = e.Date;
            DatesChanged();
        }

        /// <summary>
        /// Who may stand in as approver depends on the dates, so a chosen one is chosen again.
        /// </summary>
        private void DatesChanged()
        {
            _approverPersonId = 0;
            _approverName = null;
            ShowDates();
            ShowApprover();
            // The amount follows the new dates unless the range is reversed, in which case
            // LoadDefaultAmount does nothing.
            LoadDefaultAmount();
        }

        private void EditAmount()
        {
            if (!_isEditable)
            {
                return;
            }

            // Without a unit, the dialog cannot know whether to ask for days, hours or weeks, so a
            // type is asked for first.
            if (string.IsNullOrEmpty(_leaveRequest.Unit))
            {
                ShowAlertDialogWithTitle(UIConstants.AlertTitle, UIConstants.LeaveTypeAlert, null);
                return;
            }

            var dialog = new LeaveAmountDialogFragment { Arguments = new Bundle() };
            dialog.Arguments.PutString(MyPayArgument.LeaveUnit, _leaveRequest.Unit);
            // The current Amount is passed as a double to prefill the dialog; the entered value
            // comes back as a decimal through OnHoursDialogOkClick.
            dialog.Arguments.PutDouble(MyPayArgument.Hours, (double)Amount);
            dialog.Show(Activity.SupportFragmentManager, null);
        }

        public void OnHoursDialogOkClick(LeaveAmountDialogFragment dialog, decimal hoursValue)
        {
            // Goes to LeaveDays or AmountTaken depending on the unit, through Amount's setter.
            Amount = hoursValue;
            ShowAmount();
        }

        private void PickReason()
        {
            var reasons = GetReasons().ToArray();
            // Nothing opens for read-only leave, for a reportee's leave, or when the type has no
            // reasons.
            if (!_isEditable || !_useLeaveReasons || reasons.Length == 0)
            {
                return;
            }

            ShowPicker(UIConstants.LeaveReasonPickerTitle, reasons, Array.IndexOf(reasons, _leaveRequest.Reason), position =>
            {
                _leaveRequest.Reason = reasons[position];
                ShowReason();
            });
        }

        /// <summary>
        /// The user may withdraw their own leave; a manager may also approve it or set it back to
        /// pending.
        /// </summary>
        private void PickStatus()
        {
            if (!_isEditable)
            {
                return;
            }

            // Distinct removes the duplicate when the request is already Withdrawn. For example,
            // the user's own Pending leave offers Pending and Withdrawn, while a manager sees
            // every LeaveStatus name.
            var statuses = (_isMyLeave
                ? new[] { _initialStatus, LeaveStatus.Withdrawn.ToString() }
                : Enum.GetNames(typeof(LeaveStatus))).Distinct().ToArray();
            ShowPicker(UIConstants.LeaveStatusPickerTitle, statuses, Array.IndexOf(statuses, _leaveRequest.Status), position =>
            {
                _leaveRequest.Status = statuses[position];
                _statusText.Text = _leaveRequest.Status;
            });
        }

        private void PickApprover()
        {
            // Proxies are looked up for the date range, so a reversed range is refused first.
            if (_leaveRequest.StartDate > _leaveRequest.EndDate)
            {
                ShowAlertDialogWithTitle(UIConstants.AlertTitle, UIConstants.StartEndAlert, null);
                return;
            }

            ShowProgressDialog("Loading data...");
            // The approver row only appears after GetUserInfo has succeeded, so _personId has been
            // set by the time this runs.
            AssignProxy.GetListAssignProxy(_personId, _leaveRequest.StartDate, _leaveRequest.EndDate, proxies =>
            {
                HideProgressDialog();
                var proxyList = proxies?.ToList() ?? new List<EmployeeAssignProxy>();
                var adapter = new AutoReporteeAdapter(Activity, Android.Resource.Layout.SimpleDropDownItem1Line, proxyList.ConvertAll(x => x.ToString()));
                _assignProxyDialog = new AssignProxyShowDialog(Activity, adapter, proxyList);
                _assignProxyDialog.ShowDialogAssign(closed =>
                {
                    if (_assignProxyDialog.AssignProxySuccess)
                    {
                        // The dialog gives PersonId as a string; it is parsed only when the dialog
                        // reports success, and otherwise any earlier choice is kept.
                        _approverPersonId = int.Parse(_assignProxyDialog.PersonId);
                        _approverName = _assignProxyDialog.DisplayName;
                        ShowApprover();
                    }
                });
            }, HandleException);
        }

        #endregion

        #region Attachment

        private void ViewAttachment()
        {
            var fragment = new ViewImageFragment { Arguments = new Bundle() };
            // A photo attached on this screen is shown from its local file; otherwise the saved
            // document is fetched by its id.
            if (_leaveRequest.AttachmentFileInfo != null)
            {
                fragment.Arguments.PutString(ViewImageFragment.KeyImagePath, _leaveRequest.AttachmentFileInfo.FullName);
            }
            else
            {
                fragment.Arguments.PutInt(ViewImageFragment.KeyDocumentId, _leaveRequest.DocumentId);
            }

            // The viewer goes over this screen in the content container, so the request keeps what
            // was entered; it closes through its own button or by going back.
            Activity.SupportFragmentManager.BeginTransaction().Add(Resource.Id.home_content, fragment).AddToBackStack(null).Commit();
        }

        private void ChoosePhoto()
        {
            // From Android 6.0 (API 23), reading storage needs a runtime permission. When it is
            // missing, it is requested and the pick starts again from OnRequestPermissionsResult.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M
                && PermissionChecker.CheckSelfPermission(Activity, Android.Manifest.Permission.ReadExternalStorage) != PermissionChecker.PermissionGranted)
            {
                RequestPermissions(new[] { Android.Manifest.Permission.ReadExternalStorage }, RequestPermissionReadExternal);
                return;
            }

            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            HomeActivity.BackFromPhoto = true;
            StartActivityForResult(Intent.CreateChooser(intent, UIConstants.AttachPhoto), ImageHelper.PickImage);
        }

        private void TakePhoto()
        {
            HomeActivity.BackFromPhoto = true;
            StartActivityForResult(new Intent(MediaStore.ActionImageCapture), ImageHelper.TakeImage);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode != RequestPermissionReadExternal)
            {
                return;
            }

            // When the permission is granted, the chooser opens straight away; a denial or an
            // empty result array shows the alert instead.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                ChoosePhoto();
            }
            else
            {
                ShowAlertDialog(UIConstants.PermissionReadExternalNotGranted);
            }
        }

        /// <summary>
        /// The photo is copied to the attachment file (a taken photo comes back as a bitmap), so
        /// that making it smaller never touches the user's own picture.
        /// </summary>
        public override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled picks, empty results and other request codes are ignored.
            if (resultCode != Android.App.Result.Ok || data == null
                || (requestCode != ImageHelper.PickImage && requestCode != ImageHelper.TakeImage))
            {
                return;
            }

            try
            {
                if (requestCode == ImageHelper.PickImage)
                {
                    // Passing true overwrites the file left by an earlier attachment.
                    File.Copy(ImageHelper.GetRealPathFromURI(Activity, data.Data), ImageHelper.ImageFilePath, true);
                }
                else
                {
                    // A camera intent given no output location returns only a small bitmap in the
                    // "data" extra, which is written to the same attachment file.
                    ImageHelper.MakeImageFile(ImageHelper.ImageFilePath, (Bitmap)data.Extras.GetParcelable("data"));
                }
            }
            catch (Exception)
            {
                // Any failure to copy or write the image shows an error, and nothing is attached.
                ShowAlertDialog(requestCode == ImageHelper.PickImage ? UIConstants.ErrorMessages.ErrorSelectingImage : UIConstants.ErrorMessages.ErrorProcessingImage);
                return;
            }

            AttachImage(ImageHelper.ImageFilePath);
        }

        /// <summary>
        /// A photo still over the upload limit after scaling is offered in grey, which is smaller.
        /// </summary>
        private void AttachImage(string path)
        {
            // Scaling rewrites the file at path, so the size check below sees the scaled file.
            ImageHelper.ResizeImageFile(Activity, path);
            // If the grey-scale prompt is cancelled, nothing is attached and the earlier
            // attachment, if any, stays.
            if (new FileInfo(path).Length > MyPayConstants.ImageMaxSize)
            {
                BaseActivity.ShowPrompt(UIConstants.AttachPhoto, UIConstants.NotifyGreyScaleImage, (sender, e) =>
                {
                    ImageHelper.ToGrayScale(path);
                    SetAttachment(ImageHelper.GrayScaleImageFilePath);
                }, null, "OK", "Cancel");
                return;
            }

            SetAttachment(path);
        }

        private void SetAttachment(string path)
        {
            // The request carries the file as a FileInfo, and Submit later sends the whole
            // request.
            _leaveRequest.AttachmentFileInfo = new FileInfo(path);
            ShowAttachment();
        }

        #endregion

        #region Saving

        private void SaveLeaveRequest()
        {
            HideKeyboard();
            // The comment box is read only here, so the request holds the current text before it
            // is validated and sent.
            _leaveRequest.Comment = _commentEditText.Text;

            var message = Validate();
            if (message != null)
            {
                ShowAlertDialogWithTitle(UIConstants.AlertTitle, message, null);
                return;
            }

            // For example, a balance of 2 and an amount of 3 gives -1, so the user has to confirm.
            // Withdrawing never warns, and a missing balance gives no warning.
            if (_leaveRequest.Status != LeaveStatus.Withdrawn.ToString() && _projectedBalance != null && _projectedBalance.Balance - Amount < 0)
            {
                BaseActivity.ShowPrompt(UIConstants.AlertTitle,
                    (_isMyLeave ? UIConstants.LeaveBalanceAlertForEmployee : UIConstants.LeaveBalanceAlertForManager) + GetBalanceDisplayText() + ".",
                    (sender, e) => Submit(), null, UIConstants.OkToCreateLeaveRequest, UIConstants.CancelLeaveRequest);
                return;
            }

            Submit();
        }

        private string Validate()
        {
            // The checks run in this order and stop at the first failure, whose message is
            // returned.
            if (_leaveRequest.LeaveTypeId == 0)
            {
                return UIConstants.LeaveTypeAlert;
            }

            if (_leaveRequest.StartDate.IsNullDateTime())
            {
                return UIConstants.InvalidStartDateAlert;
            }

            if (_leaveRequest.EndDate.IsNullDateTime())
            {
                return UIConstants.InvalidEndDateAlert;
            }

            if (_leaveRequest.StartDate > _leaveRequest.EndDate)
            {
                return UIConstants.StartEndAlert;
            }

            if (Amount < 0)
            {
                return UIConstants.NegativeAmountTakenAlert;
            }

            // A zero amount is reported by unit: as days for Days, as the amount taken otherwise.
            if (Amount == 0)
            {
                return _leaveRequest.Unit == MyPayConstants.Days ? UIConstants.EmptyLeaveDaysAlert : UIConstants.EmptyAmountTakenAlert;
            }

            if (_needsApprover && _approverPersonId == 0)
            {
                return UIConstants.ApproverAlert;
            }

            // A null comment counts as length 0.
            if ((_leaveRequest.Comment?.Length ?? 0) > UIConstants.MaxLengthText)
            {
                return UIConstants.CommentLengthAlert + UIConstants.MaxLengthText + UIConstants.TextCharacters;
            }

            return null;
        }

        private void Submit()
        {
            ShowProgressDialog(UIConstants.Saving);
            if (_isNewLeave)
            {
                // A new request gets the saved request back. An update only gets a result, so its
                // attachment message is read from the local request instead.
                Leave.SaveNewLeaveRequest(_leaveRequest, NewLeaveRequestSaved, HandleException);
            }
            else
            {
                Leave.UpdateLeaveRequest(_leaveRequest, result => LeaveRequestSaved(_leaveRequest.AttachmentErrorMessage), HandleException);
            }
        }

        /// <summary>
        /// Once a manager's leave is saved, the approver becomes their proxy for its dates.
        /// </summary>
        private void NewLeaveRequestSaved(MyPayLeaveRequest savedLeaveRequest)
        {
            BaseActivity.SendGAEvent(new GAEvent
            {
                Action = GAEventAction.Save,
                Category = GAEventCategory.LeaveRequest,
                Label = GAConstants.NewLeaveLabel
            });

            if (!_needsApprover)
            {
                LeaveRequestSaved(savedLeaveRequest.AttachmentErrorMessage);
                return;
            }

            ShowProgressDialog(UIConstants.TextAssigning);
            // The proxy covers exactly the leave's start and end dates.
            AssignProxy.CallAssignProxy(new AssignProxyModel(_leaveRequest.StartDate, _leaveRequest.EndDate, _approverPersonId), result =>
            {
                ShowToastMessage(UIConstants.AssignProxySuccessMessage);
                LeaveRequestSaved(savedLeaveRequest.AttachmentErrorMessage);
            }, (ex, message) =>
            {
                // The leave is already saved when the proxy assignment fails, so after the toast
                // the flow still goes on to the list.
                ShowToastMessage(UIConstants.AssignProxyFailureMessage);
                LeaveRequestSaved(savedLeaveRequest.AttachmentErrorMessage);
                return true;
            });
        }

        /// <summary>
        /// Back to the list the request belongs to; a failed upload leaves the request saved
        /// without its photo.
        /// </summary>
        private void LeaveRequestSaved(string attachmentErrorMessage)
        {
            HideProgressDialog();
            if (attachmentErrorMessage != null)
            {
                ShowAlertDialog("The leave request was saved, but the photo could not be attached.", (sender, e) => ShowLeaveList());
                return;
            }

            ShowToastMessage(UIConstants.SaveSuccessfully);
            ShowLeaveList();
        }

        private void ShowLeaveList()
        {
            // The user's own leave returns to MY LEAVE and a reportee's to APPROVE LEAVE. Each
            // screen is created anew, so its list loads again.
            if (_isMyLeave)
            {
                ShowFragmentView(new MyLeaveFragment(), "MY LEAVE");
            }
            else
            {
                ShowFragmentView(new ApproveLeaveFragment(), "APPROVE LEAVE");
            }
        }

        #endregion
    }
}
