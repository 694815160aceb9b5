/*
 * Shows the annual leave page of the home pager: a gauge, the balance with an optional second
 * unit, an "As at" date, and buttons for new annual or sick leave, leave details and balances.
 * OnCreateView reads its data from Arguments, or from the saved state when there are no Arguments,
 * and OnSaveInstanceState writes the same three keys back. Buttons for leave types the user lacks
 * are wired to an "unavailable" alert instead. Update sets the toolbar menu and moves the gauge.
 * Both the balances button and the toolbar's balances item lead to OnMenuItemClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Helper;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Common.Model.Summary;
using Newtonsoft.Json;
using MyPay.AndroidApp.CustomControls;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// Registers itself as the toolbar's item listener in SetupMenuForToolbar, so toolbar taps come
    /// to OnMenuItemClick.
    /// </summary>
    public class LeaveSummaryFragment : BaseFragment, AndroidX.AppCompat.Widget.Toolbar.IOnMenuItemClickListener
    {
        public LeaveSummaryFragment()
        {
            Title = "LEAVE";
        }

        private TextView _leaveBalanceValue;
        private TextView _leaveBalanceUnit;
        private TextView _leavePPE;
        private TextView _leaveBalanceInAlternativeUnit;
        private TextView _needABreakView;
        private TextView _sickTodayView;
        private TextView _viewDetailsView;
        private Button _viewLeaveBalancesButton;

        private GaugeView _gaugeView;
        private AnnualLeaveInfo _annualLeaveInfo;
        private string _serialisedSummaryInfo;
        private IList<LeaveTypeSummary> _availableLeaveTypes;

        /// <summary>
        /// Put in front of the effective date, for example "As at " followed by the date text.
        /// </summary>
        private const string EffectiveDatePrefix = "As at ";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var leaveSummaryView = inflater.Inflate(Resource.Layout.leave_summary, container, false);

            HasOptionsMenu = true;

            _gaugeView = leaveSummaryView.FindViewById<GaugeView>(Resource.Id.gauge_view);
            _leaveBalanceValue = leaveSummaryView.FindViewById<TextView>(Resource.Id.leave_balance_value);
            _leaveBalanceUnit = leaveSummaryView.FindViewById<TextView>(Resource.Id.leave_balance_unit);
            _leaveBalanceInAlternativeUnit = leaveSummaryView.FindViewById<TextView>(Resource.Id.leave_balance_in_alt_unit);
            _leavePPE = leaveSummaryView.FindViewById<TextView>(Resource.Id.leave_ppe);
            _needABreakView = leaveSummaryView.FindViewById<TextView>(Resource.Id.needABreak);
            _sickTodayView = leaveSummaryView.FindViewById<TextView>(Resource.Id.sickToday);
            _viewDetailsView = leaveSummaryView.FindViewById<TextView>(Resource.Id.viewDetails);
            _viewLeaveBalancesButton = leaveSummaryView.FindViewById<Button>(Resource.Id.btnLeaveBalances);

            // The buttons are chosen from the hosting activity before any data is read.
            ShowButtons(leaveSummaryView);

            // When Arguments are present, the saved state is never consulted.
            if (Arguments != null)
            {
                if (Arguments.ContainsKey(nameof(AnnualLeaveInfo)))
                {
                    _annualLeaveInfo = JsonConvert.DeserializeObject<AnnualLeaveInfo>(Arguments.GetString(nameof(AnnualLeaveInfo)));
                }
                if(Arguments.ContainsKey(nameof(SummaryInfo)))
                {
                    _serialisedSummaryInfo = Arguments.GetString(nameof(SummaryInfo));
                }
                if(Arguments.ContainsKey("AvailableLeaveTypes"))
                {
                    _availableLeaveTypes = JsonConvert.DeserializeObject<IList<LeaveTypeSummary>>(Arguments.GetString("AvailableLeaveTypes"));
                }
            }
            else if (savedInstanceState != null)
            {
                if(savedInstanceState.ContainsKey(nameof(AnnualLeaveInfo)))
                {
                    _annualLeaveInfo = JsonConvert.DeserializeObject<AnnualLeaveInfo>(savedInstanceState.GetString(nameof(AnnualLeaveInfo)));
                }
                if (savedInstanceState.ContainsKey(nameof(SummaryInfo)))
                {
                    _serialisedSummaryInfo = savedInstanceState.GetString(nameof(SummaryInfo));
                }
                if (savedInstanceState.ContainsKey("AvailableLeaveTypes"))
                {
                    _availableLeaveTypes = JsonConvert.DeserializeObject<IList<LeaveTypeSummary>>(savedInstanceState.GetString("AvailableLeaveTypes"));
                }
            }

            // Needs annual leave info from Arguments or the saved state; without it, this line
            // throws. The "0.##" format gives 10 → "10", 12.5 → "12.5" and 3.456 → "3.46".
            _leaveBalanceValue.Text = _annualLeaveInfo.Balance.ToString("0.##");
            _leaveBalanceUnit.Text = _annualLeaveInfo.Unit.ToUpper();

            var altUnitString = string.Empty;

            // A second unit is shown only when the unit is exactly "Weeks" (a case-sensitive
            // match), the alternative balance is not zero and the alternative unit is not empty.
            // Example: 1.5 weeks with 7.5 "Days" gives " (7.5 DAYS)".
            if (_annualLeaveInfo.Unit.Equals("Weeks")
                && !_annualLeaveInfo.BalanceInAlternativeUnit.Equals(decimal.Zero)
                && !_annualLeaveInfo.AlternativeUnit.Equals(string.Empty))
            {
                altUnitString = string.Format(" ({0} {1})", _annualLeaveInfo.BalanceInAlternativeUnit.ToString("0.##"), _annualLeaveInfo.AlternativeUnit.ToUpper());
            }
            _leaveBalanceInAlternativeUnit.Text = altUnitString;

            // "dd MMMM yyyy" gives a two-digit day, the full month name and a four-digit year.
            _leavePPE.Text = string.Format(EffectiveDatePrefix + _annualLeaveInfo.EffectiveDate.ToString("dd MMMM yyyy"));

            SetupListeners();

            return leaveSummaryView;
        }

        /// <summary>
        /// Uses the same keys that OnCreateView reads, so a page recreated without Arguments can
        /// rebuild itself. Values that are null are left out.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (_availableLeaveTypes != null)
            {
                outState.PutString("AvailableLeaveTypes", JsonConvert.SerializeObject(_availableLeaveTypes));
            }
            if (_annualLeaveInfo != null)
            {
                outState.PutString(nameof(AnnualLeaveInfo), JsonConvert.SerializeObject(_annualLeaveInfo));
            }
            if (_serialisedSummaryInfo != null)
            {
                outState.PutString(nameof(SummaryInfo), _serialisedSummaryInfo);
            }
        }

        /// <summary>
        /// Shows the button group for users with leave or the group for users without it. Outside a
        /// HomeActivity, neither group is made visible.
        /// </summary>
        private void ShowButtons(View leaveSummaryView)
        {
            if (!(Activity is HomeActivity homeActivity))
            {
                return;
            }

            var leaveButtonsToBeDisplayed = homeActivity.UserHasLeave ?
                Resource.Id.leave_summary_buttons_for_employees_with_leave : Resource.Id.leave_summary_buttons_without_leave;
            leaveSummaryView.FindViewById<LinearLayout>(leaveButtonsToBeDisplayed).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Needs _availableLeaveTypes to be set. An unavailable leave type still gets a click
        /// handler, so tapping it explains why nothing opens; view details and balances are always
        /// active.
        /// </summary>
        private void SetupListeners()
        {
            if(_availableLeaveTypes.HasAnnualLeave())
            {
                _needABreakView.Click += OnViewClick;
            }
            else
            {
                _needABreakView.Click += OnDisabledLeaveTypeButtonClick;
            }

            if(_availableLeaveTypes.Any(x => MyPayConstants.SickLeaveTypeIds.Contains(x.LeaveTypeId)))
            {
                _sickTodayView.Click += OnViewClick;
            }
            else
            {
                _sickTodayView.Click += OnDisabledLeaveTypeButtonClick;
            }

            _viewDetailsView.Click += OnViewClick;
            _viewLeaveBalancesButton.Click += OnLeaveBalanceButtonClick;
        }

        /// <summary>
        /// The event starts as Add/LeaveRequest. View details changes it to Click/MyLeave. An id
        /// with no matching case still sends the event, with no label.
        /// </summary>
        private void OnViewClick(object sender, EventArgs e)
        {
            if (!(sender is View view)) return;

            var gaEvent = new GAEvent { Action = GAEventAction.Add, Category = GAEventCategory.LeaveRequest };
            switch (view.Id)
            {
                case Resource.Id.needABreak:
                    gaEvent.Label = _needABreakView.Text;
                    CreateNewAnnualLeave();
                    break;
                case Resource.Id.viewDetails:
                    gaEvent.Action = GAEventAction.Click;
                    gaEvent.Category = GAEventCategory.MyLeave;
                    gaEvent.Label = _viewDetailsView.Text;
                    NavigateToLeaveDetails();
                    break;
                case Resource.Id.sickToday:
                    gaEvent.Label = _sickTodayView.Text;
                    CreateNewSickLeave();
                    break;
                default:
                    break;
            }

            BaseActivity.SendGAEvent(gaEvent);
        }

        /// <summary>
        /// Goes through OnMenuItemClick with the toolbar's own item, so the button and the menu
        /// take the same path. This needs the menu that Update sets up to be present.
        /// </summary>
        private void OnLeaveBalanceButtonClick(object sender, EventArgs e)
        {
            var menuItem = MyPaySupportActionBar.Menu.FindItem(Resource.Id.leave_balances);
            OnMenuItemClick(menuItem);
        }

        /// <summary>
        /// Both leave buttons show the same alert; any other view is ignored.
        /// </summary>
        private void OnDisabledLeaveTypeButtonClick(object sender, EventArgs e)
        {
            if(!(sender is View view))
            {
                return;
            }
            switch (view.Id)
            {
                case Resource.Id.needABreak:
                    ShowLeaveTypeUnavailableDialog();
                    break;
                case Resource.Id.sickToday:
                    ShowLeaveTypeUnavailableDialog();
                    break;
                default:
                    break;
            }
        }

        private void ShowLeaveTypeUnavailableDialog()
        {
            BaseActivity.ShowAlertDialog("This leave type is unavailable. Please contact your payroll administrator for assistance.");
        }

        /// <summary>
        /// The request carries only the sick leave type id. When there is no sick leave type,
        /// NewLeaveRequest receives null.
        /// </summary>
        private void CreateNewSickLeave()
        {
            var sickLeaveType = _availableLeaveTypes.GetSickLeave();

            var sickLeaveBalance = sickLeaveType == null
                ? null
                : new LeaveTypeSummary() {LeaveTypeId = sickLeaveType.LeaveTypeId};

            var leaveRequest = MyPayLeaveRequest.NewLeaveRequest(sickLeaveBalance);
            NavigateToNewLeaveRequest(leaveRequest);
        }

        private void CreateNewAnnualLeave()
        {
            // Annual leave is matched by AnnualLeaveTypeIds, as in HasAnnualLeave, whatever its
            // display name.
            var annualLeaveType = _availableLeaveTypes.FirstOrDefault(leave => MyPayConstants.AnnualLeaveTypeIds.Contains(leave.LeaveTypeId));

            var annualLeaveBalance = annualLeaveType == null
                ? null
                : new LeaveTypeSummary() {LeaveTypeId = annualLeaveType.LeaveTypeId};

            var leaveRequest = MyPayLeaveRequest.NewLeaveRequest(annualLeaveBalance);
            NavigateToNewLeaveRequest(leaveRequest);
        }

        /// <summary>
        /// Does nothing unless the host is a HomeActivity.
        /// </summary>
        private void NavigateToNewLeaveRequest(MyPayLeaveRequest leaveRequest)
        {
            if(!(Activity is HomeActivity homeActivity)) return;

            homeActivity.ShowLeaveRequestFragment(leaveRequest, true, true);
        }

        private void NavigateToLeaveDetails()
        {
            if (!(Activity is HomeActivity homeActivity)) return;

            homeActivity.ShowMyLeaveFragment(LeaveStatus.Approved);
        }

        /// <summary>
        /// A null info leaves the gauge unchanged.
        /// </summary>
        private void UpdateAnnualLeaveView(AnnualLeaveInfo annualLeaveInfo)
        {
            if (annualLeaveInfo == null) return;

            _gaugeView.UpdateData(annualLeaveInfo);
            _gaugeView.MoveGaugePointer(true);
        }

        /// <summary>
        /// Called when the page needs refreshing. It forces a garbage collection and waits for
        /// finalizers before setting the menu and gauge. Any exception is passed to HandleException
        /// with "Bad Data", and false is returned.
        /// </summary>
        public override bool Update()
        {
            try
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();

                SetupMenuForToolbar(Resource.Menu.navigation);
                UpdateAnnualLeaveView(_annualLeaveInfo);
            }
            catch (Exception exc)
            {
                HandleException(exc, "Bad Data");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The listener is set again after the base call, so this fragment keeps handling the menu
        /// it just set up.
        /// </summary>
        protected override void SetupMenuForToolbar(int? resId)
        {
            base.SetupMenuForToolbar(resId);
            MyPaySupportActionBar.SetOnMenuItemClickListener(this);
        }

        /// <summary>
        /// Only the leave balances item is handled here. It sends an analytics event labelled with
        /// the item title, then opens the balances with the serialised summary; any other item goes
        /// to the base options handler.
        /// </summary>
        public bool OnMenuItemClick(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Resource.Id.leave_balances)
            {
                BaseActivity.SendGAEvent(new GAEvent
                {
                    Action = GAEventAction.Click,
                    Category = GAEventCategory.Balances,
                    Label = item.TitleFormatted.ToString()
                });
                Helper.LeaveBalanceHelper.ShowLeaveBalances(this, _serialisedSummaryInfo);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
