/*
 * Shows one employee's daily timesheet rows for a pay run and lets a manager approve them.
 * OnCreateView reads the pay run and the employee row from the fragment arguments and requests the
 * daily timesheet. GetListDailyTimesheet filters those rows, adds leave rows and then requests the
 * timesheet configuration. Its callback, GetTimeSheetConfigData, resolves pay components, collects
 * inactive pay components and cost boxes, sorts the rows and binds the list. The approve button is
 * enabled from status and lock state, then disabled again if anything inactive was found;
 * approving asks for confirmation, posts the approval and navigates back on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MyPay.AndroidApp.Controls;
using MyPay.AndroidApp.Controls.TimeSheet;
using MyPay.AndroidApp.Helper;
using MyPay.AndroidApp.Helper.Fingerprint.UI;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.GoogleAnalytics;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using MyPay.Core.ServiceAccessLayer.API;
using Newtonsoft.Json.Linq;

namespace MyPay.AndroidApp.Fragments
{
    public class ApproveTimeSheetDetailFragment : BaseFragment
    {
        private LinearLayout _layoutTimesheetApproveDetailBlank, _layoutTimesheetApproveDetailMain;
        private Button _btnDetailTimesheetApprove;
        private ListView _lvDetailTimesheetApprove;
        private TextView _approveTimesheetDetailMessage;
        /// <summary>
        /// Rows shown in the list, in the same order as the adapter, so a tapped position indexes
        /// straight into this list.
        /// </summary>
        private IList<DailyTimesheetInfo> _listDailyTimesheet;

        private DetailApproveTimesheetListAdapter _adapterTimesheet;

        private string payrunId, _payrunStatus;

        /// <summary>
        /// Employee row passed in through the arguments; it supplies the employee code, current
        /// status and any unsubmitted values used when approving.
        /// </summary>
        private Row _approveTimesheet;

        private bool _isSalaried;

        private bool _isLocked;

        /// <summary>
        /// Raw configuration JSON kept from GetTimeSheetConfigData and parsed again for each row in
        /// GetPayComponentData.
        /// </summary>
        private string _jsonTimesheetInfo;
        private BaseFragment _fragmentToShow;
        private string _menuToSelect;
        /// <summary>
        /// Names of pay components the configuration no longer lists, and leaf names of inactive
        /// costings; being HashSets, each name is kept once for the warning text.
        /// </summary>
        private HashSet<string> _inactivePayComponents;
        private HashSet<string> _inactiveCostBoxes;

        public ApproveTimeSheetDetailFragment()
        {
            this.Title = "Approve Timesheet";
        }

        /// <summary>
        /// Binds the layout's views and wires the approve button and row taps; it must run on the
        /// inflated view before any data callback touches these fields.
        /// </summary>
        public void InitView(View view)
        {
            _approveTimesheetDetailMessage = view.FindViewById<TextView>(Resource.Id.approveTimesheetDetailMessage);
            _layoutTimesheetApproveDetailMain = view.FindViewById<LinearLayout>(Resource.Id.layoutTimesheetApproveDetailMain);
            _layoutTimesheetApproveDetailBlank = view.FindViewById<LinearLayout>(Resource.Id.layoutTimesheetApproveDetailBlank);
            _btnDetailTimesheetApprove = view.FindViewById<Button>(Resource.Id.btnDetailTimesheetApprove);
            _lvDetailTimesheetApprove = view.FindViewById<ListView>(Resource.Id.lvDetailTimesheetApprove);

            _btnDetailTimesheetApprove.Click += OnClickApproveTimesheet;
            _lvDetailTimesheetApprove.ItemClick += OnApproveDetailItemClick;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_approve_timesheet_detail, container, false);
            // The arguments bundle must carry these keys; PayRunId is parsed with int.Parse for
            // every service call, so a non-numeric value throws there.
            payrunId = this.Arguments.GetString("PayRunId");
            _payrunStatus = this.Arguments.GetString("PayrunStatus");
            _isLocked = this.Arguments.GetBoolean("PayrunLocked");
            _approveTimesheet =
                (this.Arguments.GetSerializable("ApproveTimesheet") as JavaObjectWrapper).Cast<Row>();

            InitView(view);

            // The progress dialog stays up across both requests and is hidden on the blank-page
            // paths or after the list is bound.
            ShowProgressDialog("Loading data...");
            TimeSheet.GetDailyEmployeeTimesheet(int.Parse(payrunId), _approveTimesheet.EmployeeCode,
                GetListDailyTimesheet, HandleException);


            _inactivePayComponents = new HashSet<string>();
            _inactiveCostBoxes = new HashSet<string>();
            return view;
        }

        private void GetListDailyTimesheet(DailyTimesheet dailyTimesheetData)
        {
            // A null or empty list shows the blank page. Otherwise rows with a zero value are
            // dropped: for values 0, 8 and 0 only the 8-hour row is kept, and when every value is
            // zero the blank page is shown instead.
            if (dailyTimesheetData.EmployeeDailyTimesheetValues.IsNotNullValue() &&
                dailyTimesheetData.EmployeeDailyTimesheetValues.Count > 0)
            {
                if (dailyTimesheetData.EmployeeDailyTimesheetValues.All(timesheet =>
                        timesheet.Value == decimal.Zero))
                {
                    ShowBlankPage();
                    HideProgressDialog();
                    return;
                }
                _isSalaried = dailyTimesheetData.IsSalaried;
                _listDailyTimesheet = new List<DailyTimesheetInfo>(dailyTimesheetData.EmployeeDailyTimesheetValues
                    .Where(timesheet => timesheet.Value != decimal.Zero));

                // Each leave entry becomes an extra row built from its day, hours and leave type
                // name, so leave is listed alongside worked time.
                if (dailyTimesheetData.Leave.IsNotNullValue() && dailyTimesheetData.Leave.Count > 0)
                {
                    foreach (var leave in dailyTimesheetData.Leave)
                    {
                        DailyTimesheetInfo leaveInfo = new DailyTimesheetInfo(leave.Day, leave.LeaveHours, new PayComponent(leave.LeaveTypeName), true);
                        _listDailyTimesheet.Add(leaveInfo);
                    }
                }

                _layoutTimesheetApproveDetailMain.Visibility = ViewStates.Visible;
                // Approval is allowed only while the employee is not already daily approved and
                // the pay run is unlocked; ShowInactiveWarning may disable it again later.
                _btnDetailTimesheetApprove.Enabled = _approveTimesheet.Status !=
                                                     TimesheetStatus.DailyApproved && !_isLocked;

                // The configuration is fetched only after rows exist, because
                // GetTimeSheetConfigData walks _listDailyTimesheet to resolve each row's pay
                // component.
                TimeSheet.GetTimeSheetConfig(int.Parse(payrunId), GetTimeSheetConfigData, HandleException);
            }
            else
            {
                ShowBlankPage();
                HideProgressDialog();
            }
        }

        /// <summary>
        /// Orders rows by day, then by pay component name; the field is replaced with a new list
        /// rather than sorted in place.
        /// </summary>
        private void SortListTimesheet()
        {
            _listDailyTimesheet = _listDailyTimesheet.OrderBy(timesheet => timesheet.Day)
                .ThenBy(timesheet => timesheet.PayComponentData.Name).ToList();
        }

        private void GetTimeSheetConfigData(string timeSheetConfigData)
        {
            _jsonTimesheetInfo = timeSheetConfigData;
            // Only rows without a home cost box display name are resolved and checked for inactive
            // costing; the others keep the pay component data they arrived with.
            foreach (var timeSheetInfo in _listDailyTimesheet)
            {
                if (string.IsNullOrEmpty(timeSheetInfo.HomeCostBoxDisplayName))
                {
                    GetPayComponentData(timeSheetInfo);
                    CheckForInactiveCostBoxes(timeSheetInfo);
                }
            }

            // Sorting must come before the adapter is built, so the adapter and
            // _listDailyTimesheet share one order for OnApproveDetailItemClick.
            SortListTimesheet();
            _adapterTimesheet = new DetailApproveTimesheetListAdapter(this.Activity, _listDailyTimesheet,
                _isSalaried, _payrunStatus, _isLocked);
            _lvDetailTimesheetApprove.Adapter = _adapterTimesheet;
            HideProgressDialog();
            ShowInactiveWarning();
        }

        /// <summary>
        /// Adds the leaf name of an inactive costing to _inactiveCostBoxes; rows that are active,
        /// have no costing name, or whose name the helper cannot split on "-&gt;" are skipped.
        /// </summary>
        private void CheckForInactiveCostBoxes(DailyTimesheetInfo timeSheetInfo)
        {
            if (!timeSheetInfo.InactiveCosting || string.IsNullOrEmpty(timeSheetInfo.CostingName))
            {
                return;
            }

            string leafName;
            if (!MessageHelper.GetCostingLeafName(timeSheetInfo.CostingName, "->", out leafName))
            {
                return;
            }

            if (!_inactiveCostBoxes.Contains(leafName))
            {
                _inactiveCostBoxes.Add(leafName);
            }
        }

        /// <summary>
        /// Inactive pay components take precedence: when both sets have entries, only the pay
        /// component message is shown. Either message disables the approve button, and with both
        /// sets empty nothing changes.
        /// </summary>
        private void ShowInactiveWarning()
        {
            if (_inactivePayComponents.Any())
            {
                _approveTimesheetDetailMessage.Text = $"The following type of pay(s) are not available at the moment. Please ask your reportee to remove the row(s) and save/submit: {string.Join(", ", _inactivePayComponents.ToList())}";
                _btnDetailTimesheetApprove.Enabled = false;
            } else if (_inactiveCostBoxes.Any())
            {
                _approveTimesheetDetailMessage.Text = $"The following costing(s) are not available at the moment. Please ask your reportee(s) to remove/edit the row(s) and save/submit: {string.Join(", ", _inactiveCostBoxes.ToList())}";
                _btnDetailTimesheetApprove.Enabled = false;
            }
        }

        /// <summary>
        /// Looks up the row's pay component id in the configuration's PayComponents array. A match
        /// is deserialized onto the row. No match gives a placeholder carrying only the row's name
        /// and records that name as inactive. Rows with no id are left unchanged.
        /// </summary>
        private void GetPayComponentData(DailyTimesheetInfo timeSheetInfo)
        {
            if (timeSheetInfo.PayComponentId.IsNotNullValue())
            {
                var payComponentToken = JObject
                    .Parse(_jsonTimesheetInfo)["PayComponents"]
                    .Values<JObject>()
                    .FirstOrDefault(x => x["Id"].Value<string>() == timeSheetInfo.PayComponentId);

                if (payComponentToken == null)
                {
                    var payComponent = new PayComponent(timeSheetInfo.PayComponentName);
                    timeSheetInfo.PayComponentData = payComponent;
                    if (!_inactivePayComponents.Contains(payComponent.Name))
                    {
                        _inactivePayComponents.Add(payComponent.Name);
                    }
                }
                else
                {
                    timeSheetInfo.PayComponentData = payComponentToken.ToObject<PayComponent>();
                }
            }
        }

        private void ShowBlankPage()
        {
            _layoutTimesheetApproveDetailMain.Visibility = ViewStates.Gone;
            _layoutTimesheetApproveDetailBlank.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Builds the approval request for this single employee; for a Draft row with unsubmitted
        /// values, those values are sent along as the daily timesheet. The request is sent only
        /// after the user confirms.
        /// </summary>
        private void OnClickApproveTimesheet(object sender, EventArgs e)
        {
            BaseActivity.SendGAEvent(new GAEvent()
            {
                Action = GAEventAction.ApproveTimsheet,
                Category = GAEventCategory.ApproveTimesheet,
                Label = "Approve Timesheet"
            });
            var approveTimesheetModel = new ApproveTimesheetModel();
            approveTimesheetModel.EmployeeCodes.Add(_approveTimesheet.EmployeeCode);
            if (_approveTimesheet.Status == TimesheetStatus.Draft &&
                _approveTimesheet.UnsubmittedTimesheetValues.IsNotNullValue()
                && _approveTimesheet.UnsubmittedTimesheetValues.Count > 0)
            {
                approveTimesheetModel.DailyTimesheet.EmployeeDailyTimesheetValues =
                    new List<DailyTimesheetInfo>(_approveTimesheet.UnsubmittedTimesheetValues);
            }

            ShowWarningDialog(approveTimesheetModel, "Approve", "Are you sure you want to approve this timesheet?");
        }

        private void ShowWarningDialog(ApproveTimesheetModel approveTimesheetModel,
            string typeApprove, string message)
        {
            // The confirm button runs the approval; Cancel does nothing and the prepared request
            // is discarded.
            BaseActivity.ShowPrompt("Warning", message, (sender, args) =>
            {
                ApproveTimesheet(approveTimesheetModel);
            }, (sender, args) =>
            {
            }, typeApprove, "Cancel");
        }

        private void ApproveTimesheet(ApproveTimesheetModel approveTimesheetModel)
        {
            ShowProgressDialog("Loading data...");
            TimeSheet.ApproveTimesheet(int.Parse(payrunId), approveTimesheetModel, ApproveTimesheetSuccess,
                ApproveTimesheetFailure);
        }

        private void ApproveTimesheetSuccess(string result)
        {
            Toast.MakeText(this.Context, "Timesheet has been approved.", ToastLength.Short).Show();
            // After approval the fragment leaves by showing whatever the registry returns as the
            // previous screen and its menu entry.
            _fragmentToShow = FragmentRegistry.GetBackFragmentToShow(this, out _menuToSelect);
            ShowFragmentView(_fragmentToShow, _menuToSelect);
        }

        /// <summary>
        /// Hides the progress dialog and reports the error unless the response text contains Not
        /// Found or Internal Error, in which case nothing more is shown. It returns true in every
        /// case.
        /// </summary>
        private bool ApproveTimesheetFailure(Exception ex, string result)
        {
            HideProgressDialog();
            if (!result.Contains("Not Found") && !result.Contains("Internal Error"))
            {
                BaseActivity.HandleException(ex, result);
            }
            return true;
        }

        private void OnApproveDetailItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position maps directly into the sorted list bound to the adapter; a comment is
            // shown only when the row has comment text and CheckHidden is false.
            var timesheet = _listDailyTimesheet[e.Position];
            if (!timesheet.CheckHidden && !string.IsNullOrEmpty(timesheet.Comments))
            {
                ShowAlertDialogWithTitle("Comment",
                timesheet.Comments, null);
            }
        }
    }
}
