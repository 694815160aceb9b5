/*
 * Shows one daily timesheet entry so it can be created, edited and saved, or withdrawn.
 * OnCreateView reads the bundle arguments and binds the views. It then chains two calls: the home
 * cost box fetch, then the pay-run config fetch. The config handler fills the pay type and costing
 * spinners and only then attaches the event handlers. Every edit runs through
 * UpdateSaveButtonEnabled, which turns the toolbar save item on or off. Saving validates the
 * entry, merges it into the work-pattern list and sends it through the timesheet API. The static
 * IdDepartmentSelect holds the department picked in the search dialog until OK or Cancel settles
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MyPay.AndroidApp.Controls;
using MyPay.AndroidApp.Controls.TimeSheet;
using MyPay.AndroidApp.CustomControls;
using MyPay.AndroidApp.Fragments.Dialogs;
using MyPay.AndroidApp.Helper;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Constants;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using TimeSheetApi = MyPay.Core.ServiceAccessLayer.API.TimeSheet;
using Android.Views.InputMethods;
using System.Threading;
#pragma warning disable 618

namespace MyPay.AndroidApp.Fragments
{
    using AlertDialog = Android.App.AlertDialog;
    /// <summary>
    /// Listens for toolbar menu clicks, which route the save action, and for the hours dialog,
    /// which returns the amount through OnHoursDialogOkClick.
    /// </summary>
    public class TimeSheetDetailFragment : BaseFragment, AndroidX.AppCompat.Widget.Toolbar.IOnMenuItemClickListener, LeaveAmountDialogFragment.IHoursDialogListener
    {
        private LinearLayout _timesheetLinearLayout;
        private LinearLayout _notificationMessage;
        private TextView _notificationMessageText;
        private TextView _txtDate;
        private TextView _txtAmount;
        private Spinner _spPayType;
        private Spinner _spCosting;
        private TextView _txtCommentTimesheet;
        private BaseFragment _fragmentToShow;
        private Button _btnWithdrawTimeSheetOnEdit;
        /// <summary>
        /// Set through the out parameter of FragmentRegistry.GetBackFragmentToShow after a save,
        /// together with _fragmentToShow.
        /// </summary>
        private string _menuToSelect;

        private string _payrunId;
        private string _employeeId;
        private string _employeeCode;
        private bool _isNewTimesheet;
        private bool _isSalaried;
        /// <summary>
        /// Department currently ticked in the dialog, where 0 means no department, so the home
        /// costing applies. Being static, one value is shared by every instance and can be set from
        /// outside this class.
        /// </summary>
        public static int IdDepartmentSelect { set; get; }
        /// <summary>
        /// Reset to false whenever either button closes the department dialog.
        /// </summary>
        public static bool NotFoundDepartment { set; get; }
        /// <summary>
        /// Last confirmed department. Cancel copies it back into IdDepartmentSelect, and OK copies
        /// IdDepartmentSelect into it.
        /// </summary>
        private int _originalIdDepartmentSelect;
        /// <summary>
        /// Index of the edited entry inside _listWorkPattern. AddWorkPattern replaces the item at
        /// this index.
        /// </summary>
        private int _positionSelectTimesheet;
        private IMenu _actionBarMenu;
        private DateTime _startDayOfPayRun;
        private DateTime _endDayOfPayRun;
        private DateTime _selectDateValue;
        /// <summary>
        /// Entry being edited. The code checks it for null in several places before reading it.
        /// </summary>
        private DailyTimesheetInfo _initialTimesheet;
        private HomeCostBoxInfo _homeCostBoxInfo;
        private IList<PayComponent> _listPayType = new List<PayComponent>();
        private IList<ChildrenModel> _listDepartmentShow = new List<ChildrenModel>();
        private IList<ChildrenModel> _listCosting = new List<ChildrenModel>();
        /// <summary>
        /// Other entries for the day's work pattern, sent to the API together with the saved entry.
        /// </summary>
        private IList<DailyTimesheetInfo> _listWorkPattern = new List<DailyTimesheetInfo>();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Lets the fragment take part in the options menu.
            HasOptionsMenu = true;
        }

        public TimeSheetDetailFragment(bool isNewTimesheet, bool isMyTimesheet)
        {
            // A new timesheet wins over isMyTimesheet. For example, (false, false) gives "Approve
            // Timesheet".
            Title = isNewTimesheet ? "New Timesheet" : isMyTimesheet ? "My Timesheet Details" : "Approve Timesheet";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.fragment_timesheet_detail, container, false);

            // PayRunId and EmployeeId are later passed to int.Parse, so they must arrive as
            // numeric strings.
            _payrunId = Arguments.GetString("PayRunId");
            _employeeId = Arguments.GetString("EmployeeId");
            _employeeCode = Arguments.GetString("EmployeeCode");
            _isNewTimesheet = Arguments.GetBoolean("IsNewTimesheet");
            _isSalaried = Arguments.GetBoolean("IsSalaried");
            _positionSelectTimesheet = Arguments.GetInt("SelectTimesheet");
            _initialTimesheet = (Arguments.GetSerializable("InitialTimesheet") as JavaObjectWrapper).Cast<DailyTimesheetInfo>();
            _listWorkPattern = (Arguments.GetSerializable("TimesheetWorkPattern") as JavaObjectWrapper).Cast<IList<DailyTimesheetInfo>>();

            // Views are bound before any data arrives. The spinners stay empty until
            // GetTimesheetConfigSuccess runs.
            InitView(view);
            // The progress dialog is hidden in GetTimesheetConfigSuccess, at the end of the
            // two-call chain.
            ShowProgressDialog("Loading data...");
            // The home cost box is fetched first because the config handler filters departments by
            // _homeCostBoxInfo.Id and labels the home costing with its DisplayName.
            TimeSheetApi.GetHomeCostBoxForEmployee(_employeeId, GetHomeCostBoxInfoSuccess, HandleException);
            SetupMenuForToolbar(Resource.Menu.save_menu);
            return view;
        }

        /// <summary>
        /// The second call of the load chain starts only after the home cost box is stored.
        /// </summary>
        private void GetHomeCostBoxInfoSuccess(HomeCostBoxInfo homeCostBoxInfo)
        {
            _homeCostBoxInfo = homeCostBoxInfo;
            TimeSheetApi.GetTimeSheetConfigObject(int.Parse(_payrunId), GetTimesheetConfigSuccess, HandleException);
        }

        /// <summary>
        /// Locks the amount, comment and costing controls and shows the banner with the reason. The
        /// save item is left as it is.
        /// </summary>
        private void DisableEdit(string errorMessage)
        {
            _txtAmount.Enabled = false;
            _txtCommentTimesheet.Enabled = false;
            _spCosting.Enabled = false;
            _notificationMessage.Visibility = ViewStates.Visible;
            _notificationMessageText.Text = errorMessage;
        }

        private void GetTimesheetConfigSuccess(TimesheetConfig timesheetConfig)
        {
            if (timesheetConfig.IsNotNullValue())
            {
                // With no pay components or no days, the form is left without spinner data and
                // without event handlers, and only the progress dialog is closed.
                if (timesheetConfig.PayComponents.IsNullValue() || timesheetConfig.PayComponents.Count == 0 || timesheetConfig.Days.IsNullValue() || timesheetConfig.Days.Count == 0)
                {
                    HideProgressDialog();
                    return;
                }

                // When the edited entry's pay component is no longer offered, it is appended so
                // the pay type spinner can still show it, and editing is locked.
                if (_initialTimesheet != null && timesheetConfig.PayComponents.All(x => _initialTimesheet.PayComponentId != x.Id))
                {
                    timesheetConfig.PayComponents.Add(new PayComponent { Id = _initialTimesheet.PayComponentId, Name = _initialTimesheet.PayComponentName });
                    DisableEdit("Please remove this entry as the pay type is not available.");
                }

                _listPayType = timesheetConfig.PayComponents;
                // The first and last elements of Days become the pay run bounds used by the date
                // picker and by ValidateTimesheet, so Days is taken to be in date order.
                var firstDayObject = timesheetConfig.Days.First();
                var lastDayObject = timesheetConfig.Days.Last();
                _startDayOfPayRun = firstDayObject.Day;
                _endDayOfPayRun = lastDayObject.Day;
                if (timesheetConfig.HomeCostBox.IsNotNullValue())
                {
                    // The list is passed by ref so the helper can fill or replace
                    // _listDepartmentShow.
                    CostingHelper.FlattenAndFilterInactive(timesheetConfig.HomeCostBox.Children, ref _listDepartmentShow);
                }

                // The home cost box is dropped from the selectable departments because the
                // dialog's None option and the "(Home Costing)" spinner entry stand for it.
                _listDepartmentShow = _listDepartmentShow.Where(x => x.Id != _homeCostBoxInfo.Id).ToList();

                // Must run before InitViewEditTimesheet, whose selection index counts the "Select
                // Pay Type" item inserted at position 0.
                SetupPayTypeSpinner();
                if (_isNewTimesheet)
                {
                    InitViewNewTimesheet();
                }
                else
                {
                    InitViewEditTimesheet();
                }

                // Handlers are attached only after the fields are filled, so setting the initial
                // amount and comment text does not call UpdateSaveButtonEnabled.
                InitEventForView();
            }

            // Also reached when the config is null, so the dialog closes in every case except the
            // early return.
            HideProgressDialog();
        }

        public void InitView(View view)
        {
            _timesheetLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.ln_TimeSheetDetail);
            _txtDate = view.FindViewById<TextView>(Resource.Id.txt_Date);
            _txtAmount = view.FindViewById<TextView>(Resource.Id.txt_Amount);
            _spPayType = view.FindViewById<Spinner>(Resource.Id.spin_PayType);
            _spCosting = view.FindViewById<Spinner>(Resource.Id.spin_Costing);
            _txtCommentTimesheet = view.FindViewById<TextView>(Resource.Id.txt_Comment);
            _btnWithdrawTimeSheetOnEdit = view.FindViewById<Button>(Resource.Id.btn_WithdrawTimesheetEdit);
            _notificationMessage = view.FindViewById<LinearLayout>(Resource.Id.notificationContainer);
            _notificationMessageText = view.FindViewById<TextView>(Resource.Id.notificationMessage);
            // The withdraw button is offered only for an existing entry.
            if (_isNewTimesheet)
            {
                _btnWithdrawTimeSheetOnEdit.Visibility = ViewStates.Gone;
            }
            else
            {
                _btnWithdrawTimeSheetOnEdit.Visibility = ViewStates.Visible;
            }
        }

        private void InitViewNewTimesheet()
        {
            // A new entry starts on the first day of the pay run.
            _txtDate.Text = _startDayOfPayRun.ToString("ddd, dd MMM yyyy");
            _selectDateValue = _startDayOfPayRun;
            // Department 0 means the home costing, shown through SetupCostingSpinner(true).
            _originalIdDepartmentSelect = 0;
            IdDepartmentSelect = _originalIdDepartmentSelect;
            SetupCostingSpinner(true);
        }

        private void InitViewEditTimesheet()
        {
            // GetTimesheetConfigSuccess appends the entry's pay component if it was missing, so a
            // match is found. The index includes the inserted placeholder.
            var position = _listPayType.IndexOf(_listPayType.FirstOrDefault(paytype => paytype.Id.Equals(_initialTimesheet.PayComponentId)));
            _spPayType.SetSelection(position);
            _txtDate.Text = _initialTimesheet.Day.ToString("ddd, dd MMM yyyy");
            _selectDateValue = _initialTimesheet.Day;
            // Pay type and date are fixed for an existing entry. Only the amount, costing and
            // comment can change.
            _spPayType.Enabled = false;
            _txtDate.Enabled = false;
            // Adds grouping and keeps up to four decimals. For example, 1234.5 shows as "1,234.5".
            _txtAmount.Text = _initialTimesheet.Value.ToString("#,##0.####");
            if (!string.IsNullOrEmpty(_initialTimesheet.Comments))
            {
                _txtCommentTimesheet.Text = _initialTimesheet.Comments;
            }

            if (_initialTimesheet.HomeCostBoxId.IsNotNullValue())
            {
                // The entry's costing id is a string. It is parsed here, and
                // SetupCostingSpinner(false) looks it up in _listDepartmentShow.
                _originalIdDepartmentSelect = int.Parse(_initialTimesheet.HomeCostBoxId);
                IdDepartmentSelect = _originalIdDepartmentSelect;
                SetupCostingSpinner(false);
            }
            else
            {
                _originalIdDepartmentSelect = 0;
                IdDepartmentSelect = _originalIdDepartmentSelect;
                SetupCostingSpinner(true);
            }
        }

        public void InitEventForView()
        {
            // Tapping the background while the comment has focus closes the keyboard and moves
            // focus off the comment.
            _timesheetLinearLayout.Touch += (sender, e) =>
            {
                if (_txtCommentTimesheet.HasFocus)
                {
                    HideKeyBoardByView(_timesheetLinearLayout);
                    _timesheetLinearLayout.RequestFocus();
                }
            };
            _txtDate.Click += (sender, e) =>
            {
                EditTimesheetDate();
            };
            _spPayType.ItemSelected += PayTypeChanged;
            _txtAmount.Click += (sender, e) =>
            {
                // The dialog opens with the current amount, or 0 when the field is empty.
                EditAmount("Amount", string.IsNullOrEmpty(_txtAmount.Text) ? default(double) : double.Parse(_txtAmount.Text));
            };
            _txtAmount.TextChanged += AmountTextChanged;
            _spCosting.ItemSelected += CostingChanged;
            _spCosting.Touch += OnTouchSpinner;
            _txtCommentTimesheet.TextChanged += CommentTextChanged;
            _btnWithdrawTimeSheetOnEdit.Click += OnClickDeleteTimeSheet;
        }

        /// <summary>
        /// Opens the amount dialog with a title and a starting value. The chosen value comes back
        /// through OnHoursDialogOkClick.
        /// </summary>
        private void EditAmount(string amountTitle, double leaveAmount)
        {
            LeaveAmountDialogFragment hoursDialogFragment = new LeaveAmountDialogFragment();
            var dialogBundle = new Bundle();
            dialogBundle.PutString("DialogTitle", amountTitle);
            dialogBundle.PutDouble("Hours", leaveAmount);
            hoursDialogFragment.Arguments = dialogBundle;
            var transaction = FragmentManager.BeginTransaction();
            transaction.Add(hoursDialogFragment, "HoursDialogFragment");
            transaction.Commit();
        }

        public void OnHoursDialogOkClick(LeaveAmountDialogFragment dialog, decimal hoursValue)
        {
            // Writes at most four decimals with no grouping, for example 7.5 becomes "7.5". The
            // text change then fires AmountTextChanged.
            _txtAmount.Text = hoursValue.ToString("0.####");
        }

        void AmountTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            UpdateSaveButtonEnabled();
        }

        void PayTypeChanged(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // PayComponent.Id is a string, so the "-1" placeholder is parsed here before
            // comparing.
            var selectedPayComponent = _spPayType.GetItemAtPosition(e.Position).Cast<PayComponent>();
            //Notes : get all component that has id = -1 when you first open the app or first screen create timesheet
            if (int.Parse(selectedPayComponent.Id) == -1 && _isNewTimesheet) return;
            // For a new entry, selecting the placeholder does not enable save. Any other
            // selection, or any selection when editing, re-evaluates the save item.
            UpdateSaveButtonEnabled();
        }

        void CostingChanged(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The costing spinner always holds a single item, so the position here is always that
            // item.
            var selectedChildren = _spCosting.GetItemAtPosition(e.Position).Cast<ChildrenModel>();
            //Notes : get all component that has id = -1 when you first open the app or first screen create timesheet
            if (selectedChildren.Id == -1 && _isNewTimesheet) return;
            UpdateSaveButtonEnabled();
        }

        void CommentTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Runs before the length check, so an over-long comment still updates the save item
            // once.
            UpdateSaveButtonEnabled();

            // Text beyond UIConstants.MaxLengthText is cut off with Remove. Setting Text fires
            // this handler again, but the second pass is within the limit and stops.
            if (!string.IsNullOrEmpty(_txtCommentTimesheet.Text) && _txtCommentTimesheet.Text.Length > UIConstants.MaxLengthText)
            {
                ShowAlertDialog("Please enter a comment with less than 255 characters.", null);
                _txtCommentTimesheet.Text = _txtCommentTimesheet.Text.Remove(UIConstants.MaxLengthText);
                _txtCommentTimesheet.ClearFocus();
                HideKeyBoardByView(_txtCommentTimesheet);
            }
        }

        /// <summary>
        /// When the finger lifts over the costing spinner, the department dialog opens.
        /// </summary>
        private void OnTouchSpinner(object sender, View.TouchEventArgs touchEventArgs)
        {
            Spinner spinnerSelect = sender as Spinner;
            if (touchEventArgs.Event.Action.Equals(MotionEventActions.Up))
            {
                if (spinnerSelect.Equals(_spCosting))
                {
                    ShowDepartmentDialog();
                }
            }
        }

        /// <summary>
        /// Builds the department picker when at least one department exists. The None radio is
        /// ticked only while IdDepartmentSelect is 0.
        /// </summary>
        private void ShowDepartmentDialog()
        {
            if (_listDepartmentShow.IsNotNullValue() && _listDepartmentShow.Count > 0)
            {
                View alertLayout = Activity.LayoutInflater.Inflate(Resource.Layout.department_select_dialog, null);
                Button btnCancel = alertLayout.FindViewById<Button>(Resource.Id.btn_Cancel);
                Button btnOk = alertLayout.FindViewById<Button>(Resource.Id.btn_Ok);
                ListView lvDepartment = alertLayout.FindViewById<ListView>(Resource.Id.lv_Department);
                RadioButton rbNoSelectDepartment = alertLayout.FindViewById<RadioButton>(Resource.Id.rb_NoneDepartment);
                rbNoSelectDepartment.Checked = IdDepartmentSelect == 0;

                TextView titleHomeDepartment = alertLayout.FindViewById<TextView>(Resource.Id.lbl_HomeDepartment);
                titleHomeDepartment.Text = _homeCostBoxInfo.DisplayName;
                EditText txtSearchDepartment = alertLayout.FindViewById<EditText>(Resource.Id.search_View);
                txtSearchDepartment.EditorAction += SearchDepartmentEditor;
                DepartmentListAdapter departmentAdapter = new DepartmentListAdapter(Activity, _listDepartmentShow);
                // The adapter starts with the pending selection, so reopening the dialog shows the
                // last confirmed department.
                departmentAdapter.SelectedDepartmentId = IdDepartmentSelect;
                lvDepartment.Adapter = departmentAdapter;
                AddEventForSearchDialog(lvDepartment, departmentAdapter, rbNoSelectDepartment, txtSearchDepartment);
                InitViewSearchDialog(alertLayout, btnCancel, btnOk);
            }
            else
            {
                ShowAlertDialog("No departments found.", null);
            }
        }

        /// <summary>
        /// Wires the dialog controls. Scrolling hides the keyboard. Ticking a department unticks
        /// None. Clicking None resets the selection to 0 and redraws the list. Typing re-filters
        /// the list.
        /// </summary>
        private void AddEventForSearchDialog(ListView lvDepartment, DepartmentListAdapter departmentAdapter, RadioButton rbNoSelectDepartment,
            EditText txtSearchDepartment)
        {
            lvDepartment.ScrollStateChanged += (sender, e) =>
            {
                HideKeyBoardByView(lvDepartment);
            };

            departmentAdapter.RadioButtonChanged += (allUnchecked) =>
            {
                rbNoSelectDepartment.Checked = false;
            };

            rbNoSelectDepartment.Click += (sender, e) =>
            {
                departmentAdapter.SelectedDepartmentId = 0;
                IdDepartmentSelect = 0;
                departmentAdapter.NotifyDataSetChanged();
            };
            txtSearchDepartment.TextChanged += (sender, e) =>
            {
                SearchDepartmentChange(departmentAdapter, txtSearchDepartment);
            };
        }

        /// <summary>
        /// The builder theme is chosen by SDK level. The dialog cannot be cancelled, so only the
        /// two buttons close it.
        /// </summary>
        private void InitViewSearchDialog(View alertLayout, Button btnCancel, Button btnOk)
        {
            AlertDialog.Builder dialogBuilder = Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Lollipop
                ? new AlertDialog.Builder(Activity, Resource.Style.CustomDialogTheme)
                : new AlertDialog.Builder(Activity, Resource.Style.CustomDialogThemeHoneyComb);

            dialogBuilder.SetView(alertLayout);
            dialogBuilder.SetCancelable(false);

            AlertDialog dialogDepartment = dialogBuilder.Create();
            btnCancel.Click += (obj, ev) =>
            {
                NotFoundDepartment = false;
                // Cancel throws away any pick made in the dialog by restoring the last confirmed
                // department.
                IdDepartmentSelect = _originalIdDepartmentSelect;
                dialogDepartment.Dismiss();
            };
            btnOk.Click += (obj, ev) =>
            {
                NotFoundDepartment = false;
                _originalIdDepartmentSelect = IdDepartmentSelect;
                // OK confirms the pick and rebuilds the spinner. A selection of 0 gives the home
                // costing entry, and any other id gives the matching department.
                SetupCostingSpinner(IdDepartmentSelect == 0);
                dialogDepartment.Dismiss();
            };
            dialogDepartment.Show();
        }

        /// <summary>
        /// The keyboard's Search action only hides the keyboard and is marked handled. Other
        /// actions stay unhandled.
        /// </summary>
        private void SearchDepartmentEditor(object sender, TextView.EditorActionEventArgs editorEvent)
        {
            var txtSearch = sender as EditText;
            editorEvent.Handled = false;
            if (editorEvent.ActionId == Android.Views.InputMethods.ImeAction.Search)
            {
                HideKeyBoardByView(txtSearch);
                editorEvent.Handled = true;
            }
        }

        private void HideKeyBoardByView(View view)
        {
            InputMethodManager manager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            manager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// The adapter filter runs on a thread-pool thread. Any exception is only written to the
        /// console.
        /// </summary>
        private void SearchDepartmentChange(DepartmentListAdapter departmentAdapter, EditText txtSearchDepartment)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // Appending an empty string turns a null Text into a string.
                    departmentAdapter.Filter.InvokeFilter(txtSearchDepartment.Text + "");
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("Error: " + e.Message);
                }
            });
        }

        private void EditTimesheetDate()
        {
            // Passes the current date and both pay run bounds to the picker. SetFromDateCallback
            // receives the result.
            DatePickerDialogFragment dialogDateFrom = new DatePickerDialogFragment(this.BaseActivity, _selectDateValue, "", SetFromDateCallback,
                CustomDatePickerDialog.DatePickerDialogType.From, _startDayOfPayRun, _endDayOfPayRun);
            dialogDateFrom.Show(FragmentManager, null);
        }

        private void SetFromDateCallback(object sender, Android.App.DatePickerDialog.DateSetEventArgs e)
        {
            var control = (sender as DatePicker);
            // The result is ignored when the picker view is no longer shown.
            if (control.IsShown)
            {
                // Android months are zero-based. For example, MonthOfYear 2 becomes March (3).
                var selectedDate = new DateTime(e.Year, e.MonthOfYear + 1, e.DayOfMonth);
                _txtDate.Text = selectedDate.ToString("ddd, dd MMM yyyy");
                _selectDateValue = selectedDate;
                UpdateSaveButtonEnabled();
            }
        }

        private void SetupSpinner(Spinner spinner, Java.Lang.Object[] items)
        {
            // Removes horizontal padding but keeps the vertical padding.
            spinner.SetPadding(0, spinner.PaddingTop, 0, spinner.PaddingBottom);
            var dataAdapter = new MyPaySpinnerAdapter(Activity, Resource.Layout.spinner_list_item, items);
            dataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner.Adapter = dataAdapter;
        }

        private void SetupPayTypeSpinner()
        {
            // The "-1" placeholder goes in at index 0 of the list taken from the config.
            // ValidateTimesheet rejects it, and PayTypeChanged ignores it for new entries.
            var selectPayType = new PayComponent { Id = "-1", Name = "Select Pay Type" };
            _listPayType.Insert(0, selectPayType);
            Java.Lang.Object[] itemPayTypes = _listPayType.Select(type => new JavaObjectWrapper(type)).ToArray();
            SetupSpinner(_spPayType, itemPayTypes);
        }

        /// <summary>
        /// Always leaves exactly one item in the costing spinner. isFirstShow gives the home
        /// costing item. A known IdDepartmentSelect gives that department. An existing entry whose
        /// costing is not in the list shows its own costing name and locks editing. Otherwise
        /// "Select Costing" is shown. For example, editing an entry with costing 12 when 12 was
        /// filtered out takes the third branch.
        /// </summary>
        private void SetupCostingSpinner(bool isFirstShow)
        {
            _listCosting.Clear();
            if (isFirstShow)
            {
                AddDummyCosting(_homeCostBoxInfo.DisplayName + " (Home Costing)");
            }
            else if (_listDepartmentShow.FirstOrDefault(department => department.Id == IdDepartmentSelect).IsNotNullValue())
            {
                _listCosting.Add(_listDepartmentShow.FirstOrDefault(department => department.Id == IdDepartmentSelect));
            }
            else if (_initialTimesheet != null)
            {
                AddDummyCosting(_initialTimesheet.HomeCostBoxDisplayName);
                DisableEdit("Please remove this entry as the costing is not available.");
            }
            else
            {
                AddDummyCosting("Select Costing");
            }

            Java.Lang.Object[] itemCostings = _listCosting.Select(costing => new JavaObjectWrapper(costing)).ToArray();
            SetupSpinner(_spCosting, itemCostings);
        }

        /// <summary>
        /// Id -1 marks an item that is not a real department. SaveTimeSheet sends such a costing as
        /// a null HomeCostBoxId.
        /// </summary>
        private void AddDummyCosting(string name)
        {
            //Notes : add first time enter the screen create timesheet or costing not found in listdepartment
            var costing = new ChildrenModel { Id = -1, DisplayName = name };
            _listCosting.Add(costing);
        }

        public override void OnResume()
        {
            base.OnResume();
            SetupMenuForToolbar(Resource.Menu.save_menu);
            MyPaySupportActionBar.SetOnMenuItemClickListener(this);
            // Save starts disabled on every resume, and edits enable it through
            // UpdateSaveButtonEnabled.
            _actionBarMenu.FindItem(Resource.Id.action_save).SetEnabled(false);
        }

        protected override void SetupMenuForToolbar(int? resId)
        {
            base.SetupMenuForToolbar(resId);
            // The cached menu is used by OnResume and UpdateSaveButtonEnabled to find the save
            // item.
            _actionBarMenu = MyPaySupportActionBar.Menu;
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_save)
            {
                // Returns true so the click counts as handled. Other items go to the base options
                // handling.
                SaveButtonPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void UpdateSaveButtonEnabled()
        {
            // An entry with inactive costing can never be saved. A new entry becomes saveable
            // after any change, and an edited one only when it differs from the original.
            if (_initialTimesheet != null && _initialTimesheet.InactiveCosting)
            {
                _actionBarMenu.FindItem(Resource.Id.action_save).SetEnabled(false);
            }
            else if (_isNewTimesheet)
            {
                _actionBarMenu.FindItem(Resource.Id.action_save).SetEnabled(true);
            }
            else
            {
                _actionBarMenu.FindItem(Resource.Id.action_save).SetEnabled(HasTimesheetDetailsChanged());
            }
        }

        private bool HasTimesheetDetailsChanged()
        {
            // The amount is compared as a number, so an original 8 against the text "8.0" counts
            // as unchanged.
            var amountChanged = _initialTimesheet.Value != decimal.Parse(_txtAmount.Text) || string.IsNullOrEmpty(_txtAmount.Text);
            // Costing counts as changed in three cases: the entry had none and a real department
            // is picked, the entry had one and the -1 item is shown, or the ids differ as strings.
            // For example, "12" against 15 gives "15", which counts as a change.
            var costingChanged = string.IsNullOrEmpty(_initialTimesheet.HomeCostBoxId) && _spCosting.SelectedItem.Cast<ChildrenModel>().Id != -1
                                  || !string.IsNullOrEmpty(_initialTimesheet.HomeCostBoxId) && _spCosting.SelectedItem.Cast<ChildrenModel>().Id == -1
                                  || !string.IsNullOrEmpty(_initialTimesheet.HomeCostBoxId) && _spCosting.SelectedItem.Cast<ChildrenModel>().Id != -1
                                  && !_initialTimesheet.HomeCostBoxId.Equals(_spCosting.SelectedItem.Cast<ChildrenModel>().Id + "");
            // Comments are compared exactly, with null and empty treated alike.
            var commentChanged = string.IsNullOrEmpty(_initialTimesheet.Comments) && !string.IsNullOrEmpty(_txtCommentTimesheet.Text)
                                || !string.IsNullOrEmpty(_initialTimesheet.Comments) && string.IsNullOrEmpty(_txtCommentTimesheet.Text)
                                || !string.IsNullOrEmpty(_initialTimesheet.Comments) && !string.IsNullOrEmpty(_txtCommentTimesheet.Text) &&
                                !_initialTimesheet.Comments.Equals(_txtCommentTimesheet.Text);

            return amountChanged || costingChanged || commentChanged;
        }

        private void SaveButtonPressed()
        {
            // An entry that already has time entries needs confirmation first. Cancel does
            // nothing.
            if (_initialTimesheet != null && _initialTimesheet.HasTimeEntry)
            {
                BaseActivity.ShowPrompt("Warning", "Time entries already exist on this day. If you choose to continue they will be deleted.",
                    (sender, args) =>
                    {
                        SaveTimeSheet();
                    }, (sender, args) =>
                    {
                    }, "OK", "Cancel");
            }
            else
            {
                SaveTimeSheet();
            }
        }

        private void SaveTimeSheet()
        {
            ShowProgressDialog("Saving timesheet...");
            // Read once for ValidateTimesheet's blankable check. The entry itself takes the id
            // again from SelectedItem.
            var payComponentSelect = _spPayType.SelectedItem.Cast<PayComponent>();
            var timesheet = new DailyTimesheetInfo
            {
                Id = _isNewTimesheet ? null : _initialTimesheet.Id,
                PayComponentId = _spPayType.SelectedItem.Cast<PayComponent>().Id,
                Value = string.IsNullOrEmpty(_txtAmount.Text) ? default(decimal) : decimal.Parse(_txtAmount.Text),
                Day = _selectDateValue,
                Status = _isNewTimesheet ? "0" : _initialTimesheet.Status,
                EmployeeId = int.Parse(_employeeId),
                HomeCostBoxId = _spCosting.SelectedItem.Cast<ChildrenModel>().Id == -1 ? null : _spCosting.SelectedItem.Cast<ChildrenModel>().Id + "",
                Comments = _txtCommentTimesheet.Text.Trim()
            };
            var dailyTimesheets = new DailyTimesheet();
            // Nothing is sent unless validation passes. On failure the first message found is
            // shown.
            if (ValidateTimesheet(timesheet, payComponentSelect, out var errorMessage))
            {
                AddWorkPattern(timesheet, dailyTimesheets);
                // Status "1" entries and new entries are saved. Other edited entries go through
                // SubmitAllTimeSheet with the employee code.
                if (timesheet.Status.Equals("1") || _isNewTimesheet)
                {
                    TimeSheetApi.SaveTimeSheet(int.Parse(_payrunId), dailyTimesheets, SaveTimesheetSuccess, SaveTimesheetFailure);
                }
                else
                {
                    var submitTimesheetModel = new SubmitTimesheetModel(dailyTimesheets, new List<string> { _employeeCode });
                    TimeSheetApi.SubmitAllTimeSheet(int.Parse(_payrunId), submitTimesheetModel, SaveTimesheetSuccess, SaveTimesheetFailure);
                }
            }
            else
            {
                ShowAlertDialog(errorMessage, null);
            }
        }

        /// <summary>
        /// Builds the list sent to the API. The work pattern is copied, so _listWorkPattern itself
        /// is not changed. A new entry is appended, and an edited entry replaces the item at
        /// _positionSelectTimesheet. For example, with five entries and position 2, the third is
        /// replaced. With an empty pattern, the entry is sent alone.
        /// </summary>
        private void AddWorkPattern(DailyTimesheetInfo dailyTimesheetInfo, DailyTimesheet dailyTimesheet)
        {
            if (_listWorkPattern.Count > 0)
            {
                dailyTimesheet.EmployeeDailyTimesheetValues = new List<DailyTimesheetInfo>(_listWorkPattern);
                if (_isNewTimesheet)
                {
                    dailyTimesheet.EmployeeDailyTimesheetValues.Add(dailyTimesheetInfo);
                }
                else
                {
                    dailyTimesheet.EmployeeDailyTimesheetValues.RemoveAt(_positionSelectTimesheet);
                    dailyTimesheet.EmployeeDailyTimesheetValues.Insert(_positionSelectTimesheet, dailyTimesheetInfo);
                }
            }
            else
            {
                dailyTimesheet.EmployeeDailyTimesheetValues = new List<DailyTimesheetInfo> { dailyTimesheetInfo };
            }
        }

        /// <summary>
        /// Checks run in order, and only the first failure is reported.
        /// </summary>
        private bool ValidateTimesheet(DailyTimesheetInfo dailyTimesheetInfo, PayComponent payComponentSelect, out string errorMessage)
        {
            bool valid = true;
            if (dailyTimesheetInfo.PayComponentId.Equals("-1"))
            {
                errorMessage = "Please select a pay type.";
                valid = false;
            }
            else if (dailyTimesheetInfo.Day.Ticks < _startDayOfPayRun.Ticks || dailyTimesheetInfo.Day.Ticks > _endDayOfPayRun.Ticks)
            {
                errorMessage = "Please select date within a valid pay run date range.";
                valid = false;
            }
            else if (dailyTimesheetInfo.Value.Equals(decimal.MinValue) || dailyTimesheetInfo.Value == decimal.Zero)
            {
                errorMessage = "Please enter a valid timesheet amount.";
                valid = false;
            }
            else if (dailyTimesheetInfo.Comments.Length > UIConstants.MaxLengthText)
            {
                errorMessage = "Please enter a comment with less than 255 characters.";
                valid = false;
            }
            else if (payComponentSelect.IsTimesheetBlankable && _isSalaried && _isNewTimesheet)
            {
                errorMessage = "Timesheet could not be saved.";
                valid = false;
            }
            else
            {
                errorMessage = string.Empty;
            }

            return valid;
        }

        private void SaveTimesheetSuccess(string result)
        {
            HideProgressDialog();
            if (_isNewTimesheet)
            {
                ShowToastMessage("Timesheet has been saved.", null);
            }
            else
            {
                ShowToastMessage("Timesheet has been updated.", null);
            }

            // Returns to the fragment the registry gives for this one, with the menu item to
            // highlight.
            _fragmentToShow = FragmentRegistry.GetBackFragmentToShow(this, out _menuToSelect);
            ShowFragmentView(_fragmentToShow, _menuToSelect);
        }

        private bool SaveTimesheetFailure(Exception e, string message)
        {
            HideProgressDialog();
            // Only these two server messages are passed on to BaseActivity.HandleException. Every
            // other failure gets the generic alert.
            if (message.Contains("Access denied") || message.Contains("A timesheet entry already exists for the same PGCP/day/costing/employee."))
            {
                BaseActivity.HandleException(e, message);
            }
            else
            {
                ShowAlertDialog("Timesheet could not be saved.", null);
            }

            return true;
        }

        private void OnClickDeleteTimeSheet(object sender, EventArgs e)
        {
            // An empty delete model is built now and filled in DeleteTimeSheet only if the user
            // confirms.
            EmployeeTimesheetDeleteModel dailyTimesheetsToDelete = new EmployeeTimesheetDeleteModel();
            var title = Resources.GetString(Resource.String.title_timesheet_delete_withdraw);
            var deleteMessage = Resources.GetString(Resource.String.description_timesheet_delete_withdraw);
            var yes = "Yes";
            var no = "No";
            // When time entries exist, the resource text is replaced with the warning and the
            // buttons read OK and Cancel.
            if (_initialTimesheet.HasTimeEntry)
            {
                deleteMessage = "Time entries already exist on this day. If you choose to continue they will be deleted.";
                yes = "OK";
                no = "Cancel";
            }

            BaseActivity.ShowPrompt(title, deleteMessage, (dialog, args) => { DeleteTimeSheet(dailyTimesheetsToDelete); }, (dialog, args) => { }, yes, no);
        }

        private void DeleteTimeSheet(EmployeeTimesheetDeleteModel dailyTimesheetsToDelete)
        {
            // Only an entry that already has an Id can be deleted. The Id is parsed to int for the
            // request.
            if (!string.IsNullOrEmpty(_initialTimesheet.Id))
            {
                ShowProgressDialog("Updating...");
                dailyTimesheetsToDelete.EmployeeTimesheetValueIdsToDelete.Add(int.Parse(_initialTimesheet.Id));
                TimeSheetApi.DeleteTimeSheet(int.Parse(_payrunId), dailyTimesheetsToDelete, DeleteTimesheetSuccess, HandleException);
            }
            else
            {
                ShowAlertDialog(Resources.GetString(Resource.String.description_alert_timesheet_notfound), null);
            }
        }

        private void DeleteTimesheetSuccess(string result)
        {
            HideProgressDialog();
            // A result of "400" is treated as the entry not being found. Any other result counts
            // as deleted.
            if (result.Equals("400"))
            {
                ShowAlertDialog(Resources.GetString(Resource.String.description_alert_timesheet_notfound), null);
            }
            else
            {
                ShowToastMessage(Resources.GetString(Resource.String.alert_deleted_timesheet), null);
                // After a delete, the app goes to MyTimeSheetFragment instead of asking the
                // registry.
                ShowFragmentView(new MyTimeSheetFragment(), "MY TIMESHEET");
            }
        }
    }
}
