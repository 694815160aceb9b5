/*
 * Shows one payslip as a header and an expandable list of pay components, lets the user step to
 * earlier or later payslips, and emails the current one behind a password. A fragment built with a
 * payslip renders it at once; without one, it requests a payslip with GetEarlierPayslip(0, ...).
 * Previous and next do not redraw this fragment: they fetch a payslip and hand it to
 * HomeActivity.ShowPayslipFragment. Emailing goes from an option dialog to a password dialog to
 * EmailPayslip. On failure the message is shown and the same password dialog reopens with an empty
 * field. _currentPayPacketId is the anchor shared by navigation and emailing.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using MyPay.AndroidApp.Controls.PayslipDetails;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.Payslip;
using MyPay.Core;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Helper;

namespace MyPay.AndroidApp.Fragments
{
    public class PayslipFragment : BaseFragment, ExpandableListView.IOnGroupExpandListener, ExpandableListView.IOnGroupCollapseListener
    {
        #region =====VARIABLES=====

        /// <summary>
        /// Holds the pay packet id of the displayed payslip. It stays 0 when the payslip has no
        /// lines.
        /// </summary>
        private int _currentPayPacketId;
        private ExpandableListView _listView;
        private View _view;
        private PayslipExpandableDataAdapter _adapter;
        /// <summary>
        /// Kept in a field so the blank-password and failure callbacks can show the same dialog
        /// again.
        /// </summary>
        private AlertDialog _alertDialogPassword;
        private EditText _editTextPassword;
        private EmployeePayslip _employeePayslip;

        #endregion =====VARIABLES=====

        #region =====CONSTRUCTORS=====

        /// <summary>
        /// Chains with null, so OnCreateView fetches a payslip instead of rendering a given one.
        /// </summary>
        public PayslipFragment() : this(null)
        {
        }

        public PayslipFragment(EmployeePayslip employeePayslip)
        {
            _employeePayslip = employeePayslip;
            Title = "PAYSLIP";
        }

        #endregion =====CONSTRUCTORS=====

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _view = inflater.Inflate(Resource.Layout.payslip, null);
            _listView = _view.FindViewById<ExpandableListView>(Resource.Id.listViewPayslipData);

            if (_employeePayslip == null)
            {
                ShowProgressDialog("Loading data...");
                // If the request fails, HandleException is called instead of CreatePayslipView.
                Core.API.Payslip.GetEarlierPayslip(0, CreatePayslipView, HandleException);
            }
            else
            {
                CreatePayslipView(_employeePayslip);
            }
            return _view;
        }

        private void CreatePayslipView(EmployeePayslip payslip)
        {
            HideProgressDialog();
            // fix to dismiss elevation of MyPaySupportActionBar, which can make overlaying above this Fragment.
            // to make same height with another Fragment like NotificationFragment.
            ViewCompat.SetElevation(MyPaySupportActionBar, 0);

            // there is no payslip available, notify user.
            if (payslip.Lines == null)
            {
                // Returns before the id is stored or the header, email button and adapter are set
                // up.
                ShowToastMessage("No payslip available", null);
                return;
            }

            _currentPayPacketId = payslip.PayPacketId;
            _employeePayslip = payslip;

            var payComponentDataHelper = new PayComponentDataHelper(payslip.Lines);
            // The list's divider height is passed to the adapter.
            _adapter = new PayslipExpandableDataAdapter(BaseActivity, payComponentDataHelper, _listView.DividerHeight);
            SetupPayslipHeaderView(payslip);
            SetupEmailPayslipButton();
            _listView.SetAdapter(_adapter);
            _listView.SetOnGroupExpandListener(this);
            _listView.SetOnGroupCollapseListener(this);
        }

        public void OnGroupCollapse(int groupPosition)
        {
            // Collapse and expand both go through OnExpandableViewStatusChanged, so the adapter
            // records the state of each group.
            OnExpandableViewStatusChanged(groupPosition, false);
        }

        public void OnGroupExpand(int groupPosition)
        {
            OnExpandableViewStatusChanged(groupPosition, true);
        }

        private void OnExpandableViewStatusChanged(int groupPosition, bool isGroupExpanded)
        {
            _adapter.UpdateGroupStatus(groupPosition, isGroupExpanded);
        }

        private void SetupPayslipHeaderView(EmployeePayslip payslip)
        {
            var textViewTitle = _view.FindViewById<TextView>(Resource.Id.textViewLeaveRequest);
            textViewTitle.SetTypeface(textViewTitle.Typeface, Android.Graphics.TypefaceStyle.Bold);
            var textViewPayDay = _view.FindViewById<TextView>(Resource.Id.textViewDayValue);
            var textViewNetValue = _view.FindViewById<TextView>(Resource.Id.textViewNetValue);
            var textViewPEDate = _view.FindViewById<TextView>(Resource.Id.textViewPayEndDayValue);

            textViewPayDay.Text = payslip.DCDate.ToPayDayDateTimeString();
            textViewPEDate.Text = payslip.PEDate.ToPEDateTimeString();
            //Filter from NetPay category only.
            var netPayLines = payslip.Lines.Where(l => l.Category.Equals(ComponentCategoryGroup.NetPay)).ToList();
            var formatInfo = FormatHelper.GetMoneyFormat();
            // Example: two NetPay lines of 1200.50 and 300 sum to 1500.50, formatted as currency
            // with FormatHelper's format. With no NetPay lines, the literal "$0.00" is shown.
            textViewNetValue.Text = netPayLines.Count > 0 ? netPayLines.Sum(l => l.ComponentAmount).ToString("C", formatInfo) : "$0.00";

            var prevPayslipButton = _view.FindViewById<ImageView>(Resource.Id.imageViewDayBackward);
            prevPayslipButton.Click += (sender, e) =>
            {
                ExecuteLoadPayslip(true);
            };

            var nextPayslipButton = _view.FindViewById<ImageView>(Resource.Id.imageViewDayForward);
            nextPayslipButton.Click += (sender, e) =>
            {
                ExecuteLoadPayslip(false);
            };

            // These checks are independent. A payslip that is both latest and last has both
            // buttons disabled.
            if (payslip.IsLatest)
            {
                nextPayslipButton.Enabled = false;
                nextPayslipButton.SetImageResource(Resource.Drawable.next_off);
            }

            if (payslip.IsLast)
            {
                prevPayslipButton.Enabled = false;
                prevPayslipButton.SetImageResource(Resource.Drawable.previous_off);
            }
        }

        private void SetupEmailPayslipButton()
        {
            TextView emailPayslipButton = _view.FindViewById<TextView>(Resource.Id.textViewEmailPayslip);
            emailPayslipButton.Click += (sender, e) =>
            {
                ShowPayslipPasswordOptionDialog();
            };
        }

        private void ShowPayslipPasswordOptionDialog()
        {
            // The list has one item, "Enter Password", and nothing is preselected (-1). Picking it
            // closes this dialog and opens the password dialog, and No does nothing.
            new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme)
                .SetTitle("Your payslip will be password protected.")
                .SetSingleChoiceItems(new[] { "Enter Password" }, -1, (sender, args) =>
                {
                    (sender as AlertDialog).Dismiss();
                    if (args.Which == 0)
                    {
                        ShowInputPasswordDialog();
                    }
                })
                .SetNegativeButton(Resource.String.No, (sender, e) =>
                {
                })
                .Show();
        }

        private void ShowInputPasswordDialog()
        {
            var passwordView = Activity.LayoutInflater.Inflate(Resource.Layout.alert_dialog_password, null);
            _editTextPassword = passwordView.FindViewById<EditText>(Resource.Id.editTextPassword);

            // The dialog cannot be cancelled, so only No or Ok closes it. Both buttons hide the
            // keyboard first.
            _alertDialogPassword = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme)
                .SetNegativeButton(Resource.String.No, (sender, e) =>
                {
                    ForceHideKeyboard(_editTextPassword);
                })
                .SetPositiveButton(Resource.String.Ok, (sender, e) =>
                {
                    ForceHideKeyboard(_editTextPassword);
                    // A password of only spaces counts as blank: "   " trims to length 0. The
                    // alert's callback shows the same dialog again, clears the field and raises
                    // the keyboard.
                    if (_editTextPassword.Text.Trim().Length == 0)
                    {
                        ShowAlertDialog("Password field can not be blank!", (dialog, args) =>
                        {
                            _alertDialogPassword?.Show();
                            _editTextPassword.Text = string.Empty;
                            ForceShowKeyboard(_editTextPassword);
                        });
                        return;
                    }

                    ShowProgressDialog("Loading data...");
                    // The trimmed password is sent. Any failure EmailPayslip reports goes to
                    // OnInvalidPassword.
                    Core.API.Payslip.EmailPayslip(_currentPayPacketId, EmailPayslipMessage, OnInvalidPassword, _editTextPassword.Text.Trim());
                })
                .SetView(passwordView)
                .SetCancelable(false)
                .Create();

            _alertDialogPassword.Show();
            ForceShowKeyboard(_editTextPassword);
        }

        private bool OnInvalidPassword(System.Exception e, string message)
        {
            // Shows the server's message. Closing that alert shows the password dialog again,
            // empties the field and refocuses it.
            ShowAlertDialog(message, (sender, args) =>
            {
                _alertDialogPassword?.Show();
                _editTextPassword.Text = string.Empty;
                ForceShowKeyboard(_editTextPassword);
            });
            // Returns true.
            return true;
        }

        private void ForceShowKeyboard(View v)
        {
            // This is null before any password dialog exists, for example when OnPause runs first.
            if (v == null)
            {
                return;
            }

            v.RequestFocus();
            var inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            // Forced makes the keyboard appear even though the focus was set from code.
            inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        private void ForceHideKeyboard(View v)
        {
            if (v == null)
            {
                return;
            }

            var inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            // The view's window token tells the input manager which window's keyboard to hide.
            inputMethodManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
        }

        private void EmailPayslipMessage(string response)
        {
            HideProgressDialog();
            ShowAlertDialog("Payslip has been sent", null);
        }

        private void ExecuteLoadPayslip(bool loadPrevious)
        {
            if (loadPrevious)
            {
                ShowProgressDialog("Loading data...");
                // Both directions use the displayed payslip's id as the reference point.
                Core.API.Payslip.GetEarlierPayslip(_currentPayPacketId, UpdateFragmentForPayslip, HandleException);
            }
            else
            {
                ShowProgressDialog("Loading data...");
                Core.API.Payslip.GetLaterPayslip(_currentPayPacketId, UpdateFragmentForPayslip, HandleException);
            }
        }

        private void UpdateFragmentForPayslip(EmployeePayslip payslip)
        {
            HideProgressDialog();
            HomeActivity activity = Activity as HomeActivity;
            // If the host is not HomeActivity, the fetched payslip is dropped and the progress
            // dialog is already hidden.
            if (activity is not null)
            {
                activity.ShowPayslipFragment(payslip);
            }
        }

        public override void OnPause()
        {
            // When the fragment pauses, the password dialog's window is set to keep the keyboard
            // hidden, then the keyboard is hidden, so it does not stay on screen. The null checks
            // cover the case where no password dialog was ever opened.
            _alertDialogPassword?.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            _editTextPassword?.RequestFocus();
            ForceHideKeyboard(_editTextPassword);
            base.OnPause();
        }
    }
}
